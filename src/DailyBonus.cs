/*
 * Runs a seven-day login reward track. GetDay compares today's date with the last stored entry
 * date and then advances, restarts or refuses the day index kept in Prefs. Start then either shows
 * the panel, with ticks up to that day and that day's plane highlighted, or destroys itself when
 * today was already counted. MouseDown grants the rewards listed for the day and, on days 0, 3 and
 * 6, also spawns fortuneObj.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class DailyBonus : MonoBehaviour
{
    public int numDay;
    public GameObject[] checks;
    public SpriteRenderer[] planes;
    public Color32 dailyColor;
    public Color32 normalColor;
    public GameObject content;
    [Serializable]
    public class bonus
    {
        public enum eType
        {
            coins, gems, 
        }
        public int numDay;
        public eType type;
        public int count;

        public void Get()
        {
            if (type == eType.coins)
            {
                Stats.Coins += count;
            }
            if (type == eType.gems)
            {
                Stats.Gems += count;
            }
            print("Bonus Get Daily: " + numDay);
        }
    }

    public List<bonus> bonuses;
    public GameObject fortuneObj;


    // Use this for initialization
    void Start()
    {
        numDay = GetDay();
        if (numDay != -1)
        {
            content.SetActive(true);
            foreach (GameObject ch in checks)
                ch.SetActive(false);
            // Ticks days 0 through numDay inclusive, so day 2 lights three checks.
            for (int i = 0; i < numDay + 1; i++)
            {
                checks[i].SetActive(true);
            }
            foreach (SpriteRenderer sp in planes)
            {
                sp.color = normalColor;
            }
            planes[numDay].color = dailyColor;
        }
        else
            Destroy(gameObject);
    }

    public static int GetDay()
    {
        int num = 0;
        var day = Prefs.GetInt("numDayFromSevenDays");
        var enteryDay = PlayerPrefs.GetString("daySevenDays");
        // With no stored date the entry date defaults to today, giving a zero-day interval, so the
        // day cannot advance on this path.
        if (enteryDay == string.Empty)
        {
            enteryDay = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }
        var curDayToDay = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        // DateTime.Parse yields midnight of the stored date, so interval.Days is 0 for today, 1
        // for yesterday, and 2 or more after a missed day.
        var interval = DateTime.Now - DateTime.Parse(enteryDay, CultureInfo.InvariantCulture);
        if (interval.Days == 1)
        {
            day++;
            // Wraps after the seventh day: a stored 6 becomes 7 here and restarts at 0.
            if (day > 6)
            {
                day = 0;
                Prefs.SetString("zeroDaySevenDays", curDayToDay);
            }
            num = day;
            Prefs.SetInt("numDayFromSevenDays", day);
            Prefs.SetString("daySevenDays", curDayToDay);
        }
        else if (Prefs.GetString("daySevenDays") != curDayToDay)
        {
            // Any date other than today or yesterday, including a gap of two or more days,
            // restarts the track at day 0.
            day = 0;
            num = day;
            Prefs.SetInt("numDayFromSevenDays", day);
            Prefs.SetString("daySevenDays", curDayToDay);
            Prefs.SetString("zeroDaySevenDays", curDayToDay);
        }
        else
        {
            // Today was already recorded, so -1 tells Start to drop the panel.
            num = -1;
        }
        return num;
    }

    void MouseDown()
    {
        foreach (var b in bonuses)
        {
            if (b.numDay == numDay)
            {
                b.Get();
            }
        }
        if (numDay == 0 || numDay == 3 || numDay == 6)
        {
            Instantiate(fortuneObj);
        }
        Destroy(gameObject);
    }
}
