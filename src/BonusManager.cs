/*
 * Queues bonus pop-ups so BonusWin shows them one at a time, in the order they arrive. SetBonus
 * adds an entry to the list and opens the window only when the window is hidden and the new entry
 * is the only one. When the window reports it has closed, OnHide drops the shown entry and shows
 * the next. Awake sets the static Instance and keeps the object across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusManager : MonoBehaviour {
    public static BonusManager Instance;
    public BonusWin win;

    public List<BonusConfig> bonuses;
    public class BonusConfig
    {
        public FortuneCell.eType Type;
        public int Count;
        public string BonusID;
        public int ID;

        public BonusConfig(FortuneCell.eType type, int count, string bonusId, int id)
        {
            Type = type;
            Count = count;
            BonusID = bonusId;
            ID = id;
        }
    }

    public bool isHide;


    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    void Start()
    {
        bonuses = new List<BonusConfig>();
        isHide = true;

        win.OnHide += OnHide;
    }

    private void OnHide()
    {
        isHide = true;
        // The guard turns an empty queue into a no-op, for example when the window hides with
        // nothing queued.
        if (bonuses.Count > 0)
            bonuses.RemoveAt(0);
        if (bonuses.Count > 0)
        {
            win.Show(bonuses[0].Type, bonuses[0].Count, bonuses[0].BonusID, bonuses[0].ID);
            isHide = false;
        }
    }

    public void SetBonus(FortuneCell.eType type, int count, string bonusId, int id = 0)
    {
        bonuses.Add(new BonusConfig(type, count, bonusId, id));
        if (isHide && bonuses.Count == 1)
        {
            win.Show(bonuses[0].Type, bonuses[0].Count, bonuses[0].BonusID, bonuses[0].ID);
            isHide = false;
        }
    }
}
