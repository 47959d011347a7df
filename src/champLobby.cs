/*
 * Runs a championship lobby with three leaderboards (online, top 10 and top 100), a countdown to
 * the end of the championship and a goal value label. Requests go out through static Fox calls,
 * and replies arrive through Fox.Instance events that are attached only while the object is
 * enabled. ResultOnline fills the online rows and then passes its top10 sub-object to ResultAll,
 * while Get100Top(SFSObject) fills the top-100 rows. Each result or removal sorts its list by
 * position and gives every row a start point, a target slot and a time. Update scrolls whichever
 * list is visible, switches tabs and refreshes the score, and TimeAnalize ticks once a second
 * against secondsTic, which each online result resets.
 */
using UnityEngine;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UI.Windows;

public class champLobby : MonoBehaviour {

    /// <summary>
    /// Liders and LidersAll are the parents of the online and top-10 rows, and LiderObj is the
    /// prefab cloned for every row.
    /// </summary>
    public GameObject Liders;
    public GameObject LidersAll;
    public GameObject LiderObj;
    /// <summary>
    /// ResultOnline and ResultAll update the online and top-10 lists in place by login, while the
    /// top-100 list is only ever appended to.
    /// </summary>
    List<champLider> listOnlineUsers;
    List<champLider> listTop10Users;
    List<champLider> listTop100Users;
    public TextMesh scoreChips;
    /// <summary>
    /// Holds the last score written to scoreChips, so Update rewrites the text only when
    /// Stats.Score changes.
    /// </summary>
    public int scoreChipsOld;
    /// <summary>
    /// Start gives each refresh animator "on" or "off" to match its list, and a result arriving for
    /// a visible list sends it "off".
    /// </summary>
    public Animator refreshOnline;
    public Animator refreshTop10;
    public Animator refreshTop100;
    public Color32 EnabledTab;
    public Color32 DisabledTab;
    public Color32 LiderColor;
    public GameObject OnlineList, Top10List, Top100List, OnlineTab, Top10Tab,Top100Tab;
    /// <summary>
    /// oldMp is the pointer position on the previous drag frame, and selected stays true while a
    /// drag that began inside the scroll area is held.
    /// </summary>
    Vector2 oldMp;
    bool selected;
    /// <summary>
    /// Scroll offset of the online list, kept between 0 and lockW; lockW is the last row's index
    /// times the row height, so 5 rows of height 0.3 give 1.2.
    /// </summary>
    float offsetY;
    public float lockW;
    /// <summary>
    /// Scroll offset and bound for the top-10 list, kept the same way as offsetY and lockW.
    /// </summary>
    float offsetYAll;
    public float lockWAll;
    /// <summary>
    /// Scroll offset and bound for the top-100 list.
    /// </summary>
    float offsetYTop100;
    public float lockWTop100;
    public TextMesh Days, Hours, Minutes, Seconds;
    /// <summary>
    /// Seconds since the last online result; the countdown subtracts it from
    /// Stats.SecondTimeToEndChamp so the display keeps moving between replies.
    /// </summary>
    int secondsTic;
    public int jackpot = 0;
    public TextMesh jackpot1;
    public chatUserInfo userInfo;
    public TextMesh moneyScore;
    /// <summary>
    /// Bounds of the rectangle where a press starts a drag; maxMY is also the y of the first slot
    /// in every list.
    /// </summary>
    public float minMX, maxMX, minMY, maxMY;
    public GameObject endChampScene;
    public GameObject finishPanel;
    /// <summary>
    /// TimeAnalize disables these buttons while the championship time is over and enables them
    /// otherwise, once a second.
    /// </summary>
    public List<Button> buttons;
    public int goalValue;

    void Start()
    {
        jackpot1.text = "0";
        listOnlineUsers = new List<champLider>();
        listTop10Users = new List<champLider>();
        listTop100Users = new List<champLider>();
        // Requests the online board now and then every 10 seconds; InvokeRepeating calls the
        // method by name, so renaming GetOnline stops the repeat without a compile error.
        GetOnline();
        scoreChips.text = Stats.Score.ToString();
        InvokeRepeating("GetOnline", 10, 10);

        // The online tab starts selected and the other two tabs dimmed, to match the list
        // visibility set next.
        OnlineTab.GetComponent<SpriteRenderer>().color = EnabledTab;
        Top10Tab.GetComponent<SpriteRenderer>().color = DisabledTab;
        Top100Tab.GetComponent<SpriteRenderer>().color = DisabledTab;

        OnlineList.SetActive(true);
        Top10List.SetActive(false);
        Top100List.SetActive(false);
        // The list that is shown gets "on" and the hidden ones get "off".
        if (OnlineList.activeSelf)
        {
            refreshOnline.SetTrigger("on");
        }
        else
        {
            refreshOnline.SetTrigger("off");
        }
        if (Top10List.activeSelf)
        {
            refreshTop10.SetTrigger("on");
        }
        else
        {
            refreshTop10.SetTrigger("off");
        }
        if (Top100List.activeSelf)
        {
            refreshTop100.SetTrigger("on");
        }
        else
        {
            refreshTop100.SetTrigger("off");
        }
        // Draws the countdown at once and then once a second.
        InvokeRepeating("TimeAnalize", 1, 1);
        TimeAnalize();
        Get100Top();
        // The literal spaces in the format group digits in threes, so 1234567 shows as "1 234
        // 567"; Trim removes the leading spaces left on shorter values. This replaces the "0" set
        // at the top of Start.
        jackpot1.text = goalValue.ToString("# ### ##0").Trim();
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so on first activation GetOnline runs here and again in
    /// Start. Handlers are attached only if Fox.Instance exists at that moment.
    /// </summary>
    void OnEnable()
    {
        GetOnline();
        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetChampOnlineResult += ResultOnline;
            Fox.Instance.OnGetChampResult += ResultAll;
            Fox.Instance.OnGetScore += OnGetScore;
            Fox.Instance.OnGet100Top += Get100Top;
        }
    }

    /// <summary>
    /// Detaching here means a hidden lobby, including one hidden by OnGetScore, stops receiving
    /// results.
    /// </summary>
    void OnDisable()
    {
        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetChampOnlineResult -= ResultOnline;
            Fox.Instance.OnGetChampResult -= ResultAll;
            Fox.Instance.OnGetScore -= OnGetScore;
            Fox.Instance.OnGet100Top -= Get100Top;
        }
    }

    /// <summary>
    /// A reply that says the player is not a member swaps this lobby for endChampScene;
    /// deactivating this object runs OnDisable, which detaches the handlers.
    /// </summary>
    void OnGetScore(SFSObject prm)
    {
        if (!prm.GetBool("isMember"))
        {
            endChampScene.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the countdown and the finish state. The finished test reads only
    /// Stats.SecondTimeToEndChamp, while the displayed time subtracts secondsTic and is clamped at
    /// 0. The label can therefore show zero shortly before the finish panel appears.
    /// </summary>
    void TimeAnalize()
    {
        // TimeSpan.FromSeconds(x).TotalSeconds is x rounded to milliseconds, so this tests whether
        // the stored seconds are zero or less.
        if (System.TimeSpan.FromSeconds(Stats.SecondTimeToEndChamp).TotalSeconds <= 0)
        {
            Days.text = "0";
            Minutes.text = "00";
            Hours.text = "00";
            Seconds.text = ":";
            finishPanel.SetActive(true);
            // Every listed button is disabled here and re-enabled in the other branch, so each
            // tick sets all of them again.
            foreach (Button b in buttons)
            {
                b.isDisable = true;
            }
        }
        else
        {
            finishPanel.SetActive(false);
            foreach (Button b in buttons)
            {
                b.isDisable = false;
            }
            // Subtracting secondsTic counts the display down between online results, which reset
            // secondsTic to 0.
            System.TimeSpan t = System.TimeSpan.FromSeconds(System.Math.Max(0, Stats.SecondTimeToEndChamp - secondsTic));
            double days = System.Math.Floor(t.TotalDays);
            Days.text = days.ToString();
            // Hours are the whole hours that remain after whole days, e.g. 100000 s gives 1 day and
            // 13889 s, shown as "03".
            Hours.text = System.Math.Floor(System.TimeSpan.FromSeconds(t.TotalSeconds - days * 86400).TotalHours).ToString("00");
            // Minutes are what is left after whole days and whole hours; for example, 90061 s
            // gives 1 day, then 3661 s, which shows as hours "01" and minutes "01".
            Minutes.text = System.Math.Floor(System.TimeSpan.FromSeconds(t.TotalSeconds - days * 86400 - System.Math.Floor(System.TimeSpan.FromSeconds(t.TotalSeconds - days * 86400).TotalHours) * 3600).TotalMinutes).ToString("00");
            // The seconds field only ever shows a colon.
            Seconds.text = ":";
        }
        // secondsTic counts up in both branches, and only ResultOnline resets it.
        secondsTic++;
    }

    /// <summary>
    /// InvokeRepeating also calls this method by name, so it must keep this name and take no
    /// parameters.
    /// </summary>
    void GetOnline()
    {
        Fox.GetRaitingChamp2V(Ligas.numLiga);
        Fox.GetScoreChamp(0);
    }

    void Get100Top()
    {
        Fox.Get100Top(Ligas.numLiga);
    }

    /// <summary>
    /// Besides detaching, this sends Fox.PushButtonChamp(-1), but only while Fox.Instance exists.
    /// </summary>
    void OnDestroy()
    {
        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetChampResult -= ResultAll;
            Fox.Instance.OnGetChampOnlineResult -= ResultOnline;
            Fox.Instance.OnGetScore -= OnGetScore;
            Fox.Instance.OnGet100Top -= Get100Top;
            Fox.PushButtonChamp(-1);
        }
    }

    /// <summary>
    /// Splits str on oldStr, dropping empty pieces, and rejoins the pieces: starting at piece index
    /// position, up to count pieces are followed by newStr, and the others by oldStr except the
    /// last piece. For example, ("a-b-c", "-", "+", 1, 1) gives "a-b+c", and "a-b" with position 0
    /// and count 5 gives "a+b+". With fewer than two pieces, str comes back unchanged. A doubled
    /// separator comes back single, and a separator at either end is dropped.
    /// </summary>
    string Replace(string str, string oldStr, string newStr, int position, int count)
    {
        string tempResult = str;
        string[] tempStrs = str.Split(new string[] { oldStr }, System.StringSplitOptions.RemoveEmptyEntries);
        int i = 0;
        int j = 0;
        if (tempStrs.Length > 1)
        {
            tempResult = string.Empty;
            foreach (string s in tempStrs)
            {
                if (i >= position && j < count)
                {
                    tempResult += s + newStr;
                    j++;
                }
                else
                {
                    if (i + 1 < tempStrs.Length)
                    {
                        tempResult += s + oldStr;
                    }
                    else
                    {
                        tempResult += s;
                    }
                }
                i++;
            }
        }
        return tempResult;
    }

    /// <summary>
    /// Merges an online rating reply into listOnlineUsers. Rows are matched by login and updated,
    /// and each new login gets a new row. Rows whose login is missing from the reply are flagged
    /// removed rather than taken out. The list is then sorted and laid out, and the reply's top10
    /// sub-object goes to ResultAll.
    /// </summary>
    void ResultOnline(SFSObject obj)
    {
        // Restarts the offset that TimeAnalize subtracts from the remaining time.
        secondsTic = 0;
        if (OnlineList.activeSelf)
        {
            refreshOnline.SetTrigger("off");
        }
        int i = 0;
        ISFSObject me = obj.GetSFSObject("me");
        foreach (SFSObject res in obj.GetSFSArray("users"))
        {
            bool flaguser = true;
            foreach (champLider l in listOnlineUsers)
            {
                // Rows are matched by login only; the name and isMe are set once when the row is
                // created and are not refreshed here.
                if (l.login == res.GetUtfString("login"))
                {
                    flaguser = false;
                    l.level.text = res.GetInt("level").ToString();
                    l.score.text = res.GetInt("score").ToString();
                    l.num.text = res.GetInt("position").ToString();
                    l.numPos = res.GetInt("position");
                }
            }
            if (flaguser)
            {
                champLider user = Instantiate(LiderObj, new Vector2(0, 0), Quaternion.identity).GetComponent<champLider>();
                user.chmpl = this;
                user.NamePlayer.text = res.GetUtfString("name");
                user.level.text = res.GetInt("level").ToString();
                user.score.text = res.GetInt("score").ToString();
                user.login = res.GetUtfString("login");
                user.num.text = res.GetInt("position").ToString();
                user.numPos = res.GetInt("position");
                user.transform.parent = Liders.transform;
                // New rows stack below the existing ones; for example, the fourth row with width
                // 0.3 starts at 1.47 - 3 * 0.3 = 0.57, and the layout loop below then gives it its
                // real target.
                user.transform.localPosition = new Vector2(0, 1.47f - listOnlineUsers.Count * user.width);

                user.oldPos = user.transform.localPosition;
                user.newPos = user.oldPos;
                // The scale is reset to the prefab's after reparenting, because setting
                // transform.parent keeps the world scale.
                user.transform.localScale = LiderObj.transform.localScale;
                // The row takes the current scroll offset so it lines up with rows that are
                // already scrolled.
                user.offsetY = offsetY;
                user.maxwidth = user.width;
                if (user.login == me.GetUtfString("login"))
                {
                    user.isMe = true;
                }
                user.userInfo = userInfo;
                listOnlineUsers.Add(user);
                i++;
            }
        }
        foreach (champLider l in listOnlineUsers)
        {
            bool f = false;
            foreach (SFSObject res in obj.GetSFSArray("users"))
            {
                if (l.login == res.GetUtfString("login"))
                {
                    f = true;
                }
            }
            // Flagged rows stay in the list and still get a slot in the layout below.
            if (!f)
            {
                l.removed = true;
            }
        }

        // Sorts ascending by numPos, so position 1 comes first.
        listOnlineUsers.Sort(Compare);
        i = 0;
        foreach (champLider l in listOnlineUsers)
        {
            // The start point is the current local position less the scroll offset, and the target
            // is slot i counted down from maxMY; for example, slot 2 with row height 0.3 and maxMY
            // 1.5 sits at 0.9.
            l.oldPos = new Vector2(l.transform.localPosition.x, l.transform.localPosition.y - offsetY);
            l.newPos = new Vector2(0, maxMY - i * l.maxwidth);
            l.newTime = Time.time + l.TimeTrans;
            // After the loop, lockW is the last slot's offset, which bounds scrolling in Update;
            // an empty list leaves the previous value.
            lockW = i * l.maxwidth;
            // Even slots get LiderColor, odd slots keep the colour they already had, and the
            // player's own row gets myPos instead.
            if (i % 2 == 0)
            {
                l.farsh.GetComponent<SpriteRenderer>().color = LiderColor;
            }
            if (l.isMe)
            {
                l.farsh.GetComponent<SpriteRenderer>().color = l.myPos;
            }
            i++;
        }

        // The online reply carries the top-10 board as well, so both lists refresh from one reply.
        ResultAll(obj.GetSFSObject("top10") as SFSObject);
    }

    /// <summary>
    /// Runs the same merge as ResultOnline for the top-10 board under LidersAll, with offsetYAll
    /// and lockWAll, and marks the rows top10. It also receives OnGetChampResult replies directly,
    /// and it does not reset secondsTic.
    /// </summary>
    void ResultAll(SFSObject obj)
    {
        if (Top10List.activeSelf)
        {
            refreshTop10.SetTrigger("off");
        }
        int i = 0;
        ISFSObject me = obj.GetSFSObject("me");
        foreach (SFSObject res in obj.GetSFSArray("users"))
        {
            bool flaguser = true;
            foreach (champLider l in listTop10Users)
            {
                if (l.login == res.GetUtfString("login"))
                {
                    flaguser = false;
                    l.level.text = res.GetInt("level").ToString();
                    l.score.text = res.GetInt("score").ToString();
                    l.num.text = res.GetInt("position").ToString();
                    l.numPos = res.GetInt("position");
                }
            }
            if (flaguser)
            {
                champLider user = Instantiate(LiderObj, new Vector2(0, 0), Quaternion.identity).GetComponent<champLider>();
                user.chmpl = this;
                user.NamePlayer.text = res.GetUtfString("name");
                user.level.text = res.GetInt("level").ToString();
                user.score.text = res.GetInt("score").ToString();
                user.login = res.GetUtfString("login");
                user.num.text = res.GetInt("position").ToString();
                user.numPos = res.GetInt("position");
                user.transform.parent = LidersAll.transform;
                user.transform.localPosition = new Vector2(0, maxMY - listOnlineUsers.Count * user.width);

                user.oldPos = user.transform.localPosition;
                user.newPos = user.oldPos;
                user.transform.localScale = LiderObj.transform.localScale;
                user.offsetY = offsetYAll;
                user.maxwidth = user.width;
                user.top10 = true;
                if (user.login == me.GetUtfString("login"))
                {
                    user.isMe = true;
                }
                user.userInfo = userInfo;
                listTop10Users.Add(user);
                i++;
            }
        }
        foreach (champLider l in listTop10Users)
        {
            bool f = false;
            foreach (SFSObject res in obj.GetSFSArray("users"))
            {
                if (l.login == res.GetUtfString("login"))
                {
                    f = true;
                }
            }
            if (!f)
            {
                l.removed = true;
            }
        }

        listTop10Users.Sort(Compare);
        i = 0;
        foreach (champLider l in listTop10Users)
        {
            // Under Unity's overloaded ==, a destroyed row equals null and is skipped, but i still
            // advances, so its slot stays empty.
            if (l != null)
            {
                l.oldPos = new Vector2(l.transform.localPosition.x, l.transform.localPosition.y - offsetYAll);
                l.newPos = new Vector2(0, maxMY - i * l.maxwidth);
                l.newTime = Time.time + l.TimeTrans;
                lockWAll = i * l.maxwidth;

                if (i % 2 == 0)
                {
                    l.farsh.GetComponent<SpriteRenderer>().color = LiderColor;
                }
                if (l.isMe)
                {
                    l.farsh.GetComponent<SpriteRenderer>().color = l.myPos;
                }
            }
            i++;
        }


    }

    /// <summary>
    /// Orders rows by numPos ascending; positions 3 and 7 give -4, so 3 comes first.
    /// </summary>
    int Compare(champLider a, champLider b)
    {
        return a.numPos - b.numPos;
    }

    /// <summary>
    /// Takes a row out of the online list and recomputes each remaining row's slot, stripe colour
    /// and lockW, the same way ResultOnline does, so the rows close the gap.
    /// </summary>
    public void RemoveUser(champLider user)
    {
        listOnlineUsers.Remove(user);
        int i = 0;
        foreach (champLider l in listOnlineUsers)
        {
            l.oldPos = new Vector2(l.transform.localPosition.x, l.transform.localPosition.y - offsetY);
            l.newPos = new Vector2(0, maxMY - i * l.maxwidth);
            l.newTime = Time.time + l.TimeTrans;
            lockW = i * l.maxwidth;
            if (i % 2 == 0)
            {
                l.farsh.GetComponent<SpriteRenderer>().color = LiderColor;
            }
            if (l.isMe)
            {
                l.farsh.GetComponent<SpriteRenderer>().color = l.myPos;
            }
            i++;
        }
    }

    /// <summary>
    /// Top-10 version of RemoveUser, which updates lockWAll and uses offsetYAll.
    /// </summary>
    public void RemoveUserTop(champLider user)
    {
        listTop10Users.Remove(user);
        int i = 0;
        foreach (champLider l in listTop10Users)
        {
            l.oldPos = new Vector2(l.transform.localPosition.x, l.transform.localPosition.y - offsetYAll);
            l.newPos = new Vector2(0, maxMY - i * l.maxwidth);
            l.newTime = Time.time + l.TimeTrans;
            lockWAll = i * l.maxwidth;
            if (i % 2 == 0)
            {
                l.farsh.GetComponent<SpriteRenderer>().color = LiderColor;
            }
            if (l.isMe)
            {
                l.farsh.GetComponent<SpriteRenderer>().color = l.myPos;
            }
            i++;
        }
    }

    /// <summary>
    /// Builds top-100 rows from a reply. Unlike the other boards, no existing row is matched or
    /// flagged, so each call adds one new row per user under Top100List. The level shows "-" and
    /// isMe is not set here.
    /// </summary>
    public void Get100Top(SFSObject sfs)
    {
        if (Top100List.activeSelf)
        {
            refreshTop100.SetTrigger("off");
        }
        foreach (SFSObject res in sfs.GetSFSArray("users"))
        {
            {
                champLider user = Instantiate(LiderObj, new Vector2(0, 0), Quaternion.identity).GetComponent<champLider>();
                user.chmpl = this;
                user.NamePlayer.text = res.GetUtfString("name");
                user.level.text = "-";
                user.score.text = res.GetInt("score").ToString();
                user.login = res.GetUtfString("login");
                user.num.text = res.GetInt("position").ToString();
                user.numPos = res.GetInt("position");
                user.transform.parent = Top100List.transform;
                user.transform.localPosition = new Vector2(0, maxMY - listOnlineUsers.Count * user.width);

                user.oldPos = user.transform.localPosition;
                user.newPos = user.oldPos;
                user.transform.localScale = LiderObj.transform.localScale;
                user.offsetY = offsetYTop100;
                user.maxwidth = user.width;
                // These rows also get the top10 flag, the same one ResultAll sets.
                user.top10 = true;
                user.userInfo = userInfo;
                listTop100Users.Add(user);
            }
        }

        // Layout works as on the other boards, with lockWTop100 as the scroll bound.
        listTop100Users.Sort(Compare);
        int i = 0;
        foreach (champLider l in listTop100Users)
        {
            if (l != null)
            {
                l.oldPos = new Vector2(l.transform.localPosition.x, l.transform.localPosition.y - offsetYTop100);
                l.newPos = new Vector2(0, maxMY - i * l.maxwidth);
                l.newTime = Time.time + l.TimeTrans;
                lockWTop100 = i * l.maxwidth;

                if (i % 2 == 0)
                {
                    l.farsh.GetComponent<SpriteRenderer>().color = LiderColor;
                }
                if (l.isMe)
                {
                    l.farsh.GetComponent<SpriteRenderer>().color = l.myPos;
                }
            }
            i++;
        }
    }


    /// <summary>
    /// Runs every frame: refreshes the score label when the score changes, scrolls the visible list
    /// while a drag is held, and on a press checks for a tab under the pointer.
    /// </summary>
    void Update()
    {
        if (Stats.Score != scoreChipsOld)
        {
            scoreChips.text = Stats.Score.ToString();
            scoreChipsOld = Stats.Score;
        }
        // A single press can both start a drag and switch tabs in the same frame.
        Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            // A drag starts only when the press is strictly inside the minMX..maxMX, minMY..maxMY
            // rectangle, and releasing anywhere ends it.
            if (mp.x > minMX && mp.x < maxMX && mp.y < maxMY && mp.y > minMY)
            {
                selected = true;
                oldMp = mp;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            selected = false;
        }
        if (selected)
        {

            if (OnlineList.activeSelf)
            {
                // Moving the pointer up raises the offset by the same amount, clamped to 0..lockW;
                // for example, offset 1.0 with lockW 1.2 and a 0.5 upward move gives 1.5, clamped
                // to 1.2.
                offsetY -= oldMp.y - mp.y;
                if (offsetY <= 0)
                {
                    offsetY = 0;
                }
                if (offsetY >= lockW)
                {
                    offsetY = lockW;
                }
                foreach (champLider l in listOnlineUsers)
                {
                    l.offsetY = offsetY;
                }
            }
            if (Top10List.activeSelf)
            {
                offsetYAll -= oldMp.y - mp.y;
                if (offsetYAll <= 0)
                {
                    offsetYAll = 0;
                }
                if (offsetYAll >= lockWAll)
                {
                    offsetYAll = lockWAll;
                }
                foreach (champLider l in listTop10Users)
                {
                    l.offsetY = offsetYAll;
                }
            }
            if (Top100List.activeSelf)
            {
                offsetYTop100 -= oldMp.y - mp.y;
                if (offsetYTop100 <= 0)
                {
                    offsetYTop100 = 0;
                }
                if (offsetYTop100 >= lockWTop100)
                {
                    offsetYTop100 = lockWTop100;
                }
                foreach (champLider l in listTop100Users)
                {
                    l.offsetY = offsetYTop100;
                }
            }

            // Storing the pointer here makes each frame apply only its own movement.
            oldMp = mp;
        }
        if (Input.GetMouseButtonDown(0))
        {
            mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Vector3.forward converts to a zero Vector2 here, so the cast reports only a collider
            // at the pointer itself.
            RaycastHit2D hit = Physics2D.Raycast(mp, Vector3.forward);
            if (hit.collider != null)
            {
                // A tab whose list is already shown is ignored. Otherwise that tab gets
                // EnabledTab, the other two get DisabledTab, and only its list is activated. The
                // refresh animators are not touched on a switch.
                if (hit.collider.gameObject == OnlineTab && !OnlineList.activeSelf)
                {
                    OnlineTab.GetComponent<SpriteRenderer>().color = EnabledTab;
                    Top10Tab.GetComponent<SpriteRenderer>().color = DisabledTab;
                    Top100Tab.GetComponent<SpriteRenderer>().color = DisabledTab;
                    OnlineList.SetActive(true);
                    Top10List.SetActive(false);
                    Top100List.SetActive(false);
                }
                if (hit.collider.gameObject == Top10Tab && !Top10List.activeSelf)
                {
                    OnlineTab.GetComponent<SpriteRenderer>().color = DisabledTab;
                    Top10Tab.GetComponent<SpriteRenderer>().color = EnabledTab;
                    Top100Tab.GetComponent<SpriteRenderer>().color = DisabledTab;
                    Top10List.SetActive(true);
                    OnlineList.SetActive(false);
                    Top100List.SetActive(false);
                }
                if (hit.collider.gameObject == Top100Tab && !Top100List.activeSelf)
                {
                    OnlineTab.GetComponent<SpriteRenderer>().color = DisabledTab;
                    Top10Tab.GetComponent<SpriteRenderer>().color = DisabledTab;
                    Top100Tab.GetComponent<SpriteRenderer>().color = EnabledTab;
                    Top10List.SetActive(false);
                    OnlineList.SetActive(false);
                    Top100List.SetActive(true);
                }
            }
        }
    }
}
