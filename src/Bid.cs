/*
 * Runs the two-player stake screen shown before a match. Each player has a cursor on a ladder of
 * bid lines. The local player raises theirs one unlocked, affordable line at a time and sends the
 * new position to the server, while the opponent's position arrives through SetUser2Bid. The
 * shared stake is always the lower of the two positions, set in SetMinBid. Update slides the
 * cursors and runs a 30-second countdown; when it runs out, the local player is marked ready, and
 * once both are ready CloseBid starts a 5-second countdown, after which the screen hides and
 * StartGame runs.
 */
using UnityEngine;

public class Bid : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so the last Bid to wake is the one reached through Instance; a scene is
    /// expected to hold one.
    /// </summary>
    public static Bid Instance;

    public GameObject content;
    public bool isShow;
    public SpriteRenderer photoUser1, photoUser2;
    public TextMesh nameuser1, nameuser2, leveluser1, leveluser2;
    public TextMesh currentBid;
    public GameObject cursor1, cursor2;
    public GameObject[] lineBids;
    /// <summary>
    /// levelsToAcces[i] is the player level that unlocks line i; Start indexes lockLines and
    /// lockText by the same i, so they must be at least as long as levelsToAcces.
    /// </summary>
    public int[] levelsToAcces;
    private bool[] acces;
    public GameObject[] lockLines;
    public TextMesh[] lockText;
    public int[] scoreBids;
    /// <summary>
    /// Indexes into lineBids, scoreBids and iconsBid, kept in step; 0 is the first line and the
    /// starting position for both cursors.
    /// </summary>
    private int cursorPos1, cursorPos2;
    public SpriteRenderer iconBid;
    public Sprite[] iconsBid;
    public TextMesh timeText;
    public Transform timeLine;
    /// <summary>
    /// Length in seconds of the running countdown (30 while bidding, 5 after CloseBid), used to
    /// scale the time bar; timeToEndBids is the absolute deadline on the Time.time clock.
    /// </summary>
    private float timeFixedEnd;


    public Button buttonBidUp, buttonPlay;
    /// <summary>
    /// End times of each cursor's 0.2-second slide; Update moves the cursor from the old to the new
    /// position until that time is reached.
    /// </summary>
    private float timeToShiftCursor1;
    private float timeToShiftCursor2;
    private Vector3 oldPosCursor1, oldPosCursor2;
    private Vector3 newPosCursor1, newPosCursor2;

    public float timeToEndBids=30;
    public bool isEndUser1, isEndUser2, isCloseBid, isStartGame;
    private int bid;
    public Animator bubleAnim1, bubleAnim2;
    public TextMesh bubleText1, bubleText2;


    private void Awake()
    {
        Instance = this;
    }
	// Use this for initialization
	void Start () {
        buttonBidUp.OnPushButton += OnButtonBidUp;
        buttonPlay.OnPushButton += OnButtonPlay;

        cursorPos1 = 0;
        // The cursor keeps its own x and z and only takes the y of its target line, so it slides
        // vertically along the ladder.
        timeToShiftCursor1 = Time.time + 0.2f;
        oldPosCursor1=cursor1.transform.position;
        newPosCursor1 = new Vector3(cursor1.transform.position.x, lineBids[cursorPos1].transform.position.y, cursor1.transform.position.z);

        cursorPos2 = 0;
        timeToShiftCursor2 = Time.time + 0.2f;
        oldPosCursor2 = cursor2.transform.position;
        newPosCursor2 = new Vector3(cursor2.transform.position.x, lineBids[cursorPos2].transform.position.y, cursor2.transform.position.z);

        timeFixedEnd = 30;
        timeToEndBids = Time.time + timeFixedEnd;

        acces = new bool[levelsToAcces.Length];
        for (int i = 0; i < acces.Length; i++)
        {
            
            int l = levelsToAcces[i];
            acces[i] = false;
            if (l <= Stats.level)
                acces[i] = true;
            
            if (acces[i])
            {
                if(lockLines[i]!=null)
                lockLines[i].SetActive(false);
            }
            else
            {
                if(lockText[i]!=null)
                lockText[i].text = "Lock";
                if (i - 1 >= 0)
                {
                    if (acces[i - 1])
                        if(lockText[i]!=null)
                        lockText[i].text = l + " XP";
                }
                
            }
        }

        // The screen starts hidden; Show or ShowFromTime opens it.
        Hide();
	}
    public void ShowFromTime(float time)
    {
        print("Show Bid");
        // Invoke looks the method up by name, so renaming Show would silently break this delayed
        // call.
        Invoke("Show", time);
    }
    public void Show()
    {
        if(!content.activeSelf)
            content.SetActive(true);
        isShow = true;
        SetMinBid();
        // Each Show restarts the full 30-second bidding countdown.
        timeFixedEnd = 30;
        timeToEndBids = Time.time + timeFixedEnd;
        ManagerGameTabs.Instance.Show(content);
        nameuser1.text = Players.Player1.Name;
        nameuser2.text = Players.Player2.Name;

        // Player 1's level comes from Stats.level rather than the player record used for Player 2.
        leveluser1.text = Stats.level + "";
        leveluser2.text = Players.Player2.Level + "";

        // Removing before adding keeps exactly one SetPhoto subscription however many times Show
        // runs; OnDestroy removes it for good.
        PhotoCache.OnLoadPhoto -= SetPhoto;
        PhotoCache.OnLoadPhoto += SetPhoto;
        PhotoCache.GetPhoto(Players.Player1.UrlPhoto);
        PhotoCache.GetPhoto(Players.Player2.UrlPhoto);
    }
    void OnDestroy()
    {
        PhotoCache.OnLoadPhoto -= SetPhoto;
    }
    void SetPhoto(PhotoCache.Photo photo)
    {
        if (photo != null && photo.photo!=null)
        {
            // A loaded photo is matched to a side by login; the two checks are independent, so a
            // photo matching both logins fills both slots.
            if (photo.login == Players.Player1.Login)
            {
                photoUser1.sprite = photo.photo;
            }
            if (photo.login == Players.Player2.Login)
            {
                photoUser2.sprite = photo.photo;
            }
        }
    }
    public void Hide()
    {
        if (content.activeSelf)
            content.SetActive(false);
        isShow = false;
    }
    public void SetUser2Bid(int pos)
    {
        // Positions outside either array are ignored, leaving the opponent's cursor where it was.
        if (pos < 0 || pos >= lineBids.Length || pos >= scoreBids.Length)
            return;
        cursorPos2 = pos;
        timeToShiftCursor2 = Time.time + 0.2f;
        oldPosCursor2 = cursor2.transform.position;
        newPosCursor2 = new Vector3(cursor2.transform.position.x, lineBids[cursorPos2].transform.position.y, cursor2.transform.position.z);
        SetMinBid();

        bubleAnim2.SetTrigger("show");
        // The format leaves literal spaces before short numbers, which Trim removes: 1500 becomes
        // "1 500".
        bubleText2.text = scoreBids[cursorPos2].ToString("# ### ##0").Trim();
    }
    void OnButtonBidUp(Button button)
    {
        if (cursorPos1 < lineBids.Length - 1)
        {
            // The cursor can only climb to an unlocked line whose stake the player's coins cover.
            if (acces.Length - 1 >= cursorPos1 + 1)
                if (acces[cursorPos1+1])
                    if (scoreBids[cursorPos1 + 1] <= Stats.Coins)
                    {
                        // Moves exactly one line per press, then restarts the slide from wherever
                        // the cursor is now, even mid-slide.
                        cursorPos1++;
                        timeToShiftCursor1 = Time.time + 0.2f;
                        oldPosCursor1 = cursor1.transform.position;
                        newPosCursor1 = new Vector3(cursor1.transform.position.x, lineBids[cursorPos1].transform.position.y, cursor1.transform.position.z);
                        SetMinBid();
                        //отправка позиции на сервак
                        SendPosState();

                        bubleAnim1.SetTrigger("show");
                        bubleText1.text = scoreBids[cursorPos1].ToString("# ### ##0").Trim();
                    }
        }
    }
    void SendPosState()
    {
        var s = new Sfs2X.Entities.Data.SFSObject();
        s.PutUtfString("CMD", "NewCursorPositionInBids");
        s.PutInt("position", cursorPos1);
        Net.AddSystemData(s);
    }
    void SetMinBid()
    {
        //определяем минимальную ставку на позиции. И устанавливаем ее
        int minPos = System.Math.Min(cursorPos1, cursorPos2);
        currentBid.text = scoreBids[minPos].ToString("# ### ##0").Trim();
        iconBid.sprite = iconsBid[minPos];
        bid = scoreBids[minPos];
        // Both arguments get the same value, so the two sides play for one equal stake.
        session.SetBid(bid, bid);
    }
    public void SetEndBidUser1()
    {
        // The guard makes the ready message go out once, whether it came from the Play button or
        // from the timer running out.
        if (isEndUser1 == false)
        {
            isEndUser1 = true;
            var s = new Sfs2X.Entities.Data.SFSObject();
            s.PutUtfString("CMD", "SetEndBidUser");
            s.PutBool("end", true);
            Net.AddSystemData(s);
            bubleAnim1.SetTrigger("show");
            bubleText1.text = loc.get("Ready");
            // Once ready, the local player can no longer raise the bid or press Play again.
            buttonBidUp.isDisable = true;
            buttonPlay.isDisable = true;
            if (isEndUser2)
            {
                CloseBid();
            }
        }
    }
    public void SetEndBidUser2()
    {
        // Repeated calls only replay the bubble; CloseBid's own flag keeps the 5-second countdown
        // from restarting.
        isEndUser2 = true;
        if (isEndUser1)
        {
            CloseBid();
        }
        bubleAnim2.SetTrigger("show");
        bubleText2.text = loc.get("Ready");
    }
    public void CloseBid()
    {
        if (isCloseBid == false)
        {
            isCloseBid = true;
             // After both are ready, a short 5-second countdown runs before Update hides the
             // screen and starts the game.
             timeFixedEnd = 5;
            timeToEndBids = Time.time + timeFixedEnd;
            //закрыть все варианты изменения ставки
            buttonBidUp.isDisable = true;
            buttonPlay.isDisable = true;

        }
    }
    void OnButtonPlay(Button button)
    {
        SetEndBidUser1();
    }
    void StartGame()
    {
        // Setting isStartGame stops Update's expiry branch from starting the game a second time.
        isStartGame = true;
        Rules.instance.StartGame();
        Main.instance.debugText.text += "Конец ставок начало игры"+ "\n";
        Main.instance.ResetPlayerSet();
        print("Конец ставок начало игры");

    }
	// Update is called once per frame
	void Update () {
        if (isShow)
        {
            if (timeToShiftCursor1 >= Time.time)
            {
                // dif is the fraction of the 0.2-second slide that has elapsed: with 0.05 s left,
                // dif = 1 - 0.05/0.2 = 0.75.
                float dif = 1-(timeToShiftCursor1 - Time.time) / 0.2f;

                cursor1.transform.position = Vector3.Lerp(oldPosCursor1, newPosCursor1, dif);
            }
            else
            {
                // After the slide ends the cursor is pinned to its target every frame.
                cursor1.transform.position = Vector3.Lerp(oldPosCursor1, newPosCursor1, 1);
            }
            if (timeToShiftCursor2 >= Time.time)
            {
                float dif = 1 - (timeToShiftCursor2 - Time.time) / 0.2f;

                cursor2.transform.position = Vector3.Lerp(oldPosCursor2, newPosCursor2, dif);
            }
            else
            {
                cursor2.transform.position = Vector3.Lerp(oldPosCursor2, newPosCursor2, 1);
            }
        }
        if (isShow)
        {
            if (timeToEndBids >= Time.time)
            {
                // The bar shrinks with the remaining share of the countdown: 15 s left of 30 gives
                // an x scale of 0.5.
                float dif = ((timeToEndBids - Time.time) / timeFixedEnd);
                timeLine.localScale = new Vector3(dif,1);
                // "##" rounds to whole seconds, so 12.6 shows as "13", and under half a second
                // shows nothing.
                timeText.text = ((timeToEndBids - Time.time)).ToString("##").Trim();

            }
            else
            {
                // Once the deadline passes, the branches run in order over later frames: mark the
                // local player ready, close bidding when both are ready (restarting the deadline
                // at 5 s), then hide and start the game when that deadline passes too.
                timeLine.localScale = new Vector3(0, 1);
                // если время прошло у игрока 1, то согласен
                if (isEndUser1 == false)
                {
                    SetEndBidUser1();
                  
                }
                else if (isCloseBid == false && isEndUser1 && isEndUser2)
                {
                    CloseBid();
                }
                else if (isCloseBid && isEndUser1 && isEndUser2 && !isStartGame)
                {
                    Hide();
                    StartGame();
                }
                
            }
        }
    }
}
