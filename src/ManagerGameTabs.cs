/*
 * Keeps one shared tab manager, created on first access as a new GameObject, whose Show registers
 * a tab and deactivates every other registered tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerGameTabs : MonoBehaviour {
	private static ManagerGameTabs Instance_;

	public static ManagerGameTabs Instance{
		get {
			if (Instance_ == null) {
				Instance_ = new GameObject ("ManagerGameTabs").AddComponent<ManagerGameTabs> ();
			}
			return Instance_;
		}
	}

	public List<GameObject> tabs = new List<GameObject>();

	/// <summary>
	/// obj itself is left in whatever active state it already has.
	/// </summary>
	public void Show(GameObject obj){
		if (!tabs.Contains (obj)) {
			tabs.Add (obj);
		}

		foreach (GameObject tmp in tabs) {
			if (tmp != obj) {
				tmp.SetActive (false);
			}
		}
	}
}
