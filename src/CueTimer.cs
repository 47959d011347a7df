/*
 * Tracks one timed cue stat upgrade through saved keys. SetTimer stores the cue id and stat type
 * and starts a Timer named after the id. Once that timer has ended and is not removed, Update adds
 * one to the saved stat for that cue and calls Remove on the timer. Starting a new upgrade
 * overwrites the stored id and type, so only the latest one is followed. The stat keys use a Cue_
 * prefix, matching CueCard's keys when its tagItem is Cue.
 */
using UnityEngine;

public class CueTimer : MonoBehaviour
{
    public static CueTimer Instance_;
    /// <summary>
    /// Creates a host object on first access if no instance exists; Start then keeps it across
    /// scene loads.
    /// </summary>
    public static CueTimer Instance
    {
        get
        {
            if (Instance_ == null)
            {
                GameObject g = new GameObject("CueTimer");
                Instance_ = g.AddComponent<CueTimer>();
            }

            return Instance_;
        }
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (IsRunTimer())
        {
            Timer.timer t = Timer.Instance.GetTimer("idCueFromUpgrade_" + Prefs.GetString("idCueFromUpgrade"));
            if (t.isEnded && !t.isRemoved)
            {
                string type = Prefs.GetString("typeCueFromUpgrade");

                if (type == eType.accuracy.ToString())
                {
                    // For a stored id of 3 with type accuracy, this raises the value under
                    // Cue_3accuracy by one, for example from 2 to 3.
                    Prefs.SetInt("Cue_" + Prefs.GetString("idCueFromUpgrade") + "accuracy",
                        Prefs.GetInt("Cue_" + Prefs.GetString("idCueFromUpgrade") + "accuracy") + 1);
                }
                if (type == eType.mass.ToString())
                {
                    Prefs.SetInt("Cue_" + Prefs.GetString("idCueFromUpgrade") + "mass",
                        Prefs.GetInt("Cue_" + Prefs.GetString("idCueFromUpgrade") + "mass") + 1);
                }
                if (type == eType.time.ToString())
                {
                    Prefs.SetInt("Cue_" + Prefs.GetString("idCueFromUpgrade") + "time",
                        Prefs.GetInt("Cue_" + Prefs.GetString("idCueFromUpgrade") + "time") + 1);
                }

                t.Remove();
            }
        }
    }

    public void SetTimer(string idCue, eType type, int seconds)
    {
        Prefs.SetString("idCueFromUpgrade", idCue);
        Prefs.SetString("typeCueFromUpgrade", type.ToString());

        Timer.Instance.AddTimer("idCueFromUpgrade_" + idCue, seconds);
    }

    /// <summary>
    /// Ends the stored upgrade's timer if one exists; the stat itself is raised only in Update.
    /// </summary>
    public void FinishTimer()
    {
        Timer.timer t = Timer.Instance.GetTimer("idCueFromUpgrade_" + Prefs.GetString("idCueFromUpgrade"));
        if (t != null)
        {
            t.EndTimer();
        }
    }

    /// <summary>
    /// True whenever a timer exists under this cue's key, without checking how much time is left.
    /// </summary>
    public bool IsRunTimer(string idCue)
    {
        bool bl = false;
        Timer.timer t = Timer.Instance.GetTimer("idCueFromUpgrade_" + idCue);
        if (t != null)
        {
            bl = true;
        }
        return bl;
    }

    public bool IsRunTimer()
    {
        bool bl = false;
        Timer.timer t = Timer.Instance.GetTimer("idCueFromUpgrade_" + Prefs.GetString("idCueFromUpgrade"));
        if (t != null)
        {
            bl = true;
        }
        return bl;
    }

    /// <summary>
    /// This and GetMaxSeconds return 0 when no timer exists; CueUpdate divides one by the other for
    /// its progress bar.
    /// </summary>
    public int GetSeconds()
    {
        int f = 0;
        Timer.timer t = Timer.Instance.GetTimer("idCueFromUpgrade_" + Prefs.GetString("idCueFromUpgrade"));
        if (t != null)
        {
            f = t.GetSeconds();
        }
        return f;
    }

    public int GetMaxSeconds()
    {
        int f = 0;
        Timer.timer t = Timer.Instance.GetTimer("idCueFromUpgrade_" + Prefs.GetString("idCueFromUpgrade"));
        if (t != null)
        {
            f = t.startSeconds;
        }
        return f;
    }

    public enum eType
    {
        accuracy, mass, time
    }

}
