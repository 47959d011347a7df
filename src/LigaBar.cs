/*
 * Draws a league ladder: SetLiga clamps the requested league into range, shows every slot, gives
 * slots up to it the passive plane and normal icon color, and marks the reached slot with the
 * active plane and its ray effect.
 */
using UnityEngine;

public class LigaBar : MonoBehaviour {

	public GameObject[] ligas;
	public SpriteRenderer[] ligasPlanes;

	public GameObject[] fx_rays;

	public SpriteRenderer[] ligasIcon;

	public Sprite activePlane;
	public Sprite passivePlane;


	public Color32 normalColor;
	public Color32 disabColor;

	/// <summary>
	/// ligasPlanes, ligasIcon and fx_rays are indexed by the same slot numbers as ligas, so each
	/// needs at least as many entries. Example: num 2 with four slots colors icons 0 and 1, clears
	/// planes 2 and 3, and lights plane and ray 1.
	/// </summary>
	public void SetLiga(int num){
		if (num < 1)
			num = 1;
		if (num > ligas.Length)
			num = ligas.Length;
		
		foreach (SpriteRenderer tmp in ligasIcon) {
			tmp.color = disabColor;
		}

		foreach (GameObject f in fx_rays) {
			f.SetActive (false);
		}

		for (int i = 0; i < num; i++) {
			ligas [i].SetActive (true);
			ligasPlanes [i].sprite = passivePlane;
		}
		for (int i = num; i < ligas.Length; i++) {
			ligas [i].SetActive (true);
			ligasPlanes [i].sprite = null;
		}

		for (int i = 0; i < num; i++) {
			ligasIcon [i].color = normalColor;
		}

		ligasPlanes [num - 1].sprite = activePlane;

		fx_rays [num - 1].SetActive (true);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
