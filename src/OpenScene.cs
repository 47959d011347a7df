/*
 * On MouseDown, records the current scene name in Back.scenes, then loads the scene named in the
 * scene field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpenScene : MonoBehaviour {

	public string scene;
	public GameObject loadPrefab;


	public void MouseDown () {
		Back.scenes.Add (SceneManager.GetActiveScene ().name);

		SceneManager.LoadScene (scene);
	}

}
