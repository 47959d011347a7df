/*
 * Displays one chat channel as a vertically stacked, draggable list of chatMessage objects, which
 * can be limited to one language. Start builds the list from Chat.GetMessages and subscribes to
 * Chat.OnReceiveMessage. CreateMessage instantiates each entry and sets up a short eased scroll
 * toward the new total height, which FixedUpdate plays out. Each frame, Update stacks the messages
 * from the shared position value, handles dragging, snap-back after release and taps on messages
 * and filter buttons, and hides messages outside the visible band. The static activeButton flag is
 * shared with chatUserInfo, which sets it back to true when its panel closes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class chatIn : MonoBehaviour {

	/// <summary>
	/// Only messages whose id equals this are shown.
	/// </summary>
	public string idChat;

	/// <summary>
	/// Empty shows every language; otherwise only messages whose lang string equals this value are
	/// shown.
	/// </summary>
	public string filter = string.Empty;

	public GameObject messagePrefab;

	public InputField input;

	private Vector3 mp;
	private Vector3 oldmp;

	/// <summary>
	/// Kept in creation order; Update lays them out top to bottom in this order and GetMaxW sums
	/// their widths.
	/// </summary>
	public List<chatMessage> messages =  new List<chatMessage> ();
	/// <summary>
	/// Scroll offset: the first message's top is placed at position + normalPos and the rest stack
	/// below it.
	/// </summary>
	public float position = 0f;
	public float normalPos = 0f;
	/// <summary>
	/// Scrolling and the autoscroll rules apply only when the total message height exceeds this.
	/// </summary>
	public float maxY = 4f;
	/// <summary>
	/// Lowest position a released drag may rest at; a smaller value is eased back to it.
	/// </summary>
	public float upY = 3f;
	private Vector2 oldPos;
	private Vector2 newPos;
	private float newTime;
	public bool isScrollable = false;
	/// <summary>
	/// Cleared by any drag movement and set again when a release goes past the end of the list.
	/// </summary>
	public bool autoscorll = true;

	public GameObject flagButton;
	public GameObject globalButton;
	public SpriteRenderer globalButtonSPR;
	public chatUserInfo info;
	public SpriteRenderer flag;
	private bool clickTry=false;
	private Vector3 clickPos;

	[System.Serializable]
	public class  LangFilter {
		public SystemLanguage lang;
		public Sprite icon;
	}

	public static bool activeButton = false;

	public Transform parentMessages;

	public GameObject arrow;

	public List<LangFilter> langFilters = new List<LangFilter>();

	// Use this for initialization
	void Start () {

		Chat.OnReceiveMessage += OnReceiveMessages;

		foreach (Chat.Message message in Chat.GetMessages()) {
			lock (messages) {
			if (message.id == idChat) {
				CreateMessage (message.text, message.login, message.name, message.time, message.lang,message.level,message.likes);
			}
			}
		}

		// SetFlag sets the filter to the device language if it has an icon; the history is then
		// rebuilt with that language only.
		SetFlag ();
		if (filter != string.Empty) {
			SetLangMessages ();
		}

		chatIn.activeButton = true;
	}


	void OnDestroy () {

		Chat.OnReceiveMessage -= OnReceiveMessages;

	}


	private void OnReceiveMessages (Chat.Message message) {

		lock (messages) {
			// Both branches create the same message: the channel must match, and the filter must
			// be empty or equal to the message language.
			if (message.id == idChat && filter == string.Empty) {
				CreateMessage (message.text, message.login, message.name, message.time,message.lang,message.level,message.likes);
			} else if (message.id == idChat && filter == message.lang) {
				CreateMessage (message.text, message.login, message.name, message.time,message.lang,message.level,message.likes);
			}
		
		}

	}

	void FixBlink ()
	{
		foreach (RectTransform element in input.GetComponentInChildren<RectTransform>())
		{
			if (element.name == "InputField Input Caret")
			{
				element.pivot = new Vector2(0.5f,1.7f);
			}
		}
	}

	public void CreateMessage (string text, string login, string name, string time, string lang, int level, int likes) {

		Vector3 pos = Vector3.zero;

		lock (messages) {
			// The new message starts at the previous message's y plus its width; Update
			// repositions it on the next frame anyway.
			if (messages.Count>0 && messages [messages.Count - 1] != null) {
				pos = new Vector3 (-2.48f, messages [messages.Count - 1].transform.position.y + (messages [messages.Count - 1].width));
			} 
		}

		chatMessage cm = Instantiate (messagePrefab, pos, Quaternion.identity).GetComponent<chatMessage>();
		//userName,login,userIco,time,message,size
		cm.message.text = text;
		cm.userName.text = name;
		cm.time.text = time;
		cm.login = login;
		// Width is computed before the message is added, so it counts in GetMaxW below.
		cm.CalcWidth ();
		messages.Add (cm);
		cm.LoadPhoto ();
		cm.flag.sprite = GetLangIcon (lang);
		cm.level.text = level.ToString ();
		cm.likes.text = likes.ToString ();

		cm.transform.parent = parentMessages;

		// When the list overflows, the scroll to the new end happens only while autoscroll is on.
		// Otherwise position is always eased to the total height; for example, widths 1.5 and 2
		// make it ease toward 3.5.
		if (GetMaxW () > maxY) {
			if (autoscorll) {
				newTime = Time.time + 0.1f;
				oldPos = new Vector2 (-2.48f, position);
				newPos = new Vector2 (-2.48f, GetMaxW ());
			}
		}
		else {
			newTime = Time.time + 0.1f;
			oldPos = new Vector2 (-2.48f, position);
			newPos = new Vector2 (-2.48f, GetMaxW ());
		}

	}

	public void SendMessageToChat () {
			if (input.text.Trim ().Length > 0) {
				Fox.SendToChat (input.text.Trim (),idChat);
				input.text = string.Empty;
			}
	}

	void FixedUpdate () {

		// ff runs from 0 to 1 over the 0.2 s before newTime. A target set 0.1 s ahead starts at
		// 0.5, so position jumps halfway at once. After newTime, ff exceeds 1 and position is left
		// alone, so drags can move it.
		float f = newTime - Time.time;
		float ff = 1f - (f / 0.2f);
		if (ff <= 1f) {
			position = Vector2.Lerp (oldPos, newPos, ff).y;
		}

	}

	/// <summary>
	/// Total stacked height of all messages, used as the scroll extent.
	/// </summary>
	public float GetMaxW () {
		float getter = 0f;
		for (int i = 0; i < messages.Count; i++) {
			getter += messages [i].width;
		}

		return getter;
	}

	/// <summary>
	/// Destroys every shown message and rebuilds the channel's full history, ignoring the filter.
	/// </summary>
	public void SetAllMessages () {
		lock (messages) {
			foreach (chatMessage mes in messages) {
				Destroy (mes.gameObject);
			}
			messages.Clear ();
		}

		foreach (Chat.Message message in Chat.GetMessages()) {
			lock (messages) {
				if (message.id == idChat) {
					CreateMessage (message.text, message.login, message.name, message.time, message.lang,message.level,message.likes);
				}
			}
		}
	}

	/// <summary>
	/// Same rebuild as SetAllMessages, but keeps only messages in the filter language.
	/// </summary>
	public void SetLangMessages () {
		lock (messages) {
			foreach (chatMessage mes in messages) {
				Destroy (mes.gameObject);
			}
			messages.Clear ();
		}

		foreach (Chat.Message message in Chat.GetMessages()) {
			lock (messages) {
				if (message.id == idChat && filter == message.lang) {
					CreateMessage (message.text, message.login, message.name, message.time, message.lang,message.level,message.likes);
				}
			}
		}
	}


	// Update is called once per frame
	void Update () {

		// Dims the inactive choice: the global button is opaque when there is no filter, and the
		// flag is opaque when there is one.
		if (filter == string.Empty) {
			globalButtonSPR.color = new Color32 (45, 45, 45, 255);
			flag.color =new Color32(255,255,255,30);
		} else {
			globalButtonSPR.color = new Color32 (45, 45, 45, 30);
			flag.color =new Color32(255,255,255,255);
		}

		int i = 0;

		float prevY = 0f;

		// Each message's top is the previous top minus that message's width; only the first uses
		// position. For example, position 5, normalPos 0 and widths 1.5 and 2 put the tops at 5
		// and 3.5.
		foreach (chatMessage cm in messages) {
			if (i == 0) {
				cm.transform.position = new Vector2 (-2.48f, position + normalPos + prevY);
			}
			else {
				cm.transform.position = new Vector2 (-2.48f, prevY);
			}

			prevY = cm.transform.position.y - (cm.width);
			i++;

		}
		mp = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		if (Input.GetMouseButtonDown (0)) {
			RaycastHit2D hit = Physics2D.Raycast (mp, Vector3.forward);
			if (hit.collider != null) {
				// The filter switch and list rebuild happen on press; the release handler below
				// only moves the arrow.
				if (hit.collider.gameObject == globalButton && filter != string.Empty) {
					filter = string.Empty;
					SetAllMessages ();
				}
				if (hit.collider.gameObject == flagButton && filter != loc.default_language.ToString()) {
					filter = loc.default_language.ToString();
					SetLangMessages ();
				}
			}

			// A drag can start only when the press lands inside this world-space rectangle.
			if (mp.x > -9f && mp.x < 5.84f && mp.y < 4f && mp.y > -3.5f) {
				isScrollable = true;
			}

			oldmp = mp;

			// clickTry marks a possible tap; moving more than 0.1 units from the press point
			// cancels it.
			clickTry = true;
			clickPos = mp;

		}
		if (Input.GetMouseButton (0)) {
			// While dragging, position follows the pointer's world y change each frame, and any
			// movement turns autoscroll off.
			if (isScrollable && GetMaxW() > maxY) {

				float y = mp.y - oldmp.y;

				if (y!=0f) {
					autoscorll = false;	
				}

				position += y; 

			oldmp = mp;
			}
		}

		if (Vector2.Distance (mp, clickPos) > 0.1f) {
			clickTry = false;
		}

		if(Input.GetMouseButtonUp (0)) {

			isScrollable = false;

			// Only when the list overflows: a position below upY eases back to upY, and a position
			// past the end eases back to the end and turns autoscroll back on, both over 0.2 s.
			if (GetMaxW () > maxY) {
					if (position < upY) {
						newTime = Time.time + 0.2f;
						oldPos = new Vector2 (-2.48f, position);
						newPos = new Vector2 (-2.48f, upY);

					}

				if (position - normalPos > GetMaxW ()) {
					newTime = Time.time + 0.2f;
					oldPos = new Vector2 (0, position);
					newPos = new Vector2 (0, GetMaxW ());

					autoscorll = true;
				}
			}

			if (clickTry) {
				RaycastHit2D hit = Physics2D.Raycast (mp, Vector3.forward);
				if (hit.collider != null) {
					// A tap finds its message through the parent of the hit collider, and the
					// collider tag picks the zone. While activeButton is false, taps on messages
					// do nothing.
					if (activeButton && hit.collider.gameObject.transform.parent.GetComponent<chatMessage> () != null) {
						chatMessage tmp = hit.collider.gameObject.transform.parent.GetComponent<chatMessage> ();

						if (hit.collider.tag == "nameZone") {
							input.text += tmp.userName.text + ",";
						}

						if (hit.collider.tag == "photoZone") {
							// Opening the profile clears activeButton; chatUserInfo sets it true
							// again when closed.
							activeButton = false;
							info.GetComponent<Animator> ().SetTrigger ("chat");
							info.NameUser.text = tmp.userName.text;
							info.login = tmp.login;
							info.SetUserInfo ();
						}
					}

					if (hit.collider.gameObject == flagButton) {
						arrow.transform.position = new Vector3 (arrow.transform.position.x, flagButton.transform.position.y);
						// SetFlag changes the filter only if loc.default_language has an entry in
						// langFilters.
						SetFlag ();
					}

					if (hit.collider.gameObject == globalButton) {
						arrow.transform.position = new Vector3 (arrow.transform.position.x, globalButton.transform.position.y);
						// Only clears filter here; the list was already rebuilt by SetAllMessages
						// on press.
						filter = string.Empty;
					}
				}
			}

		}

		foreach (chatMessage cm in messages)
		{
			// A message stays active only while its top is above -3.5 and its bottom (top minus
			// width) is below 2.
			if (cm.transform.position.y < -3.5f || cm.transform.position.y-cm.width>2f)
			{
				cm.gameObject.SetActive(false);
			}
			if (cm.transform.position.y > -3.5f)
			{
				if (cm.transform.position.y-cm.width < 2f)
				{
					cm.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Returns the icon of the last matching langFilters entry, or null when none matches.
	/// </summary>
	private Sprite GetLangIcon (string lang) {
		Sprite lf = null;
		foreach (LangFilter l in langFilters) {
			if (lang == l.lang.ToString()) {
				lf = l.icon;
			}
		}

		return lf;
	}

	/// <summary>
	/// When loc.default_language has no entry in langFilters, the filter and flag stay unchanged.
	/// </summary>
	private void SetFlag () {
		SystemLanguage ll = loc.default_language;

		foreach (LangFilter l in langFilters) {
			if (ll == l.lang) {
				flag.sprite = l.icon;
				filter = ll.ToString();
			}
		}
	}
}
