/*
 * Configures one chat-preset button at start: smile buttons are locked unless free or unlocked in
 * Prefs, localized buttons take their label and message content from their loc key. On MouseDown,
 * an unlocked localized or smile button passes its type and content to ChatInGame.Send.
 */
using UnityEngine;

public class ChatMessageButton : MonoBehaviour {
    public ChatInGame.eType type;
    public string content;
    public string locID;
    public TextMesh text;
    public string bonusID;
    public bool isFree;
    public bool isUnlocked;
    public GameObject lockObj;
    public SpriteRenderer contenrRenderer;
    void MouseDown()
    {
        if (isUnlocked)
        {
            if (type == ChatInGame.eType.localized || type == ChatInGame.eType.smile)
                ChatInGame.Instance.Send(type, content);
        }
    }
	// Use this for initialization
	void Start () {
        // Smile buttons always take the unlock key "smile_" plus their smile index.
        if (type == ChatInGame.eType.smile)
            bonusID = "smile_" + content;
        if (bonusID != string.Empty)
        {
            isUnlocked = false;
            // Unlocked when the Prefs flag for bonusID is 1, or when the button is marked free.
            if (Prefs.GetInt(bonusID)==1)
            {
                isUnlocked = true;
            }
            if (isFree)
            {
                isUnlocked = true;
            }
            if (!isUnlocked && lockObj != null)
            {
                lockObj.SetActive(true);
                // Locked buttons show the lock object and dim their content to black at alpha 30.
                contenrRenderer.color = new Color32(0,0,0, 30);
            }
        }
        else
        {
            isUnlocked = true;
        }
        if (type == ChatInGame.eType.localized)
        {
            text.text = loc.get(locID);
            // The loc key replaces content, so the key is what gets sent and the receiver
            // localizes it with loc.get.
            content = locID;
        }
	}
	// Update is called once per frame
	void Update () {
	
	}
}
