/*
 * Builds and spins a prize wheel with eight FortuneCell slots. SetFortuneWheel rolls a rarity
 * threshold, fills the slot positions with distinct, eligible cell prefabs, and reveals them one
 * by one. Spin starts the rotation on a free press, or on a paid press for one gem. Update turns
 * the wheel and tracks the slot under the pointer; when the spin runs out, it awards that cell and
 * queues it on BonusManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FortuneWheel : MonoBehaviour {

    public Transform wheel;
    public Transform[] cellsPositions;
    public List<FortuneCell> prefCells;
    public List<FortuneCell> cells;
    public int num;
    public int oldnum;
    public Animator stickAnim;

    public string info;
    public Button spintBtn;
    public Button freespintBtn;

    public float rotFloat = 0f;
    public bool isSpin = false;
    
	void Start () 
    {
        SetFortuneWheel();
        oldnum = 1;
        spintBtn.OnPushButton += Spin;
        freespintBtn.OnPushButton += Spin;
	}

    private int GetChance()
    {
        int chance = 0;
        // A two-stage roll: 30 draws in 50 cap the threshold below 20, 10 in 50 below 40, 5 in 50
        // below 75 and 5 in 50 below 100, so cells with a high Chance appear rarely.
        int temp = UnityEngine.Random.Range(0, 50);
        if (temp >= 0 && temp < 30)
        {
            chance = UnityEngine.Random.Range(0, 20);
        }
        if (temp >= 30 && temp < 40)
        {
            chance = UnityEngine.Random.Range(0, 40);
        }
        if (temp >= 40 && temp < 45)
        {
            chance = UnityEngine.Random.Range(0, 75);
        }
        if (temp >= 45)
        {
            chance = UnityEngine.Random.Range(0, 100);
        }
        return chance;
    }


	public void SetFortuneWheel () 
    {
        int chance = GetChance();

        int repeat = 0;

        foreach (var pos in cellsPositions)
            pos.gameObject.SetActive(false);
        
        for (int i = 0; i < 8; ) 
        {
            bool isRepeat = false;
			FortuneCell _cell = prefCells [UnityEngine.Random.Range (0, prefCells.Count)];
            // Rejects a prefab whose Chance exceeds the threshold, an unlock that was already
            // claimed, and any Type and Count pair already placed; repeat grows with each failed
            // check.
            if (_cell.Chance > chance || (_cell.isUnlocked && Prefs.GetInt(_cell.nameBonus) == 1)) { isRepeat = true; repeat++; }
            foreach (FortuneCell cell in cells)
            {
                if ((cell.Type == _cell.Type && cell.Count == _cell.Count) || _cell.Chance > chance || (_cell.isUnlocked && Prefs.GetInt(_cell.nameBonus) == 1))
                {
                    isRepeat = true;
                    repeat++;
                }
            }

            if (!isRepeat)
            {
			    FortuneCell obj = Instantiate (_cell.gameObject, cellsPositions [i].position, cellsPositions[i].rotation).GetComponent<FortuneCell>();
                obj.name = _cell.name;
                obj.Num = i+1;
			    obj.transform.SetParent (cellsPositions [i]);
                cells.Add(obj);
                
                i++;
                repeat = 0;
            }

            // After more than 50 failed checks the threshold is rerolled, which can raise it
            // enough to fill the remaining slots.
            if (repeat > 50)
            {
                repeat = 0;
                chance = GetChance();
            }
		}
        StartCoroutine(SetAnimCells());
	}

    IEnumerator SetAnimCells()
    {
        int countCell = 0;
        while (countCell < 8)
        {
            yield return new WaitForSeconds(0.1f);
            cellsPositions[countCell].gameObject.SetActive(true);
            countCell++;
        }
    }

    void Spin(Button btn)
    {
        if (!isSpin)
        {
            if (btn == freespintBtn)
            {
                rotFloat = UnityEngine.Random.Range(7f, 14f);
                isSpin = true;
            }

            if (btn == spintBtn)
            {
                if (Stats.Gems > 0)
                {
                    Stats.Gems--;
                    rotFloat = UnityEngine.Random.Range(7f, 14f);
                    isSpin = true;
                }
            }
        }
    }

	void Update () 
    {
        // Each slot spans 45 degrees: a z of 100 gives ceiling(2.2) = 3, and exactly 0 gives 0,
        // which is folded into 1.
        num = Mathf.Abs(Mathf.CeilToInt(wheel.rotation.eulerAngles.z / 45f));
        if (num == 0) num = 1;
        if (num != oldnum)
        {
            stickAnim.SetTrigger("tik");
            oldnum = num;
            // The cell reported is the one numbered one past the sector, with 8 wrapping to 1.
            int _num = num + 1;
            if(_num > 8) _num = 1;
            foreach (FortuneCell c in cells)
			{
				if (c.Num == _num)
				{
					info = c.Type + " x" +c.Count;
				}

			}
 
        }

        if (isSpin)
        {
            // The wheel turns rotFloat*30 degrees per second while rotFloat falls by one per
            // second, so a roll of 10 starts at 300 degrees per second and stops about 10 seconds
            // later.
            wheel.rotation = Quaternion.Euler(0, 0, wheel.rotation.eulerAngles.z - rotFloat * Time.deltaTime*30);
        }
		if (rotFloat < 0 && isSpin) 
		{
			isSpin = false;
			int _num = num + 1;
			if(_num > 8) _num = 1;
			foreach (FortuneCell c in cells)
			{
				if (c.Num == _num)
				{
					c.GetBonus();
                    BonusManager.Instance.SetBonus(c.Type, c.Count, c.nameBonus, c.id);
				}

			}

		}
		if(rotFloat >= 0 && isSpin)
			rotFloat -= Time.deltaTime;
	}
}
