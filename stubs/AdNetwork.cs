// Stand-in for the ad network that the game's Admob class shows ads through: it shows nothing,
// prints each interstitial shown and each banner shown or hidden with its ad unit id, and counts them.
using System;

namespace AdsNetwork
{
    public static class AdNetwork
    {
        public static int interstitialsShown { get; private set; }
        public static int bannersShown { get; private set; }
        public static int bannersHidden { get; private set; }

        public static void ShowInterstitial(string adUnitId) => Print("interstitial shown", adUnitId, ++interstitialsShown);
        public static void ShowBanner(string adUnitId) => Print("banner shown", adUnitId, ++bannersShown);
        public static void HideBanner(string adUnitId) => Print("banner hidden", adUnitId, ++bannersHidden);

        static void Print(string what, string adUnitId, int count) => Console.WriteLine($"[ads] {what} ({adUnitId}) #{count}");

        /// <summary>For the host: zero the counts.</summary>
        public static void Reset() => interstitialsShown = bannersShown = bannersHidden = 0;
    }
}
