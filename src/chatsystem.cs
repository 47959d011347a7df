/*
 * Runs a chat panel of preset phrases: clicking this object toggles the panel, clicking a preset
 * closes it and shows the phrase in the first bubble, and a button flips isOn with matching icon,
 * label and placeholder colors. Typed text goes to the first bubble through SendChatMessage, while
 * ShowMessage fills the second bubble; phrases are keys passed to loc.get.
 */
using UnityEngine;
using UnityEngine.UI;

public class chatsystem : MonoBehaviour {

	public Animator Mes1;
	public Animator Mes2;

	public TextMesh MesT1;
	public TextMesh MesT2;

	public Animator chat;

	public string[] mess;

	public GameObject[] bchat;
	public TextMesh[] bchattext;

	bool isShow = false;

	public InputField input;

	public bool isOn;

	public GameObject btnOnOff;
	public TextMesh btnOnOffText;

	public SpriteRenderer btnIcon;
	public Sprite OnChatIco;
	public Sprite OffChatIco; 

	public Text placeholder;
	public TextMesh placeholder2;

	public Color32 colorTextEnab;
	public Color32 colorTextDisab;

	void Start(){
		// bchattext and bchat are indexed by each mess entry, so they need at least mess.Length
		// items.
		for(int i =0; i < mess.Length;i++){
			bchattext[i].text = loc.get(mess[i]);
		}
			
		// After 0.3 seconds FixBlink moves the caret's pivot.
		Invoke("FixBlink", 0.3f);

	    isOn = true;

		btnIcon.sprite = isOn ? OnChatIco : OffChatIco;
		// The label names what the button will do: "chatOFF" while chat is on.
		btnOnOffText.text = isOn ? loc.get("chatOFF") : loc.get("chatON");

		placeholder.color = isOn ? colorTextEnab : colorTextDisab;
		placeholder2.color = isOn ? colorTextEnab : colorTextDisab;

	}

	void FixBlink(){
		if (input != null) {
			// GetComponentInChildren returns a single RectTransform, checking the input itself
			// first, and the foreach walks that transform's direct children.
			foreach (RectTransform t in input.GetComponentInChildren<RectTransform>()) {
				if (t.name == "InputField Input Caret") {
					t.pivot = new Vector2 (0.5f, 1.7f);
				}
			}
		}
	}

	void Update () {
		if (Input.GetMouseButtonDown (0) && mt.isMouseTry) {
			Vector3 currentPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			RaycastHit2D[] hits = Physics2D.RaycastAll (currentPoint, Vector3.forward);

			foreach (RaycastHit2D r in hits) {
				if (r.collider != null) {
					if (r.collider.gameObject == this.gameObject && !isShow) {
						chat.SetTrigger ("show");
						isShow = true;

						// The field is disabled while the panel opens and re-enabled by FixVisible
						// 0.1 seconds later.
						input.enabled = false;
						Invoke("FixVisible", 0.1f);


					} else if (r.collider.gameObject == this.gameObject && isShow) {
						isShow = false;
						chat.SetTrigger ("push");
					}

					// This check runs in the same pass over hits, so a preset is matched only
					// while the panel is open.
					if (isShow) {
						for (int i = 0; i < mess.Length; i++) {
							if (r.collider.gameObject == bchat[i]) {
								isShow = false;
								chat.SetTrigger ("push");
								MesT1.text = loc.get(mess[i]);
								Mes1.SetTrigger ("show");
							}
						}
					}

					// Toggling also closes the panel.
					if (r.collider.gameObject == btnOnOff) {
						
						isOn = !isOn;

						btnIcon.sprite = isOn ? OnChatIco : OffChatIco;
						btnOnOffText.text = isOn ? loc.get("chatOFF") : loc.get("chatON");

						placeholder.color = isOn ? colorTextEnab : colorTextDisab;
						placeholder2.color = isOn ? colorTextEnab : colorTextDisab;

						isShow = false;
						chat.SetTrigger ("push");
						
					}
				}
			}
		}
	}

	public void FixVisible(){
		input.enabled = true;
	}

	public void SendChatMessage()
	{
		if (input.text.Trim ().Length > 0) {
			string text = input.text.Trim ();
			isShow = false;
			chat.SetTrigger ("push");
			Mes1.SetTrigger ("show");
			// Texts of 20 characters or more are cut to their first 20 plus "...", so 25
			// characters show as 20 and an ellipsis.
			if (text.Length < 20) {
				MesT1.text = text;				
			} else {
				MesT1.text = text.Substring (0, 20) + "...";
			}
		}

		// The field is cleared even when the trimmed text was empty.
		input.text = string.Empty;
	}

	public void ShowMessage(string  message){
		message = message.Trim ();
		if (message.Length < 20) {
			MesT2.text = message;
		} else {
			MesT2.text = message.Substring (0, 20) + "...";
		}
		Mes2.SetTrigger ("show");
	}

	public void ShowMessage(int id){
		// id indexes mess, so it must lie between 0 and mess.Length - 1.
		MesT2.text = loc.get(mess[id]);
		Mes2.SetTrigger ("show");
	}
}
