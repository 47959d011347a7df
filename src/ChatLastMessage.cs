/*
 * Shows the newest chat message of one channel as "name: text", shortened by
 * Tools.TruncateLongStringAtWord with a limit of 10 and "...", and updates it from
 * Chat.OnReceiveMessage.
 */
using UnityEngine;

public class ChatLastMessage : MonoBehaviour {

	public string chanel;

	public TextMesh text;

	// Use this for initialization
	void Start () {

		Chat.OnReceiveMessage += ReceiveMessage;

		Chat.Message lastmessage  = Chat.GetMessages ().FindLast (x => x.id == chanel);
		if (lastmessage != null) {
			text.text = lastmessage.name + ": " + Tools.TruncateLongStringAtWord (lastmessage.text, 10, "...");	
		} else {
			// With no message for this channel in the history, the label is left empty.
			text.text = string.Empty;	
		}

	}

	void OnDestroy () {
		// Unsubscribing stops the static event from calling into a destroyed object.
		Chat.OnReceiveMessage -= ReceiveMessage;
	}

	private void ReceiveMessage (Chat.Message message) {
		if (message.id == chanel) {
			text.text = message.name + ": " + Tools.TruncateLongStringAtWord (message.text, 10, "...");
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
