// Stand-in for the ad network SDK wrappers (Chartboost, Unity Ads, AdMob):
// shows blank ads that always finish at once.
using UnityEngine;

public class Chartboost_Manager : MonoBehaviour
{
    public static event System.Action rewardedEvent;

    private bool interstitialCached;

    public bool HasRewardedVideo()
    {
        return true;
    }

    public void ShowRewardedVideo()
    {
        Debug.Log("Chartboost: rewarded video shown (blank)");
        if (rewardedEvent != null)
        {
            rewardedEvent();
        }
    }

    public bool HasInterstitial()
    {
        return interstitialCached;
    }

    public void CacheIntersitial()
    {
        interstitialCached = true;
    }

    public void ShowInterstitial()
    {
        Debug.Log("Chartboost: interstitial shown (blank)");
        interstitialCached = false;
    }
}

public class UnityAds_Manager : MonoBehaviour
{
    public static event System.Action rewardedEvent;

    public bool HasRewardedVideo()
    {
        return true;
    }

    public void ShowRewardAds()
    {
        Debug.Log("UnityAds: rewarded video shown (blank)");
        if (rewardedEvent != null)
        {
            rewardedEvent();
        }
    }
}

public class Admob_Manager : MonoBehaviour
{
    private bool interstitialLoaded;

    public bool HasInterstitial()
    {
        return interstitialLoaded;
    }

    public void RequestInterstitial()
    {
        interstitialLoaded = true;
    }

    public void ShowInterstitial()
    {
        Debug.Log("AdMob: interstitial shown (blank)");
        interstitialLoaded = false;
    }
}
