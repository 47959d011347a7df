/*
 * Runs the cue upgrade panel for the CueCard handed to SetParameters. Each stat's button shows the
 * cost of its next level, and pressing it takes coins and starts a timed upgrade through CueTimer.
 * Gems can end the running timer at once. While the panel is shown, Update switches between the
 * stat list and a progress view with remaining time, gem price and a bar. When the timer is gone,
 * Update refreshes the card and panel from the saved stats once.
 */
using UnityEngine;
using System;

public class CueUpdate : MonoBehaviour
{
    public static CueUpdate Instance;

    public GameObject content;
    public GameObject upgradeContent;
    public GameObject upgradesContent;

    public CueCard cueCard;

    public BarrCueUpdate barrAccuracy;
    public BarrCueUpdate barrMass;
    public BarrCueUpdate barrTime;

    public TextMesh accuracyInfo;
    public TextMesh massInfo;
    public TextMesh timeInfo;

    public SpriteRenderer[] cuesprites;

    public Button accuracyUpgrade;
    public Button massUpgrade;
    public Button TimeUpgrade;
    
    public Button UpgradeWithCoins;

    public TextMesh accuracyTextButton;
    public TextMesh massTextButton;
    public TextMesh timeTextButton;

    /// <summary>
    /// Cost and duration arrays are indexed by the level being bought, so each needs an entry at
    /// every stat value plus one below the stat's maximum; mass 4 with maxMass 6 reads massCost[5]
    /// and secondsUpgradeMass[5].
    /// </summary>
    public int[] accuracyCost;
    public int[] massCost;
    public int[] timeCost;
    
    public int[] secondsUpgradeAccuracy;
    public int[] secondsUpgradeMass;
    public int[] secondsUpgradeTime;

    public Transform progressUpgrade;
    public TextMesh progressTime;
    public TextMesh gemsTitle;

    /// <summary>
    /// Set on each frame by Update from the remaining time, so BuyUpgradeWithGems charges whatever
    /// was computed last.
    /// </summary>
    int costUpgradeWithGems;

    void Awake()
    {
        Instance = this;
        accuracyUpgrade.OnPushButton += UpgradeAccuracy;
        massUpgrade.OnPushButton += UpgradeMass;
        TimeUpgrade.OnPushButton += UpgradeTime;

        UpgradeWithCoins.OnPushButton += BuyUpgradeWithGems;
    }

    void OnDestroy()
    {
        accuracyUpgrade.OnPushButton -= UpgradeAccuracy;
        massUpgrade.OnPushButton -= UpgradeMass;
        TimeUpgrade.OnPushButton -= UpgradeTime;

        UpgradeWithCoins.OnPushButton -= BuyUpgradeWithGems;
    }

    public TextMesh cueInfoUpdateText;
    /// <summary>
    /// Caches the card for the upgrade handlers and for Update; the upgrade count shown is whatever
    /// the card's last UpdateInfo computed.
    /// </summary>
    public void SetParameters(CueCard card)
    {
        cueCard = card;

        barrAccuracy.Set(card.accuracy, card.accuracy + 1, card.maxAccuracy);
        barrMass.Set(card.mass, card.mass + 1, card.maxMass);
        barrTime.Set(card.time, card.time + 1, card.maxTime);

        // Below the cap, the label shows the value with +1 (accuracy 3 shows 3+1) and the button
        // shows the next level's cost. At the cap, the button is disabled and reads Max.
        if (card.accuracy < card.maxAccuracy)
        {
            accuracyInfo.text = card.accuracy + "+1";
            accuracyUpgrade.isDisable = false;
            accuracyTextButton.text = accuracyCost[card.accuracy + 1].ToString("# ### ##0").Trim();
        }
        else
        {
            accuracyInfo.text = card.accuracy.ToString();
            accuracyUpgrade.isDisable = true;
            accuracyTextButton.text = loc.get("Max");
        }

        if (card.mass < card.maxMass)
        {
            massInfo.text = card.mass + "+1";
            massUpgrade.isDisable = false;
            massTextButton.text = massCost[card.mass + 1].ToString("# ### ##0").Trim();
        }
        else
        {
            massInfo.text = card.mass.ToString();
            massUpgrade.isDisable = true;
            massTextButton.text = loc.get("Max");
        }

        if (card.time < card.maxTime)
        {
            timeInfo.text = card.time + "+1";
            TimeUpgrade.isDisable = false;
            timeTextButton.text = timeCost[card.time + 1].ToString("# ### ##0").Trim();
        }
        else
        {
            timeInfo.text = card.time.ToString();
            TimeUpgrade.isDisable = true;
            timeTextButton.text = loc.get("Max");
        }

        foreach (SpriteRenderer sr in cuesprites)
        {
            sr.sprite = card.content;
        }
        
        cueInfoUpdateText.text = cueCard.currentNumUpgrade.ToString();
    }
        
    public void UpgradeAccuracy(Button btn)
    {
        // A card must be set, the coins must cover the next level, and no upgrade timer may be
        // running.
        if (cueCard != null && Stats.Coins >= accuracyCost[cueCard.accuracy + 1] && !CueTimer.Instance.IsRunTimer())
        {
            Stats.Coins -= accuracyCost[cueCard.accuracy + 1];
            // Coins are taken now while the stat rises only when the timer ends; one upgrade is
            // tracked at a time, so none starts while another runs.
            CueTimer.Instance.SetTimer(cueCard.nameItem, CueTimer.eType.accuracy, secondsUpgradeAccuracy[cueCard.accuracy+1]);
        }
    }

    public void UpgradeMass(Button btn)
    {
        if (cueCard != null && Stats.Coins >= massCost[cueCard.mass + 1] && !CueTimer.Instance.IsRunTimer())
        {
            Stats.Coins -= massCost[cueCard.mass + 1];
            CueTimer.Instance.SetTimer(cueCard.nameItem, CueTimer.eType.mass, secondsUpgradeMass[cueCard.mass+1]);
        }
    }

    public void UpgradeTime(Button btn)
    {
        if (cueCard != null && Stats.Coins >= timeCost[cueCard.time + 1] && !CueTimer.Instance.IsRunTimer())
        {
            Stats.Coins -= timeCost[cueCard.time + 1];
            CueTimer.Instance.SetTimer(cueCard.nameItem, CueTimer.eType.time, secondsUpgradeTime[cueCard.time+1]);
        }
    }

    public void BuyUpgradeWithGems(Button btn)
    {
        // FinishTimer only ends the timer; the stat is raised later in CueTimer.Update, and this
        // panel refreshes after that.
        if (cueCard != null && Stats.Gems >= costUpgradeWithGems)
        {
            Stats.Gems -= costUpgradeWithGems;
            CueTimer.Instance.FinishTimer();
        }
    }

    public void Show()
    {
        content.SetActive(true);
    }
    
    void Update()
    {
        // Nothing happens while the panel is hidden or no card has been set.
        if (content.activeSelf)
            if (cueCard != null)
            {
                // This checks the timer for this card's id; the seconds shown come from the stored
                // upgrade id, which is this card's, since one upgrade runs at a time.
                if (CueTimer.Instance.IsRunTimer(cueCard.nameItem))
                {
                    upgradesContent.SetActive(false);
                    upgradeContent.SetActive(true);

                    int sec = CueTimer.Instance.GetSeconds();
                    int secm = CueTimer.Instance.GetMaxSeconds();
                    
                    // Under an hour shows mm:ss (125 gives 02:05), under a day shows hh:mm:ss
                    // (3725 gives 01:02:05), and longer shows dd:hh:mm:ss (90061 gives
                    // 01:01:01:01).
                    if (sec < 3600) {
                        progressTime.text =
                            TimeSpan.FromSeconds(sec).Minutes.ToString("00")+
                            ":"+
                            TimeSpan.FromSeconds(sec).Seconds.ToString("00");
                    }
                    else if (sec >= 3600 && sec < (3600 * 24)) {
                        progressTime.text =
                            TimeSpan.FromSeconds(sec).Hours.ToString("00") +
                            ":" +
                            TimeSpan.FromSeconds(sec).Minutes.ToString("00") +
                            ":" +
                            TimeSpan.FromSeconds(sec).Seconds.ToString("00");
                    }
                    else if (sec >= (3600 * 24)) {
                        progressTime.text =
                            TimeSpan.FromSeconds(sec).Days.ToString("00") + 
                            ":" +
                            TimeSpan.FromSeconds(sec).Hours.ToString("00") +
                            ":" +
                            TimeSpan.FromSeconds(sec).Minutes.ToString("00") +
                            ":" +
                            TimeSpan.FromSeconds(sec).Seconds.ToString("00");
                    }

                    // One gem per started half hour, with a minimum of 1: 3725 seconds gives
                    // 3725/1800≈2.07, rounded up to 3, and 0 seconds gives 1.
                    int cost = Mathf.CeilToInt(sec / 1800f);

                    if (cost == 0)
                        cost = 1;

                    costUpgradeWithGems = cost;

                    gemsTitle.text = cost.ToString("# ### ##0").Trim();

                    // The fraction already elapsed, clamped to 0..1, scales the bar on x; 900
                    // seconds left of 3600 gives 0.75.
                    float progress = 1 - ((float)sec / secm);

                    if (progress < 0)
                        progress = 0;

                    if (progress > 1)
                        progress = 1;

                    progressUpgrade.localScale = new Vector3(progress,1,1);
                }
                else
                {
                    // The refresh runs only on the frame the progress view gives way to the stat
                    // list, because the list stays active afterwards.
                    if (!upgradesContent.activeSelf)
                        if (cueCard != null)
                        {
                            cueCard.UpdateInfo();
                            SetParameters(cueCard);
                        }

                    upgradesContent.SetActive(true);
                    upgradeContent.SetActive(false);
                }
            }
    }

}
