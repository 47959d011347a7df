/*
 * Passes the url field to Application.OpenURL when MouseDown is received.
 */
using UnityEngine;

public class OpenLink : MonoBehaviour {

	public string url;

	private void MouseDown () {
		Application.OpenURL (url);
	}
}
