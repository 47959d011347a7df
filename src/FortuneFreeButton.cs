/*
 * Runs a cooldown for a free action. Pressing the button starts the named Timer if none is running
 * and shows an advertisement. While that timer exists, Update keeps the button disabled and draws
 * the countdown bar and clock.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public class FortuneFreeButton : MonoBehaviour {

    public Button btn;
    public string timerName;
    public int timeSeconds;
    public GameObject timerObj;
    public Transform timerProgress;
    public TextMesh timerText;
	// Use this for initialization
	void Start ()
    {
        btn.OnPushButton += Spin;

	}

	private void Spin(Button btn){
         Timer.timer timer = Timer.Instance.GetTimer(timerName);
         if (timer == null)
         {
             Timer.Instance.AddTimer(timerName, timeSeconds);
         }
         Advertisement.Show();
	}

	// Update is called once per frame
	void Update () {
         Timer.timer timer = Timer.Instance.GetTimer(timerName);
         if (timer != null)
         {
             if (timer.isEnded)
             {
                 timer.Remove();
             }
             else
             {
                 int seconds = timer.GetSeconds();
                 int _seconds = timer.startSeconds;

                 // The bar fills as seconds falls, so a seconds value of 30 against a startSeconds
                 // of 120 gives 0.75; the result is clamped to 0..1.
                 float progress = 1f - ((float)seconds / _seconds);
                 if (progress > 1f) progress = 1f;
                 if (progress < 0f) progress = 0f;
                 timerProgress.localScale = new Vector3(progress, 1f, 1f);
                 string value = string.Empty;
                 // Under an hour the clock shows mm:ss, so 90 gives 01:30; otherwise it shows
                 // hh:mm:ss, so 3725 gives 01:02:05.
                 if (seconds < 3600 && seconds >= 0)
                     value = TimeSpan.FromSeconds(seconds).Minutes.ToString("00") + ":" + TimeSpan.FromSeconds(seconds).Seconds.ToString("00");
                 else
                     value = TimeSpan.FromSeconds(seconds).Hours.ToString("00") + ":" + TimeSpan.FromSeconds(seconds).Minutes.ToString("00") + ":" + TimeSpan.FromSeconds(seconds).Seconds.ToString("00");
                 timerText.text = value;
             }
             // This also runs on the frame the timer ends, so the button re-enables one frame
             // later.
             btn.isDisable = true;
             timerObj.SetActive(true);
         }
         else
         {
             btn.isDisable = false;
             timerObj.SetActive(false);
         }
	}
}
