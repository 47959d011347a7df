/*
 * Hides this object unless Stats.level exceeds minLevel, and after a win spawns rateObj once,
 * remembered through the "RateMe" key.
 */
using UnityEngine;

public class LevelObjectControl : MonoBehaviour {
    public int minLevel;
    public GameObject rateObj;

    // Use this for initialization
    void Awake()
    {
        if (Stats.level <= minLevel)
            gameObject.SetActive(false);

        if (Stats.countWins > 0 && Prefs.GetInt("RateMe") == 0)
        {
            Prefs.SetInt("RateMe", 1);
            Instantiate(rateObj);
        }
    }
}
