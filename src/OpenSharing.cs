/*
 * On MouseDown, starts an Android share intent for the link field.
 */
using UnityEngine;

public class OpenSharing : MonoBehaviour {

	public string link;

	void MouseDown () {
		AndroidSocialGate.StartShareIntent("Share Link", link, string.Empty);
	}
}
