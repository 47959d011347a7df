/*
 * Shows and pays out pending prizes one at a time. Each time it is enabled, it looks for a league
 * that has ended with its prize unclaimed, matches it to a Bonus by id and displays that bonus. A
 * global bonus queued through SetGlobalBonus takes precedence over the league prize. MouseDown
 * pays the shown bonus, marks the league prize as taken and calls OnEnable again so the next
 * pending prize appears. When nothing is pending, the panel switches to NewLiga or Lobby and
 * deactivates itself.
 */
using UnityEngine;
using System.Collections.Generic;


public class Bonuses : MonoBehaviour {

    public static Bonuses Instance;

    [System.Serializable]

    public class Bonus
    {
        public int id;
        public int coins;
        public int gems;
        public int xp;
        public int score;
        public bool isMega;
        public bool isNewLiga;

        /// <summary>
        /// Adds the rewards to the player's stats, then zeroes every field, so calling Get again on
        /// the same object grants nothing. Entries in the bonuses list are emptied this way after
        /// their first payout.
        /// </summary>
        public void Get()
        {
            Stats.Coins += coins;
            Stats.Gems += gems;
            Stats.AddExp(xp);

            Ligas.Instance.AddScore(score,true);

            coins = 0;
            gems = 0;
            xp = 0;
            score = 0;
            isMega = false;
            isNewLiga = false;


        }
    }


    public List<Bonus> bonuses;

    public  TextMesh prizeText;
    public GameObject Lobby;
    public GameObject NewLiga;

    public bool isNewLiga;
    public Bonus currentBonus;
    public bool isGlobalSettings;
    public Bonus globalBonus;

    public SpriteRenderer prizeIcon;

    public Sprite[] prizeIcons;


    public GameObject prizeVenik;

    void Awake()
    {
        Instance = this;
    }


    void OnEnable()
    {
        Ligas.Instance.Init();
        // countFails starts at the league count and drops for every league that is still running
        // or already paid. It therefore ends as the number of ended leagues with an unclaimed
        // prize, whether or not a Bonus matched them. Only the first such league is shown.
        int countFails = Ligas.Instance.ligas.Count;
        currentBonus = null;
        prizeText.text = string.Empty;
        prizeVenik.SetActive(false);

        foreach (Ligas.Liga liga in Ligas.Instance.ligas.Values)
        {
            if (liga.IsEnd)
            {
                if (liga.isPrizeGet == false)
                {
                    if (currentBonus == null)
                    {
                        foreach (Bonus bonus in bonuses)
                        {
                            if (bonus.id == liga.Num)
                            {
                                currentBonus = bonus;
                                isNewLiga = true;
                                SetInfoBonus();
                                break;
                            }
                        }
                    }
                       
                } 
                else if(liga.isPrizeGet == true)
                {
                   
                    countFails--;
                }

             
            }
            else
            {
                
                countFails--;

            }
        }

        // A queued global bonus replaces any league prize. Forcing countFails to 1 keeps the panel
        // open, and clearing globalBonus makes the next SetGlobalBonus build a fresh object.
        if (isGlobalSettings)
        {
            isGlobalSettings = false;
            countFails = 1;
            currentBonus = globalBonus;
            isNewLiga = currentBonus.isNewLiga;
            globalBonus = null;

            SetInfoBonus();

        }


        // isNewLiga is not reset at the start of OnEnable, so after the last league prize is
        // claimed it still holds true and the panel opens NewLiga rather than Lobby.
        if (countFails == 0)
        {
            if (isNewLiga)
            {
                NewLiga.SetActive(true);
            }
            else
            {
                Lobby.SetActive(true);
            }
            isNewLiga = false;
            gameObject.SetActive(false);
        }
    }


   /// <summary>
   /// Fields are checked in the order coins, gems, xp, score, and each positive one overwrites the
   /// text and icon, so the last one wins. For coins 1000, gems 1, xp 100, score 0 the panel shows
   /// "100" with prizeIcons[2]. prizeIcons needs at least four entries.
   /// </summary>
   public  void SetInfoBonus()
    {

        if (currentBonus.coins > 0)
        {
            prizeText.text = currentBonus.coins.ToString();
            prizeIcon.sprite = prizeIcons[0];
        }
        if (currentBonus.gems > 0)
        {
            prizeText.text = "x" + currentBonus.gems;
            prizeIcon.sprite = prizeIcons[1];
        }

        if (currentBonus.xp > 0)
        {
            prizeText.text = currentBonus.xp.ToString();
            prizeIcon.sprite = prizeIcons[2];
        }

        if (currentBonus.score > 0)
        {
            prizeText.text = currentBonus.score.ToString();
            prizeIcon.sprite = prizeIcons[3];
        }

        if (currentBonus.isMega)
        {
            prizeVenik.SetActive(true);
        }

    }

    void MouseDown()
    {

            // A championship prize belongs to no local league.
            if (!Ligas.Instance.ligas.ContainsKey(currentBonus.id))
                currentBonus.Get();
      
            // A bonus whose id matches a league's Num is paid here, and that league's prize is
            // marked as taken.
            foreach (Ligas.Liga liga in Ligas.Instance.ligas.Values)
            {
                if (currentBonus.id == liga.Num)
                {

                    currentBonus.Get();
                    liga.GetPrize();

                }
            }
        

     
        // Re-running OnEnable either shows the next unclaimed prize or, when none is left, leaves
        // for NewLiga or Lobby.
        OnEnable();

    }


    public void SetGlobalBonus(int coins, int gems, int xp, int score, bool isMega, bool isNewLiga)
    {
        // Reuses the queued object when there is one. The values only take effect on the next
        // OnEnable, so this must be called before the panel is activated.
        if (globalBonus == null)
        {
            globalBonus = new Bonus();
        }

        globalBonus.coins = coins;
        globalBonus.gems = gems;
        globalBonus.xp = xp;
        globalBonus.score = score;
        globalBonus.isMega = isMega;
        globalBonus.isNewLiga = isNewLiga;
        isGlobalSettings = true;

    }

}
