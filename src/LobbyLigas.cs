/*
 * Shows the lobby panel for the current league. OnEnable initializes Ligas; when Ligas.numLiga is
 * negative, it activates the Lobby entry whose numLiga matches and fills its goal labels, progress
 * bar, score text and stars. It also creates the league timer if none exists. Otherwise it
 * switches straight to nextScene. For timed leagues, Update polls CheckTimer every frame and shows
 * the play button while time remains or the replay button once it has ended. OnReplay restarts the
 * timer, resets the score and reruns OnEnable.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LobbyLigas : MonoBehaviour{
    [Serializable]
    public class Lobby {
        public GameObject lobby; // объект Лобби для лиги
        public int numLiga; // номер лиги
        public Transform progress; // полоска %
        public GameObject[] stars; // звезды
        public TextMesh[] maxGoal; // макс цель для лиги для отображения        
        public TextMesh score; // цель / очки
        public TextMesh time; // время 
        public Button button;
        public Button button_replay;
    }

    [SerializeField]
    public List<Lobby> lobbys;

    public Lobby currentLobby;
    public Ligas.Liga currentLiga;

    public GameObject Liga1;
    public GameObject Liga2;
    public GameObject Liga3;

    public bool inEnterLiga;
    public GameObject nextScene;

    public void OnEnable() {
        Ligas.Instance.Init();
        if (Ligas.numLiga < 0) {
            Ligas.Liga liga = Ligas.Instance.ligas[Ligas.numLiga];            
            foreach (Lobby lby in lobbys) {
                if (lby.numLiga == liga.Num) {
                    lby.lobby.SetActive(true);
                    for (int i = 0; i < lby.maxGoal.Length; ++i) {
                        lby.maxGoal[i].text = liga.GoalScore.ToString();
                    }

                    // The float cast avoids integer division; Score 30 with GoalScore 120 gives an
                    // x scale of 0.25.
                    lby.progress.localScale = new Vector3((float)liga.Score / liga.GoalScore, 1, 1);
                    // The size rich-text tag draws the goal number at size 110.
                    lby.score.text = liga.Score + " / <size=110>" + liga.GoalScore + "</size>";

                    currentLobby = lby;
                    currentLiga = liga;

                    if (lby.stars != null && lby.stars.Length > 0) {
                        foreach (GameObject star in lby.stars) {
                            star.SetActive(false);
                        }
                        // Lights one star per score point, so Score must not exceed stars.Length;
                        // Score 2 lights stars[0] and stars[1].
                        for (int i = 0; i < currentLiga.Score; ++i) {
                            lby.stars[i].SetActive(true);
                        }
                    }

                    if (liga.isTimer == true) {
                        if (currentLobby.button_replay != null) {
                            // Removing before adding matters because OnReplay calls OnEnable
                            // again, which would otherwise stack handlers.
                            currentLobby.button_replay.OnPushButton -= OnReplay;
                            currentLobby.button_replay.OnPushButton += OnReplay;
                        }

                        // A timer is created only if missing, so re-enabling the panel does not
                        // restart a running league.
                        if (Timer.Instance.GetTimer(currentLiga.nameTimer) == null) {
                            Timer.Instance.AddTimer(currentLiga.nameTimer, (int)currentLiga.secondsTimer);
                        }
                    }
                }
            }
        }
        else {
            nextScene.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    void OnReplay(Button btn) {
        Timer.timer timer = Timer.Instance.GetTimer(currentLiga.nameTimer);
        // Replaces only a timer that has ended and has not already been removed.
        if (timer != null && timer.isEnded == true && timer.isRemoved == false) {
            timer.Remove();
            Timer.Instance.AddTimer(currentLiga.nameTimer, (int)currentLiga.secondsTimer);
            currentLiga.ResetScore();
            OnEnable();
        }
    }

    void Update() {
        if (currentLobby != null && currentLiga != null && currentLiga.isTimer) {
            bool isTimer = CheckTimer();
            if (isTimer == false) {
                // The buttons are swapped only when a replay button is assigned.
                if (currentLobby.button_replay != null) {
                    currentLobby.button.gameObject.SetActive(false);
                    currentLobby.button_replay.gameObject.SetActive(true);
                }
            }
            else {
                if (currentLobby.button_replay != null) {
                    currentLobby.button.gameObject.SetActive(true);
                    currentLobby.button_replay.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only while the named timer exists and has not ended. If no timer exists, it
    /// returns false and leaves the text unchanged.
    /// </summary>
    public bool CheckTimer() {
        bool ret = false;
        Timer.timer timer = Timer.Instance.GetTimer(currentLiga.nameTimer);
        if (timer != null) {
            if (timer.isEnded == false) {
                int sec = timer.GetSeconds();
                // Under an hour the format is mm:ss, so 125 s shows "02:05"; otherwise it is
                // hh:mm:ss, so 3725 s shows "01:02:05".
                if (sec < 3600) {
                    currentLobby.time.text = System.TimeSpan.FromSeconds(sec).Minutes.ToString("00") + ":" + System.TimeSpan.FromSeconds(sec).Seconds.ToString("00");
                }
                else {
                    currentLobby.time.text = System.TimeSpan.FromSeconds(sec).Hours.ToString("00") + ":" + System.TimeSpan.FromSeconds(sec).Minutes.ToString("00") + ":" + System.TimeSpan.FromSeconds(sec).Seconds.ToString("00");
                }

                ret = true;
            }
            else {
                currentLobby.time.text = "Лига завершилась";
                ret = false;
            }
        }

        return ret;
    }
}
