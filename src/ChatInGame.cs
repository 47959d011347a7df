/*
 * Drives the in-game chat panel: an animated open/close toggle, a mute switch saved in Prefs, and
 * message exchange with the opponent. Send writes a message to the network, shows localized text
 * in the local balloon or drops a smile on the left, then closes the panel. Receive shows the
 * opponent's messages in the second balloon or as a smile on the right, unless chat is muted.
 */
using UnityEngine;

public class ChatInGame : MonoBehaviour {
    /// <summary>
    /// Message kinds; their names are sent as text and matched back by name in Receive and
    /// enumParse.
    /// </summary>
    public enum eType {localized,smile,manual,debug};
    public static ChatInGame Instance;

    public bool isOpen;
    public TextMesh borderCloseText;
    public Button closeBtn_0,closeBtn_1,muteBtn;
    public SpriteRenderer muteSpr;
    public Sprite chatOnSprite, chatOffSprite;
    public bool isMute;
    public Animator anim;
    public GameObject content;

    public Animator animBaloon1, animBaloon2;
    public TextMesh textBallon1, textBallon2;
    public GameObject ropePref;
    public Sprite[] smiles;
	// Use this for initialization
    private void Awake()
    {
        Instance = this;
    }
	void Start () {
        // Restores the saved mute choice and its icon.
        if (Prefs.GetInt("isMute")==1)
        {
            isMute = true;
            muteSpr.sprite = chatOffSprite;
        }
        else
        {
            isMute = false;
            muteSpr.sprite = chatOnSprite;
        }
        // Initial label of the closed chat; Open shows the localized "Close" text and Hide puts
        // this one back.
        borderCloseText.text = "ОТКРЫТЬ";

        muteBtn.OnPushButton += Mute;
        closeBtn_0.OnPushButton += CloseOpen;
        closeBtn_1.OnPushButton += CloseOpen;
        // The panel starts closed: only closeBtn_0 is visible and the content is off; Open and
        // Hide swap the two buttons.
        closeBtn_1.gameObject.SetActive(false);
        content.SetActive(false);
	}
    
    public void Mute(Button btn)
    {
        if (isMute)
        {
            isMute = false;
            Prefs.SetInt("isMute", 0);
            muteSpr.sprite = chatOnSprite;
        }
        else
        {
            isMute = true;
            Prefs.SetInt("isMute", 1);
            muteSpr.sprite = chatOffSprite;
        }
    }
    public void CloseOpen(Button btn)
    {
        if (isOpen)
        {
            Hide();
        }
        else
        {
            Open();
        }

    }
    void Open()
    {
        isOpen = true;
        // Cancels a pending HideContent from a recent close, so reopening within 0.2 s is not
        // undone.
        CancelInvoke("HideContent");
        anim.SetTrigger("Open");
        borderCloseText.text = loc.get("Close").ToUpper();
        content.SetActive(true);
        closeBtn_1.gameObject.SetActive(true);
        closeBtn_0.gameObject.SetActive(false);

    }
    void Hide()
    {
        isOpen = false;
        anim.SetTrigger("Close");
        borderCloseText.text = "ОТКРЫТЬ";
        // Content is turned off 0.2 s later so the close animation can play.
        Invoke("HideContent", 0.2f);
        closeBtn_1.gameObject.SetActive(false);
        closeBtn_0.gameObject.SetActive(true);

    }
    void HideContent()
    {
        content.SetActive(false);
    }
	// Update is called once per frame
	void Update () {
	
	}
    public void Send(eType type, string content)
    {
        // Every message type is sent, but only localized and smile messages are shown locally.
        var s = new Sfs2X.Entities.Data.SFSObject();
        s.PutUtfString("CMD", "Chat");
        s.PutUtfString("type", type.ToString());
        s.PutUtfString("content", content);
        Net.AddSystemData(s);
        if (type == eType.localized)
        {
            textBallon1.text = loc.get(content);
            animBaloon1.SetTrigger("show");
        }
        if (type == eType.smile)
        {
            // The player's own smile spawns on the left; content is read as an index into smiles.
            GameObject go = Instantiate(ropePref, new Vector3(-3.5f, 5.46f), ropePref.transform.rotation);
            go.GetComponent<RopeSystem>().smileSPR.sprite = smiles[int.Parse(content)];
        }
        // Sending always closes the panel.
        Hide();
    }
    public void Receive(string type, string content)
    {
        // Mute only stops showing incoming messages; nothing is sent back.
        if (isMute == false)
        {
            if (type == eType.localized.ToString())
            {
                textBallon2.text = loc.get(content);
                animBaloon2.SetTrigger("show");
            }
            if (type == eType.smile.ToString())
            {
                int index;
                // A smile index that fails to parse or falls outside smiles is ignored.
                if (int.TryParse(content, out index) && index >= 0 && index < smiles.Length)
                {
                    GameObject go = Instantiate(ropePref, new Vector3(3.5f, 5.46f), ropePref.transform.rotation);
                    go.GetComponent<RopeSystem>().smileSPR.sprite = smiles[index];
                }
            }
        }
    }
    /// <summary>
    /// Maps a type name back to eType, falling back to localized for unknown names; the result is
    /// boxed as object, so callers must cast it.
    /// </summary>
    public object enumParse(string value)
    {
        eType result = eType.localized;
        if (eType.debug.ToString() == value)
            return eType.debug;
        if (eType.localized.ToString() == value)
            return eType.localized;
        if (eType.manual.ToString() == value)
            return eType.manual;
        if (eType.smile.ToString() == value)
            return eType.smile;
        return result;
    }
}
