/*
 * Runs a shop card that offers one SKU for purchase and counts finished rewarded ads toward
 * countMax. Finished views are counted in Prefs under "InAppAds_"+sku, and the nested TimerBonus
 * keeps a cooldown between ads in the Timer singleton. Update polls ad readiness, the cooldown and
 * IAAPAndroid.GetSKUActivate every frame to switch the free button, the timer bar and the bought
 * state.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class InAppCardFreeVideo : MonoBehaviour
{
	
	public TimerBonus timerBonus;
	public TextMesh info;
	public GameObject timerObj;
	public Transform timer;

	public Button btn_free;
	public TextMesh btn_buy_text;
	public Button btn_buy;
	public bool isOneTime;

	public BarrCueUpdate barr;

	/// <summary>
	/// Wraps one Timer entry keyed "InAppTimer_"+Name; Start creates it with length Time.
	/// </summary>
	[Serializable]
	public class TimerBonus
	{
		public int Time;
		public string Name;
		static string prefix = "InAppTimer";
		static Action dt;
		public Action OnEndTimer = () => {};
		
		/// <summary>
		/// When the timer has ended but is not yet removed, fires OnEndTimer and removes it before
		/// returning it, so every method below performs this cleanup on each call.
		/// </summary>
		public Timer.timer Get()
		{
			string TimerKey = prefix+"_"+Name;
			Timer.timer t = Timer.Instance.GetTimer(TimerKey);
			if (t != null && t.isEnded && t.isRemoved == false)
			{
				OnEndTimer();
				t.Remove();
			}
			return t;
		}

		/// <summary>
		/// True whenever Get returns a timer object, whatever its ended or removed state.
		/// </summary>
		public bool Check()
		{
			bool back = false;
			var t = Get();
			if (t != null)
			{
				back = true;
			}
			
			return back;
		}

		public void Remove()
		{
			Timer.timer t = Get();
			if (t != null && t.isEnded && t.isRemoved == false)
			{
				t.Remove();
			}
			
		}

		public int GetSeconds()
		{
			int sec = 0;
			Timer.timer t = Get();
			if (t != null && t.isEnded == false && t.isRemoved == false)
			{
				sec = t.GetSeconds();
			}
			return sec;
		}

		/// <summary>
		/// Elapsed fraction for the progress bar: with 30 of 120 start seconds left it gives
		/// 1-30/120 = 0.75.
		/// </summary>
		public float GetFloat()
		{
			float f = 0f;
			Timer.timer t = Get();
			if (t != null)
			{
				f = 1-(float)t.GetSeconds()/t.startSeconds;
			} 

			return f;
		}

		/// <summary>
		/// Under an hour it prints mm:ss, otherwise hh:mm:ss: 125 gives "02:05" and 3725 gives
		/// "01:02:05"; zero or negative seconds give an empty string.
		/// </summary>
		public string GetStringTime()
		{
			string s = string.Empty;
			int seconds = GetSeconds();
			if (seconds < 3600 && seconds >= 0)
			{
				s = TimeSpan.FromSeconds(seconds).Minutes.ToString("00")+":"+TimeSpan.FromSeconds(seconds).Seconds.ToString("00");
			}
			else
			{
				s = TimeSpan.FromSeconds(seconds).Hours.ToString("00")+":"+TimeSpan.FromSeconds(seconds).Minutes.ToString("00")+":"+TimeSpan.FromSeconds(seconds).Seconds.ToString("00");
			}
			if (seconds<=0)
			{
				s=string.Empty;
			}
			return s;
		}

		public void Start()
		{
			string TimerKey = prefix+"_"+Name;
			if (Check())
			{
				Remove();
			}
			Timer.Instance.AddTimer(TimerKey,Time);
		}
	}
	public IAAPAndroid.SKU sku;
	public int countAds;
	public int countMax = 5;
	public GameObject AdsZone;
	public GameObject BuyObject;

	// Use this for initialization
	void Start ()
	{
		GetCountAds();
		barr.Set2(countAds,countAds,countMax,countMax);
		btn_buy.OnPushButton+=onBuy;
		btn_free.OnPushButton+=onFree;
		if (IAAPAndroid.isSuccess)
		{
			btn_buy_text.text=AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(sku.ToString()).LocalizedPrice;
			if (isOneTime&&AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(sku.ToString()))
			{
				btn_buy_text.text="Куплено";
				AdsZone.SetActive(false);
			}
		}
		else
		{
			btn_buy_text.text="-";
		}
		timerBonus.OnEndTimer+=OnEndTimer;
	}

	void SetIsBuy()
	{
		AdsZone.SetActive(false);
		btn_buy.gameObject.SetActive(false);
		BuyObject.SetActive(true);
	}

	void OnEndTimer()
	{

	}

	void onBuy(Button obj)
	{
		IAAPAndroid.ConsumePurchase(sku);
	}

	void onFree(Button obj)
	{
		if (Advertisement.IsReady())
		{
			ShowOptions so = new ShowOptions ();
			so.resultCallback+=AdsResult;
			Advertisement.Show (string.Empty,so);
		}
	}

	void AdsResult(ShowResult result)
	{
		if (result==ShowResult.Finished)
		{
			timerBonus.Start();
			// AddCountAds writes countAds+1 without touching the field, so GetCountAds must run
			// next to refresh it before the bar and the threshold check use it.
			AddCountAds();
			GetCountAds();
			barr.Set2(countAds,countAds,countMax,countMax);
			// The pack is granted only for smilespack and startpack; other SKUs only count
			// views.
			if (countAds>=countMax)
			{
				if (sku==IAAPAndroid.SKU.smilespack)
				{
					IAAPAndroid.GetSmilePack(true);
				}
				if (sku==IAAPAndroid.SKU.startpack)
				{
					IAAPAndroid.GetStartPack(true);
				}
			}
		}
	}

	void GetCountAds()
	{
		countAds = Prefs.GetInt("InAppAds_"+sku.ToString());
	}

	void AddCountAds()
	{
		Prefs.SetInt("InAppAds_"+sku.ToString(),countAds+1);
	}
	// Update is called once per frame
	void Update () 
	{
		if (Advertisement.IsReady())
		{
			btn_free.isDisable=false;
		}
		else
		{
			btn_free.isDisable=true;
		}
		// Only while views stay below countMax does the card switch between the cooldown display
		// and the free button; once the count reaches countMax these objects keep their last
		// state.
		if (timerBonus!=null&&countAds<countMax)
		{
			if (timerBonus.Check())
			{
				info.text = timerBonus.GetStringTime();
				if (timerBonus.GetSeconds()>0)
				{
					timerObj.SetActive(true);
					timer.localScale = new Vector3(timerBonus.GetFloat(),1f,1f);
				}
				else
				{
					timerObj.SetActive(false);
				}
				btn_free.gameObject.SetActive(false);
			}
			else
			{
				info.text = string.Empty;
				timerBonus.Remove();
				timerObj.SetActive(false);
				btn_free.gameObject.SetActive(true);
			}
		}
		if (IAAPAndroid.GetSKUActivate(sku))
		{
			SetIsBuy();
		}
	}
}
