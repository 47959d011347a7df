/*
 * Queues in-game notices and shows them one at a time: AddMessage appends, and on each frame with
 * nothing showing the oldest text is wrapped at 40, played through the Animator's "show" trigger
 * and dropped from the queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoInGame : MonoBehaviour {

	public static InfoInGame instance;
	public TextMesh textInfo;
	Animator anim;
	public bool isShow = false;
	List<string> messages;
	public float time = 2;

	public void AddMessage(string text){
		// messages is created in Start, so this works only after Start has run.
		messages.Add (text);
	}
	public void RemoveMessage(){
		isShow = false;
	}

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
		// With time at 2 the Animator runs at half speed, so a one-second clip lasts two seconds.
		anim.speed = 1 / time;
		messages = new List<string> ();
	}

	// Update is called once per frame
	void Update () {
		if (!isShow && messages.Count > 0) {
			isShow = true;
			textInfo.text = WrapText.Wrap (messages [0], 40);
			messages.RemoveAt (0);
			anim.SetTrigger ("show");

			// When the queue is now empty, isShow is cleared at once; otherwise it stays set until
			// RemoveMessage clears it.
			if (messages.Count == 0) {
				isShow = false;
			}
		}
	}
}
