using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named countdowns on the real clock. Each is kept in PlayerPrefs as its end time, so it runs on
/// while the game is closed and is found again after a restart.
/// </summary>
public class Timer {

    private static Timer Instance_;

    public static Timer Instance {
        get {
            if (Instance_ == null) {
                Instance_ = new Timer();
            }
            return Instance_;
        }
    }

    Dictionary<string, timer> timers = new Dictionary<string, timer>();

    public class timer {

        public string name;
        public int startSeconds;
        public long endTime;
        public bool isRemoved;

        public bool isEnded {
            get {
                return Now() >= endTime;
            }
        }

        /// <summary>
        /// Whole seconds left, rounded up; 0 once ended.
        /// </summary>
        public int GetSeconds() {
            long left = endTime - Now();
            return left > 0 ? (int)((left + 999) / 1000) : 0;
        }

        public void Remove() {
            Timer.Instance.RemoveTimer(name);
        }

        public void EndTimer() {
            endTime = Now();
            Save();
        }

        internal void Save() {
            PlayerPrefs.SetString(Key(name), endTime + ";" + startSeconds);
        }
    }

    static long Now() {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    static string Key(string name) {
        return "Timer_" + name;
    }

    public void AddTimer(string name, int seconds) {
        timer t = new timer();
        t.name = name;
        t.startSeconds = seconds;
        t.endTime = Now() + seconds * 1000L;
        t.Save();
        timers[name] = t;
    }

    /// <summary>
    /// The running or ended countdown of that name, or null when there is none or it was removed.
    /// </summary>
    public timer GetTimer(string name) {
        string saved = PlayerPrefs.GetString(Key(name));
        if (saved == string.Empty) {
            timers.Remove(name);
            return null;
        }

        timer t;
        if (timers.TryGetValue(name, out t) && saved == t.endTime + ";" + t.startSeconds) {
            return t;
        }

        string[] parts = saved.Split(';');
        t = new timer();
        t.name = name;
        t.endTime = long.Parse(parts[0]);
        t.startSeconds = int.Parse(parts[1]);
        timers[name] = t;
        return t;
    }

    public void RemoveTimer(string name) {
        timer t;
        if (timers.TryGetValue(name, out t)) {
            t.isRemoved = true;
            timers.Remove(name);
        }
        PlayerPrefs.DeleteKey(Key(name));
    }
}
