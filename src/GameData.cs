/*
 * Holds the ad integration identifiers and the world-space corners of the screen.
 */
using UnityEngine;
using Garnorex.Ads.GarnorexAds;

public class GameData : MonoBehaviour
{
    /* GARNOREX ADS */
    public const string GARNOREXADS_SOURCE = "princesscashregister";
    public const string GARNOREXADS_APP_ID = "pcr";
    public const string ANDROID_PACKAGE = "com.garnorex.princesscashregister";

    /* ADMOB INFO */
    public static readonly string ADMOB_ANDROID_APP_ID = "YOUR_ADMOB_ANDROID_APP_ID";
    public static readonly string ADMOB_ANDROID_BANNER_ID = "";
    public static readonly string ADMOB_ANDROID_INTERSTICIAL_ID = "YOUR_ADMOB_ANDROID_INTERSTITIAL_ID";
    public static readonly string ADMOB_ANDROID_VIDEO_ID = "";
    public static readonly string ADMOB_IOS_BANNER_ID = "";
    public static readonly string ADMOB_IOS_INTERSTICIAL_ID = "";
    public static readonly string ADMOB_IOS_VIDEO_ID = "";
    public static readonly bool ADMOB_TAG_FOR_CHILD = true;

    /// <summary>
    /// Both limits are computed once, before GameData's static fields are first used. A main camera
    /// must exist at that moment, and the values don't follow later screen or camera changes.
    /// </summary>
    public static Vector3 bottomLimit = Camera.main.ScreenToWorldPoint(new Vector2(0f, 0f));
    public static Vector3 topLimit = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
}
