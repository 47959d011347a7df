/*
 * Tracks progress through a fixed set of leagues on one persistent Ligas object and sends each
 * match result either to the current league or to the championship. Each Liga reads and writes its
 * score through Prefs, under a key built from its number. Awake builds the leagues numbered -3, -2
 * and -1. AddScore and GetScore both read numLiga: a negative value selects a league from the
 * dictionary, and zero or more means the championship, through Fox and Stats.Score.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Ligas : MonoBehaviour {
	private static Ligas Instance_;

    private static int numLiga_;

    public static int JackpotChamp = 0;
    public static bool isMemberChamp = false;

    public static int nextLigaNum = 0;
        
    /// <summary>
    /// While isLocal holds, each read recomputes the value. It is the first league in the
    /// dictionary's enumeration order whose IsEnd is false, 0 once every league has ended, or -3
    /// while no instance exists. So a value given to the setter is lost on the next read.
    /// </summary>
    public static int numLiga {
        get {
            if (isLocal) {
                numLiga_ = -3;
                if (Ligas.Instance_ != null) {                    
                    foreach (Ligas.Liga liga in Ligas.Instance_.ligas.Values) {
                        if (!liga.IsEnd) {
                            numLiga_ = liga.Num;
                            break;
                        }
                    }

                    int NumIsEnd = 0;
                    foreach (Ligas.Liga liga in Ligas.Instance_.ligas.Values) {
                        if (liga.IsEnd) {
                            ++NumIsEnd;
                        }
                    }

                    if (NumIsEnd == Ligas.Instance_.ligas.Count) {
                        numLiga_ = 0;
                    }
                }
            }
            return Ligas.numLiga_;
        }
        set {
            numLiga_ = value;
        }
    }

    /// <summary>
    /// On first use this creates an object and adds the component to it, and AddComponent runs
    /// Awake, so the leagues exist before this returns.
    /// </summary>
    public static Ligas Instance {
		get {
			if (Ligas.Instance_ == null) {
				GameObject obj = new GameObject("Ligas");               
                Ligas.Instance_ = obj.AddComponent<Ligas>();
            }

			return Ligas.Instance_;
		}
	}

    public static bool isLocal = true;

    public static int GlobalScore {
        get {
            return Stats.Score;
        }
    }

    #region classes

    public class Liga {
        public enum eType {
            None,
            Money,
            Time,
            Stars
        }

        public int Num;

        public eType Type;

        public int Score = 0;

        public int GoalScore = 0;

        public string nameTimer; // название таймера

        public bool isTimer = false; // участвует ли в таймере

        public float secondsTimer = 0; // сколько секунд таймера

        public bool isWinConfig;// автозавершение лиги при выигрыше

        public Liga(int num) {
            this.Num = num;
            this.Score = Prefs.GetInt("LigaScore_" + this.Num);
        }

        public bool isPrizeGet {
            get {
                bool ret = true;
                if (Prefs.GetInt("LigaPrize_" + this.Num) == 0) {
                    ret = false;
                }

                return ret;
            }
        }

        public void GetPrize() {
            Prefs.SetInt("LigaPrize_" + this.Num, 1);
        }

        /// <summary>
        /// A league left at the default GoalScore of 0 counts as ended from the start.
        /// </summary>
        public bool IsEnd {
            get {
                bool ret = false;
                if (this.Score >= this.GoalScore) {
                    ret = true;
                }

                return ret;
            }
        }

        /// <summary>
        /// With isWinConfig a win jumps the score to GoalScore. For league -3, a score of 1 plus
        /// AddScore(1, true) becomes 2 and then 3, which ends the league.
        /// </summary>
        public void AddScore(int score, bool win) {
            this.Score += score;

            if (isWinConfig && win) {
                this.Score = this.GoalScore;
            }

            Prefs.SetInt("LigaScore_" + this.Num, this.Score);
        }

        public void ResetScore() {
            this.Score = 0;
            Prefs.SetInt("LigaScore_" + this.Num, this.Score);
        }
    }

    #endregion

    public Dictionary<int, Liga> ligas = new Dictionary<int, Liga>();

    /// <summary>
    /// Each constructor reads its saved score before its type and goal are set. League -1 also
    /// names a timer of 21600 seconds, six hours.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(gameObject);
        Liga l = new Liga(-3);
        l.Type = Liga.eType.Stars;
        l.GoalScore = 3;
        l.isWinConfig = true;
        ligas.Add(l.Num, l);

        l = new Liga(-2);
        l.Type = Liga.eType.Stars;
        l.GoalScore = 3;
        ligas.Add(l.Num, l);        

        l = new Liga(-1);
        l.Type = Liga.eType.Time;
        l.GoalScore = 350;
        l.isTimer = true;
        l.nameTimer = "Liga-1Timer";
        l.secondsTimer = 21600;
        ligas.Add(l.Num, l);
    }

    public void Init() {
    }

    /// <summary>
    /// numLiga is recomputed on every read, so a result that ends a league moves later calls on to
    /// the next one. Inside a league, a loss adds score only when isWinConfig is set; outside the
    /// leagues, only wins are reported.
    /// </summary>
    public void AddScore(int score, bool win) {
        if (numLiga < 0) {
            if (win) {
                ligas[numLiga].AddScore(score, win);
            }
            else if (ligas[numLiga].isWinConfig) {
                ligas[numLiga].AddScore(score, win);
            }
        }
        else {
            if (win) {
                Fox.SetScoreChamp(score, true, false);
            }            
        }
    }

    public int GetScore() {
        int ret = 0;
        if (numLiga < 0) {
            ret = ligas[numLiga].Score;
        }
        else {
            ret = GlobalScore;
        }
        return ret;
    }    

    void Start() {
    }

    void Update() {
    }
}
