/*
 * Shows a Chartboost interstitial on every maxCountAds-th Show call and otherwise skips it. It
 * calls mt.RegisterLayer(1000) when an ad is displayed and mt.UnRegisterLayer(1000) when it is
 * dismissed or closed.
 */
using ChartboostSDK;
using UnityEngine;
using UnityEngine.Advertisements;

public class Ads : MonoBehaviour
{
    public static Ads Instance;

    int countAds;
    public int maxCountAds = 2;
    private void Awake()
    {
        Instance = this;
    }
    private void Start()
    {
        if (Advertisement.isInitialized==false)
        {
            Advertisement.Initialize("YOUR_GAME_ID");
        }
        
        Chartboost.didDisplayInterstitial += OnDisplay;
        Chartboost.didDismissInterstitial += OnNotDisplay;
        Chartboost.didCloseInterstitial += OnNotDisplay;
    }

    void OnDestroy()
    {
        Chartboost.didDisplayInterstitial -= OnDisplay;
        Chartboost.didDismissInterstitial -= OnNotDisplay;
        Chartboost.didCloseInterstitial -= OnNotDisplay;
    }

    void OnNotDisplay(CBLocation x)
    {
        mt.UnRegisterLayer(1000);
    }
    void OnDisplay(CBLocation x)
    {
        mt.RegisterLayer(1000);
    }
    /// <summary>
    /// With maxCountAds 2, the first call brings countAds to 1 and shows an ad. The second call
    /// brings it to 2, shows nothing and resets it to 0. When force is true, nothing happens.
    /// </summary>
    public void Show(bool force=false)
    {
        if(force==false)
        {
            countAds++;
            if (countAds<maxCountAds)
                Chartboost.showInterstitial(CBLocation.Default);
            if (countAds>=maxCountAds)
            {
                countAds = 0;
            }
        }
    }
}
