/*
 * Switches a tab's look. MouseDown enables or disables the listed sprite renderers and objects,
 * and recolours the listed text meshes and sprites with the enabled or disabled colour. A tab with
 * isFirst set applies this at Start.
 */
using UnityEngine;

public class TabStats : MonoBehaviour {

	public SpriteRenderer[] EnableSPR;
	public SpriteRenderer[] DisableSPR;
	public TextMesh[] EnabTextColor;
	public TextMesh[] DisabTextColor;
	public SpriteRenderer[] EnabSprColor;
	public SpriteRenderer[] DisabSprColor;
	public GameObject[] EnableObj;
	public GameObject[] DisableObj;
	public Color32 TextColorEnab;
	public Color32 TextColorDisab;
	public bool isFirst = false;

	// Use this for initialization
	void Start () {

		// With isFirst set, the tab applies its selected state at startup without a click.
		if (isFirst) {
			MouseDown ();
		}

	
	}

	void MouseDown () {
		foreach (SpriteRenderer sp in EnableSPR) {
			sp.enabled = true;
		}
		foreach (SpriteRenderer sp in DisableSPR) {
			sp.enabled = false;
		}

		foreach (GameObject sp in EnableObj) {
			sp.SetActive (true);
		}
		foreach (GameObject sp in DisableObj) {
			sp.SetActive (false);
		}

		foreach (TextMesh sp in EnabTextColor) {
			sp.color = TextColorEnab;
		}
		foreach (TextMesh sp in DisabTextColor) {
			sp.color = TextColorDisab;
		}
		// The sprite colour arrays use the same two colours as the texts, TextColorEnab and
		// TextColorDisab.
		foreach (SpriteRenderer sp in EnabSprColor) {
			sp.color = TextColorEnab;
		}
		foreach (SpriteRenderer sp in DisabSprColor) {
			sp.color = TextColorDisab;
		}
	}

}
