/*
 * On MouseDown, replaces the current league's timer with a fresh one of its configured length, but
 * only once that timer exists and has ended.
 */
using UnityEngine;

public class RestartLiga : MonoBehaviour {
    void MouseDown() {
        string nameTimer = Ligas.Instance.ligas[Ligas.numLiga].nameTimer;
        float secondsTimer = Ligas.Instance.ligas[Ligas.numLiga].secondsTimer;

        Timer.timer timer = Timer.Instance.GetTimer(nameTimer);
        if (timer != null && timer.isEnded == true) {
            Timer.Instance.RemoveTimer(nameTimer);
            // The cast truncates secondsTimer, so 90.9 seconds becomes 90.
            Timer.Instance.AddTimer(nameTimer, (int)secondsTimer);
        }
    }
}
