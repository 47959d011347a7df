/*
 * Grants a configured reward after a player watches a rewarded ad to the end, then hides the
 * button until a named cooldown runs out. MouseDown shows an ad only when no cooldown timer exists
 * and Unity Ads is ready. AdsResult then starts the TimerBonus and hands out the Bonus, and Update
 * switches every frame between the countdown view and the button. TimerBonus keys its timer in
 * Timer.Instance as BonusTimer_ plus Name, so prizes that share a Name share one cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class Prize : MonoBehaviour
{
	#region public variable
	/// <summary>
	/// бонус какой то
	/// </summary>
	[SerializeField]
	public Bonus bonus;
	/// <summary>
	/// таймер таблицы
	/// </summary>
	public TimerBonus timerBonus;

	public TextMesh info;

	public GameObject timerObj;
	public Transform timer;
	#endregion

	public Button btn;

	private void MouseDown()
	{
		if (timerBonus != null)
		{
			if (!timerBonus.Check())
			{
				if(Advertisement.IsReady())
				{
					var options = new ShowOptions();
					// A new ShowOptions for each show keeps AdsResult attached to this ad alone.
					options.resultCallback += AdsResult;
					Advertisement.Show(string.Empty, options);
				}
			}
		}
	}

	private void AdsResult(ShowResult result)
	{
		// Skipped or failed ads start no timer and grant nothing, so the button stays available.
		if (result == ShowResult.Finished)
		{
			timerBonus.Start();
			bonus.Get();
		}
	}

	private void Update()
	{
		if (timerBonus != null)
		{
			// Check is true whenever Timer.Instance still returns a timer under this name, even
			// one that Get has just found ended and removed.
			if (timerBonus.Check())
			{
				info.gameObject.SetActive(true);
				info.text = timerBonus.GetStringTime();

				if (timerBonus.GetSeconds() > 0)
				{
					timerObj.SetActive(true);
					// GetFloat is the elapsed fraction: with 150 of 600 seconds left it gives 1 -
					// 150/600 = 0.75, so the bar widens as the cooldown runs.
					timer.localScale = new Vector3(timerBonus.GetFloat(), 1f, 1f);
				}
				else
				{
					timerObj.SetActive(false);
				}

				btn.gameObject.SetActive(false);
			}
			else
			{
				info.gameObject.SetActive(false);
				info.text = string.Empty;
				timerBonus.Remove();

				timerObj.SetActive(false);

				btn.gameObject.SetActive(true);
			}
		}
		else
		{
			info.gameObject.SetActive(false);
		}
	}

	#region bonus


	[Serializable]
	public class Bonus
	{
		/// <summary>
		/// дает определенный типа бонуса
		/// </summary>
		[SerializeField]
		public eType Type;

		/// <summary>
		/// количчество бонуса
		/// </summary>
		[SerializeField]
		public int Count;

		/// <summary>
		/// выдает бонус
		/// </summary>
		public void Get()
		{
			// Each case adds Count to the matching Stats field and reports it to BonusManager.
			// Life is only added, and Score goes through Ligas.Instance.AddScore instead of Stats.
			switch (Type)
			{
				case eType.Coins:
					Stats.Coins += Count;
					BonusManager.Instance.SetBonus(FortuneCell.eType.coins, Count, string.Empty, 0);
					break;
				case eType.Gems:
					Stats.Gems += Count;
					BonusManager.Instance.SetBonus(FortuneCell.eType.gems, Count, string.Empty, 0);
					break;
				case eType.Hint:
					Stats.Hint += Count;
					BonusManager.Instance.SetBonus(FortuneCell.eType.hint, Count, string.Empty, 0);
					break;
				case eType.Life:
					Stats.Life += Count;
					break;
				case eType.Score:
					Ligas.Instance.AddScore(Count, true);
					BonusManager.Instance.SetBonus(FortuneCell.eType.score, Count, string.Empty, 0);
					break;
			}
		}

		#region ENUMS
		/// <summary>
		/// Unity stores serialized enums as integers, so reordering these changes which reward
		/// existing prizes grant.
		/// </summary>
		public enum eType
		{
			Coins,
			Hint,
			Life,
			Gems,
			Score
		}
		#endregion
	}
	#endregion

	#region timer bonus
	[Serializable]
	public class TimerBonus
	{
		/// <summary>
		/// время, которое длится в секундах
		/// </summary>
		public int Time;
		/// <summary>
		/// имя таймера. чтобы его различать на общем списке
		/// </summary>
		public string Name;

		/// <summary>
		/// выдает таймер длительности
		/// </summary>
		/// <returns>таймер</returns>
		public Timer.timer Get()
		{
			var name = prefix + "_" + Name;
			Timer.timer timer = Timer.Instance.GetTimer(name);

			if (timer != null)
			{
				// An ended timer is removed here, yet it is still returned to the caller.
				if (timer.isEnded)
				{
					timer.Remove();
				}
			}


			return timer;
		}
		/// <summary>
		/// проверяет на данное время таймер запущен
		/// </summary>
		public bool Check()
		{
			bool result = false;
			Timer.timer timer = Get();

			if (timer != null)
			{
				result = true;
			}

			return result;
		}

		public void Remove()
		{
			Timer.timer timer = Get();
			if (timer != null && timer.isEnded && timer.isRemoved)
				timer.Remove();
		}

		public int GetSeconds()
		{
			int result = 0;
			Timer.timer timer = Get();

			// Missing, ended or removed timers all count as 0 seconds.
			if (timer != null && !timer.isEnded && !timer.isRemoved)
			{
				result = timer.GetSeconds();
			}

			return result;
		}

		public float GetFloat()
		{
			float result = 0;
			Timer.timer timer = Get();

			if (timer != null)
			{
				result = 1f - ((float)timer.GetSeconds() / timer.startSeconds);
			}

			return result;
		}

		public string GetStringTime()
		{
			string result = string.Empty;
			int time = GetSeconds();

			// Under an hour this prints mm:ss, so 125 gives 02:05; otherwise it prints hh:mm:ss,
			// so 3725 gives 01:02:05. Zero or less yields an empty string.
			if (time < 3600 && time >= 0)
			{
				result = TimeSpan.FromSeconds(time).Minutes.ToString("00") + ":" + TimeSpan.FromSeconds(time).Seconds.ToString("00");
			}
			else
			{
				result = TimeSpan.FromSeconds(time).Hours.ToString("00") + ":" + TimeSpan.FromSeconds(time).Minutes.ToString("00") + ":" + TimeSpan.FromSeconds(time).Seconds.ToString("00");
			}

			if (time <= 0)
			{
				result = string.Empty;
			}

			return result;
		}

		/// <summary>
		/// запускает таймер через менеджер таймеров
		/// </summary>
		public void Start()
		{
			var name = prefix + "_" + Name;

			// An existing timer under this name goes through Remove before AddTimer registers a
			// new one lasting Time seconds.
			if (Check())
			{
				Remove();
			}
			Timer.Instance.AddTimer(name, Time);
		}

		private static string prefix = "BonusTimer";
	}
	#endregion
}
