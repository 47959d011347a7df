/*
 * Adds three upgradeable stats to a shop card. Awake takes the cost and level from CueLoader's XML
 * data by the sprite's name, loads the stats from saved keys with inspector defaults, and hooks
 * Upgrade, UpdateWheel and Select into Card's delegates. Upgrading opens the CueUpdate panel for
 * this card. The Upgrade* methods raise one stat up to its cap, save it and refresh that panel.
 * UpdateWheel, fired periodically by Card, re-reads the saved stats and recolours the card back to
 * show whether it is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class CueCard : Card
{
    public int defAccuracy;
    public int defMass;
    public int defTime;

    public int maxAccuracy;
    public int maxMass;
    public int maxTime;
    
    public int accuracy;
    public int mass;
    public int time;

    public SpriteRenderer contentSPR;
    public Sprite content;

    public int maxCountUpgrades;
    public int currentNumUpgrade;

    public TextMesh upgradeInfoText;

    public BarrCueUpdate accuracyBarr;
    public BarrCueUpdate massBarr;
    public BarrCueUpdate timeBarr;

    public Color32 noramlCueColor;
    public Color32 selectCueColor;

    private SpriteRenderer cardback;

    void Awake()
    {
        // The sprite's name becomes the id used for the XML lookup and for every saved key of this
        // card, replacing any nameItem set in the inspector.
        nameItem = content.name;

        CueLoader.cueInfo inf = CueLoader.Instance.GetInfo(nameItem);

        // With no XML entry, the cost and level set in the inspector stay.
        if (inf != null)
        {
            coins = inf.cost;
            level = inf.level;
        }
        
        noramlCueColor = new Color32(90, 100, 101, 255);
        selectCueColor = new Color32(26, 45, 38, 255);
        
        accuracy = Prefs.GetInt(tagItem + "_" + nameItem + "accuracy");
        mass = Prefs.GetInt(tagItem + "_" + nameItem + "mass");
        time = Prefs.GetInt(tagItem + "_" + nameItem + "time");
        
        // A saved 0 is read as unset and falls back to the default, so a stat of 0 cannot persist.
        if (accuracy == 0)
            accuracy = defAccuracy;

        if (mass == 0)
            mass = defMass;

        if (time == 0)
            time = defTime;

        // Defaults are written back before UpdateInfo runs, because UpdateInfo reads the saved
        // values without the zero fallback.
        if (Prefs.GetInt(tagItem + "_" + nameItem + "accuracy") == 0)            
            Prefs.SetInt(tagItem + "_" + nameItem + "accuracy", accuracy);

        if (Prefs.GetInt(tagItem + "_" + nameItem + "mass") == 0)
            Prefs.SetInt(tagItem + "_" + nameItem + "mass", mass);

        if (Prefs.GetInt(tagItem + "_" + nameItem + "time") == 0)
            Prefs.SetInt(tagItem + "_" + nameItem + "time", time);

        OnUpgrade += Upgrade;
        OnUpdateWheel += UpdateWheel;
        OnSelect += Select;

        UpdateInfo();

        // GetComponentInChildren<Transform> returns this object's own Transform first, so the loop
        // walks its direct children looking for one named cardback.
        foreach (Transform t in GetComponentInChildren<Transform>())
        {
            if (t.name == "cardback")
            {
                cardback = t.GetComponent<SpriteRenderer>();                
            }
        }

        if (cardback != null)
        {
            cardback.color = noramlCueColor;
        }
    }

    void OnDestroy()
    {
        OnUpgrade -= Upgrade;
        OnUpdateWheel -= UpdateWheel;
    }

    public int PageInShop;
    /// <summary>
    /// Saves this card's shop page so CueLoader.Update can mark the page holding the selected cue.
    /// </summary>
    public void Select()
    {
        Prefs.SetInt("cue_selectable_page", PageInShop);
    }

    public void Upgrade()
    {
        UpdateInfo();

        CueUpdate.Instance.SetParameters(this);
        CueUpdate.Instance.Show();
    }

    public void UpdateInfo()
    {
        accuracy = Prefs.GetInt(tagItem + "_" + nameItem + "accuracy");
        mass = Prefs.GetInt(tagItem + "_" + nameItem + "mass");
        time = Prefs.GetInt(tagItem + "_" + nameItem + "time");

        // With every stat going from default 1 to max 5, the total is 4+4+4=12. Accuracy 3, mass 1
        // and time 2 give 2+0+1=3, shown as 3/12, and reaching 12 shows Full instead.
        maxCountUpgrades = (maxAccuracy - defAccuracy) +
            (maxMass - defMass) +
            (maxTime - defTime);

        currentNumUpgrade = (accuracy - defAccuracy) +
            (mass - defMass) +
            (time - defTime);

        if (currentNumUpgrade != maxCountUpgrades)
        {
            upgradeInfoText.text = currentNumUpgrade + "/" + maxCountUpgrades;
        }
        else
        {
            upgradeInfoText.text = loc.get("Full");
        }


        accuracyBarr.Set(accuracy, accuracy + 1, maxAccuracy, defAccuracy, maxAccuracy);
        massBarr.Set(mass, mass + 1, maxMass, defMass, maxMass);
        timeBarr.Set(time, time + 1, maxTime, defTime, maxTime);
    }

    /// <summary>
    /// Once accuracy reaches maxAccuracy it stays there, but the method still saves the value and
    /// refreshes the panel; mass and time below behave the same.
    /// </summary>
    public void UpgradeAccuracy()
    {
        if (accuracy < maxAccuracy)
        {
            accuracy++;
        }
        Prefs.SetInt(tagItem + "_" + nameItem + "accuracy", accuracy);

        CueUpdate.Instance.SetParameters(this);        
    }

    public void UpgradeMass()
    {
        if (mass < maxMass)
        {
            mass++;
        }
        Prefs.SetInt(tagItem + "_" + nameItem + "mass", mass);
        CueUpdate.Instance.SetParameters(this);
    }

    public void UpgradeTime()
    {
        if (time < maxTime)
        {
            time++;
        }
        Prefs.SetInt(tagItem + "_" + nameItem + "time", time);
        CueUpdate.Instance.SetParameters(this);
    }

    /// <summary>
    /// Runs from Card's periodic OnUpdateWheel, keeping the upgrade count and back colour in step
    /// with saved stats and the current selection.
    /// </summary>
    void UpdateWheel()
    {
        UpdateInfo();

        if (isSelected)
        {
            if (cardback != null)
            {
                cardback.color = selectCueColor;
            }
        }
        else
        {
            if (cardback != null)
            {
                cardback.color = noramlCueColor;
            }
        }
    }

    /// <summary>
    /// The cue sprite is assigned only while the card is active and is cleared again in OnDisable.
    /// </summary>
    void OnEnable()
    {
        if (contentSPR.sprite == null)
        {
            contentSPR.sprite = content;
        }
    }

    void OnDisable()
    {
        contentSPR.sprite = null;
    }

}
