/*
 * Shows the final championship table. Each enable subscribes to Fox events and asks for the
 * current championship, and that reply requests the end-of-championship leaders. If the
 * championship has ended, the reply fills the player's own row and the listed leaders, queues a
 * reward on Bonuses by position, and shows the rank, icon and goal. Otherwise, and on MouseDown,
 * it moves straight on to BonusMenu.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class champEnd : MonoBehaviour {

    public List<champLider> users;
    public champLider me;

    public GameObject Content;
    public Bonuses bonuses;
    public GameObject BonusMenu;
    public bool isBonus;

    public SpriteRenderer sprGoal;
    public Sprite goalOK;
    public Sprite goalFail;
    public TextMesh goalText;

    public int[] goalINT;

    public TextMesh topText;
    public SpriteRenderer sprTop;
    public Sprite[] topsIcon;

    public GameObject[] ligas;

    void Start()
    {

    }

    void OnEnable()
    {
        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetLidersChampOfEnd += OnGetLidersChampOfEnd;
            Fox.Instance.OnGetCurrentChamp += OnGetCurrentChamp;
            Fox.GetCurrentChamp();
        }
        // Content stays hidden until the leader data arrives.
        Content.SetActive(false);
    }

    void OnDisable()
    {
        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetLidersChampOfEnd -= OnGetLidersChampOfEnd;
            Fox.Instance.OnGetCurrentChamp -= OnGetCurrentChamp;
        }
    }

    /// <summary>
    /// Removing a handler that is not subscribed is a no-op for C# events, so repeating OnDisable's
    /// removals here does no harm.
    /// </summary>
    void OnDestroy()
    {
        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetLidersChampOfEnd -= OnGetLidersChampOfEnd;
            Fox.Instance.OnGetCurrentChamp -= OnGetCurrentChamp;
        }
    }

    void OnGetCurrentChamp()
    {
        Fox.getLidersChampOfEnd();

    }

    void OnGetLidersChampOfEnd(Sfs2X.Entities.Data.SFSObject prm)
    {
        // The handler runs once per enable; OnEnable subscribes it again.
        Fox.Instance.OnGetLidersChampOfEnd -= OnGetLidersChampOfEnd;

        foreach (GameObject liga in ligas)
        {
            liga.SetActive(false);
        }


        if (prm.GetBool("endchamp"))
        {

            Sfs2X.Entities.Data.ISFSObject myInfo = prm.GetSFSObject("me");

            me.login = myInfo.GetUtfString("login");
            me.score.text = myInfo.GetInt("score").ToString();
            me.num.text = myInfo.GetInt("position").ToString();
            // Spaces become line breaks so that names wrap onto separate lines.
            me.NamePlayer.text = myInfo.GetUtfString("name").Replace(" ", "\n");
            me.LoadPhoto();


            int pos = myInfo.GetInt("position");
            int jackpot = prm.GetInt("jackpot");
            int score = myInfo.GetInt("score");
            int goal = prm.GetInt("id");
            bool uplevel = myInfo.GetBool("uplevel");

            SetBonus(pos,jackpot,score,goal,uplevel);

            if (uplevel)
            {
                sprGoal.sprite = goalOK;
            }
            else
            {
                sprGoal.sprite = goalFail;
            }

            foreach (Sfs2X.Entities.Data.SFSObject obj in prm.GetSFSArray("users"))
            {
                // Server positions are 1-based. Rows outside the users list are skipped, so only
                // the top users.Count players appear.
                int num = obj.GetInt("position")-1;

                if (num >= 0 && num < users.Count)
                {
                    users[num].login = obj.GetUtfString("login");
                    users[num].score.text = obj.GetInt("score").ToString() ;
                    users[num].num.text = obj.GetInt("position").ToString();
                    users[num].NamePlayer.text = obj.GetUtfString("name").Replace(" ", "\n");
                    users[num].LoadPhoto();
                }
               

            }


            Content.SetActive(true);

            // Positions 1–3 show their own number; then the bands are 4–10, 11–50, 51–100, 101–500
            // and 501–1000, with "TOP -" beyond. Position 42 reads "TOP 50" and uses topsIcon[3].
            if (pos <= 3)
            {
                topText.text = "TOP " + pos;
            }

            if (pos > 3 && pos < 11)
            {
                topText.text = "TOP 10";
            }
            if (pos > 10 && pos < 51)
            {
                topText.text = "TOP 50";
            }
            if (pos > 50 && pos < 101)
            {
                topText.text = "TOP 100";
            }
            if (pos > 100 && pos < 501)
            {
                topText.text = "TOP 500";
            }
            if (pos > 500 && pos < 1001)
            {
                topText.text = "TOP 1000";
            }
            if (pos > 1000)
            {
                topText.text = "TOP -";
            }

            if (pos <= 3)
            {
                sprTop.sprite = topsIcon[pos - 1];
            }

            if (pos > 3)
            {
                sprTop.sprite = topsIcon[3];
            }
            // goal indexes goalINT. The custom format groups digits by three with spaces, so
            // 1234567 shows as "1 234 567", and Trim removes any leading spaces.
            goalText.text = goalINT[goal].ToString("# ### ##0").Trim();
        }
        else
        {
            NextMenu();
        }
    }

    void NextMenu()
    {
        BonusMenu.SetActive(true);
        gameObject.SetActive(false);
    }

    void SetBonus(int pos, int jackpot, int score, int id, bool isNewLiga)
    {
            // Every position from 1 to 1000 earns the same global bonus: 1000 coins, 1 gem, 100 xp
            // and a mega prize. Positions above 1000 earn none.
            isBonus = false;
       
            // Position 1 adds to countWin1, positions 2 and 3 add to countWin2, 4–10 add to
            // countWin3, and 11–1000 add to countWinTop.
            if (pos == 1)
            {
                isBonus = true;
                Stats.countWin1++;
            }
            if (pos == 2)
            {
                isBonus = true;
                Stats.countWin2++;
            }
            if (pos == 3)
            {
                isBonus = true;
                Stats.countWin2++;
            }

            if (pos > 3 && pos < 11)
            {
                isBonus = true;
                Stats.countWin3++;
            }

            if (pos > 10 && pos < 101)
            {
              
                isBonus = true;
            }

            if (pos > 100 && pos < 1001)
            {
                isBonus = true;
            }


            if (pos > 10 && pos <1001)
            {
                Stats.countWinTop++;
            }


            if (isBonus == true)
            {
                // isNewLiga here is the server's uplevel flag. The bonus is shown the next time
                // that Bonuses component's OnEnable runs.
                bonuses.SetGlobalBonus(1000, 1, 100, 0,true,isNewLiga);
            }
           

     
      


    }

    void MouseDown()
    {
        NextMenu();

    }



	// Update is called once per frame
	void Update () {
	
	}
}
