using UnityEngine;
using AdsNetwork;

/// <summary>
/// The game's ads through the ad network: every n-th interstitial request shows one, and no ad is
/// shown once "noads" is 1.
/// </summary>
public class Admob
{
    public static Admob instance = null;

    private int timesToShowInterstitial = 1;
    private int interstitialRequests;
    private bool isActiveNoAds;

    public static void Init()
    {
        if (instance == null)
        {
            instance = new Admob();
            instance.isActiveNoAds = PlayerPrefs.GetInt("noads") == 1;
        }
    }

    public void setTimesToShowInterstitial(int times)
    {
        timesToShowInterstitial = times;
    }

    public void ShowInterstitial()
    {
        if (isActiveNoAds)
        {
            return;
        }

        interstitialRequests++;
        if (interstitialRequests % timesToShowInterstitial == 0)
        {
            AdNetwork.ShowInterstitial(GameData.ADMOB_ANDROID_INTERSTICIAL_ID);
        }
    }

    public void ShowBanner()
    {
        if (!isActiveNoAds)
        {
            AdNetwork.ShowBanner(GameData.ADMOB_ANDROID_BANNER_ID);
        }
    }

    public void HideBanner()
    {
        AdNetwork.HideBanner(GameData.ADMOB_ANDROID_BANNER_ID);
    }

    /// <summary>
    /// Stops all ads for good: hides the banner and saves "noads".
    /// </summary>
    public void ActiveNoAds()
    {
        isActiveNoAds = true;
        HideBanner();
        PlayerPrefs.SetInt("noads", 1);
    }
}
