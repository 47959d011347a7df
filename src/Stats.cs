/*
 * Exposes persistent counters as static properties over Prefs keys, so each assignment is also
 * queued by Prefs.SetInt. Level is derived from totalExp on a curve where level L needs 25·L·(L+1)
 * experience, and AddExp compares it with oldLevel to fire OnLevelUp.
 */
using UnityEngine;
using System;

public static class Stats
{
	public static int Score;
	public static int SecondTimeToEndChamp;

	/// <summary>
	/// Read once at type initialization from the stored "level"; CalcExp and ReloadStats reset it
	/// to the computed level.
	/// </summary>
	private static int oldLevel = Prefs.GetInt("level");
	public static Action<int> OnLevelUp = (l) => {};

	public static int Coins
	{
		get
		{
			return Prefs.GetInt("Coins");
		}
		set
		{
			// Coins, Gems and Hint clamp negatives to 0; the other counters store any value.
			int v = value;
			if (v<0)
			{
				v=0;
			}
			Prefs.SetInt("Coins",v);
		}
	}

	public static int Gems
	{
		get
		{
			return Prefs.GetInt("Gems");
		}
		set
		{
			int v = value;
			if (v<0)
			{
				v=0;
			}
			Prefs.SetInt("Gems",v);
		}
	}

	public static int Hint
	{
		get
		{
			return Prefs.GetInt("Hint");
		}
		set
		{
			int v = value;
			if (v<0)
			{
				v=0;
			}
			Prefs.SetInt("Hint",v);
		}
	}

	public static int Life
	{
		get
		{
			return Prefs.GetInt("Life");
		}
		set
		{
			Prefs.SetInt("Life",value);
		}
	}

	public static int countGames
	{
		get
		{
			return Prefs.GetInt("countGames");
		}
		set
		{
			Prefs.SetInt("countGames",value);
		}
	}

	public static int countWins
	{
		get
		{
			return Prefs.GetInt("countWins");
		}
		set
		{
			Prefs.SetInt("countWins",value);
		}
	}

	public static int countBalls
	{
		get
		{
			return Prefs.GetInt("countBalls");
		}
		set
		{
			Prefs.SetInt("countBalls",value);
		}
	}

	public static int countSeries
	{
		get
		{
			return Prefs.GetInt("countSeries");
		}
		set
		{
			Prefs.SetInt("countSeries",value);
		}
	}

	public static int countWin1
	{
		get
		{
			return Prefs.GetInt("countWin1");
		}
		set
		{
			Prefs.SetInt("countWin1",value);
		}
	}

	public static int countWin2
	{
		get
		{
			return Prefs.GetInt("countWin2");
		}
		set
		{
			Prefs.SetInt("countWin2",value);
		}
	}

	public static int countWin3
	{
		get
		{
			return Prefs.GetInt("countWin3");
		}
		set
		{
			Prefs.SetInt("countWin3",value);
		}
	}

	public static int countWinTop
	{
		get
		{
			return Prefs.GetInt("countWinTop");
		}
		set
		{
			Prefs.SetInt("countWinTop",value);
		}
	}

	public static int totalExp
	{
		get
		{
			return Prefs.GetInt("totalExp");
		}
		set
		{
			Prefs.SetInt("totalExp",value);
		}
	}

	public static int level
	{
		// The getter derives the level from totalExp, while the setter only stores "level" for
		// oldLevel's initial read.
		get
		{
			return GetLevelFromExp(totalExp);
		}
		set
		{
			Prefs.SetInt("level",value);
		}
	}

	public static void CalcExp()
	{
		oldLevel = level;
	}

	public static void AddExp(int exp)
	{
		totalExp+=exp;
		level = GetLevelFromExp(totalExp);
		// Fires once per increase; a gain of two levels raises one OnLevelUp with the final level.
		if (level>oldLevel)
		{
			oldLevel=level;
			OnLevelUp(level);
			Debug.Log("Новый урвоень");
		}
	}

	public static int GetLevelFromExp(int exp)
	{
		int lvl = 0;
		int sum = 0;
		// Sums 0, 50, 100, ... until the total exceeds exp: 0 to 49 is level 0, 50 to 149 level 1,
		// 150 to 299 level 2.
		for (int i = 0; i < 1000; i++)
		{
			sum+=i*50;
			if (sum>exp)
			{
				lvl=i-1;
				break;
			}
		}
		return lvl;
	}

	public static int GetLevelFromExp_old(int exp)
	{
		int lvl = 0;
		int count = 0;
		// Level thresholds here are 50, 110, 180, each step growing by 10 more.
		int next = 50;
		while (true)
		{
			count++;
			if (count>=next)
			{
				lvl++;
				next+=lvl*10+50;
			}
			if (count>=exp)
			{
				break;
			}
		}
		return lvl;
	}

	/// <summary>
	/// Returns the first cumulative total above exp, the start of the next level: 60 gives 150.
	/// </summary>
	public static int GetNextExp(int exp)
	{
		int sum = 0;
		int next = 0;
		for (int i = 0; i < 1000; i++)
		{
			sum+=i*50;
			next=sum;
			if (sum>exp)
			{
				break;
			}
		}
		return next;
	}

	public static int GetExpFromLevel(int level)
	{
		int sum = 0;
		// Equals 25·level·(level+1): level 1 is 50, level 2 is 150.
		for (int i = 0; i <= level; i++)
		{
			sum+=i*50;
		}
		return sum;
	}

	public static int GetExpFromLevel_old(int level)
	{
		int count = 0;
		int next = 50;
		int lvl = 0;
		if (level>lvl)
		{
			while (true)
			{
				count++;
				if (count>=next)
				{
					lvl++;
					next+=lvl*10+50;
				}
				if (lvl>=level)
				{
					break;
				}
			}
		}
		return count;
	}

	public static int GetLevelExpFromTotalExp(int exp)
	{
		int lvl = GetLevelFromExp(exp);
		// Width of the current level, 50·(lvl+1): exp 60 is level 1, so 150-50 = 100.
		return GetExpFromLevel(lvl+1)-GetExpFromLevel(lvl);
	}

	public static int GetCurrentExpFromExp(int exp)
	{
		int lvl = GetLevelFromExp(exp);
		return exp-GetExpFromLevel(lvl);
	}

	public static float GetFloatLevel()
	{
		// Progress within the level: exp 60 gives 10/100 = 0.1.
		return (float)GetCurrentExpFromExp(totalExp)/GetLevelExpFromTotalExp(totalExp);
	}

	public static void ReloadStats()
	{
		oldLevel = level;
	}
}
