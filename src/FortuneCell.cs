/*
 * Represents one prize slot on the fortune wheel. Start writes the slot's amount label. GetBonus
 * turns a gift into a random concrete prize, then credits the prize to Stats or to the league, and
 * flags unlock prizes as claimed. FortuneWheel reads Type, Count, Chance and Num to build and
 * resolve the wheel.
 */
using UnityEngine;

public class FortuneCell : MonoBehaviour
{
    public enum eType
    {
        gems, gift, hint, life, coins, vip, xp, score, smile, smilePack
    }
    public eType Type;
    public int Count;
    public int Chance;
    public int Num;
    public TextMesh countText;

    public bool isUnlocked;
    public string nameBonus;
    public int id;
    
    
	// Use this for initialization
	void Start () {
        if (countText != null)
        {
            // Uses spaced digit grouping; smile cells clear the label right after.
            countText.text = Count.ToString("# ### ##0").Trim();
        }

        if (Type == eType.smile && countText != null)
        {
            countText.text = string.Empty;
        }
    }

    public void GetBonus()
    {
        // Type and Count are overwritten here, so a caller reading them after GetBonus sees the
        // resolved prize.
        if (Type == eType.gift)
        {
           
            // Random.Range with int bounds excludes the maximum, giving 0 to 9 with equal odds: 2
            // in 10 coins, 3 in 10 gems, 4 in 10 hints and 1 in 10 xp.
            switch (Random.Range(0, 10))
            {
                case 0: Type = eType.coins; Count = 100;
                	break;
                case 1: Type = eType.coins; Count = 500;
                    break;
                case 2: Type = eType.gems; Count = 1;
                    break;
                case 3: Type = eType.gems; Count = 2;
                    break;
                case 4: Type = eType.gems; Count = 5;
                    break;
                case 5: Type = eType.hint; Count = 1;
                    break;
                case 6: Type = eType.hint; Count = 2;
                    break;
                case 7: Type = eType.hint; Count = 5;
                    break;
                case 8: Type = eType.hint; Count = 10;
                    break;
                case 9: Type = eType.xp; Count = 50;
                    break;
                default: Type = eType.xp; Count = 10;
                	break;
            }

            
        }
        if (Type == eType.gems)
        {
            Stats.Gems += Count;
        }
        if (Type == eType.coins)
        {
            Stats.Coins += Count;
        }
        if (Type == eType.xp)
        {
            Stats.AddExp(Count);
        }
        if (Type == eType.score)
        {
            Ligas.Instance.AddScore(Count, true);
        }

        if (Type == eType.hint)
        {
            Stats.Hint += Count;
        }

        // An unlock prize stores a flag under nameBonus, which the wheel checks to keep it out of
        // later wheels.
        if (isUnlocked)
        {
            Prefs.SetInt(nameBonus, 1);
        }


    }

}
