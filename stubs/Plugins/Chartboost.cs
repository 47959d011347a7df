// Stand-in for the Chartboost ads SDK (an ad service): an interstitial is reported displayed at
// once and closed a few seconds of game time later, as if the player closed it.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public class Chartboost : MonoBehaviour
    {
        public static float SecondsShown = 3f;
        public static Action<CBLocation> didDisplayInterstitial = l => { };
        public static Action<CBLocation> didDismissInterstitial = l => { };
        public static Action<CBLocation> didCloseInterstitial = l => { };

        CBLocation location;

        public static void showInterstitial(CBLocation location)
        {
            Chartboost shown = new GameObject("Chartboost interstitial").AddComponent<Chartboost>();
            shown.location = location;
            DontDestroyOnLoad(shown.gameObject);
            didDisplayInterstitial(location);
            shown.Invoke("Close", SecondsShown);
        }

        void Close()
        {
            didCloseInterstitial(location);
            Destroy(gameObject);
        }
    }
}
