/*
 * At startup, downloads an integer from urlToCheck and compares it with the local version. After
 * pauseInSec seconds it loads SceneToLoad, or shows the update window when the remote number is
 * higher.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class Controller : MonoBehaviour {

    public GameObject prefabUpdateWindow;

	public string urlToCheck;
	public int version;
	public bool normalVersion;
	public int pauseInSec;

	public string SceneToLoad;
	
	void Start () {

        normalVersion = true;
		StartCoroutine(LoadConfig(urlToCheck));
		
	}
		
	IEnumerator LoadConfig (string url)
	{
		WWW www = new WWW(url);
		yield return www;

		// Empty or non-numeric text leaves normalVersion true, so a failed check still continues
		// into the game.
		if(www.text!=string.Empty)
		{	
			int remoteVersion;
			if (int.TryParse(www.text, out remoteVersion) && remoteVersion > version) {
                normalVersion = false;        
			}
			
		}

        // Next is scheduled only after the download finishes, so the pause adds to the download
        // time.
        Invoke("Next", pauseInSec);

	}

    void Next() {

        if (normalVersion) {
            SceneManager.LoadScene(SceneToLoad);
        } else {

            Instantiate(prefabUpdateWindow);
            

        }

    }

}
