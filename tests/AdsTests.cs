/*
 * xUnit tests build the ads component in a scene as a scene file holds it, step the engine's
 * frames and check several things: ad counters, premium state, the more-apps panel filled from a
 * remote list, and the package and internet helpers. The constructor gives each test fresh engine
 * state, its own temporary persistent-data folder and a local server that answers web requests,
 * and Dispose shuts that server down. Tests set installed packages, remote values and files before
 * calling Scene. They use Until where results wait on downloads running on other threads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AdsNetwork;
using Firebase.RemoteConfig;
using Helpers;
using Model;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AdsTests : IDisposable
    {
        const string PAGE = "<html itemscope itemtype=\"http://schema.org/WebPage\">";
        readonly LocalServer server;
        GarnorexAds ads;
        Image[] slots;

        public AdsTests()
        {
            Fresh.Start();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("ads-test-").FullName;
            // The server answers the connectivity address with the page and the icon path ending
            // in newgame.png with a 16x16 PNG, and gives 404 for all else. The panel test uses the
            // 16-pixel width to tell this download apart.
            server = new LocalServer(url => url.StartsWith("http://google.com") ? (200, LocalServer.Text(PAGE))
                : url.EndsWith("/com.garnorex.newgame.png") ? (200, new Texture2D(16, 16).EncodeToPNG()) : (404, new byte[0]));
        }

        public void Dispose() => server.Dispose();

        /// <summary>GarnorexAds as a scene holds it: camera, more-apps button, panel slots, bundled icons, parent gate.</summary>
        void Scene()
        {
            Engine.Build(() =>
            {
                Fresh.Camera();
                new GameObject("InitModel", typeof(InitModel));
                ads = new GameObject("GarnorexAds", typeof(RectTransform)).AddComponent<GarnorexAds>();
                ads.buttonMoreApps = new GameObject("button-more-apps", typeof(RectTransform), typeof(Image), typeof(Button));
                slots = Enumerable.Range(0, 5).Select(i => new GameObject("app-" + i, typeof(RectTransform), typeof(Image)).GetComponent<Image>()).ToArray();
                ads.imagesAppPanel = slots;
                // One 8x8 sprite is made per default package entry, so indexes into
                // spritesAppIcons follow that list.
                ads.spritesAppIcons = GarnorexAds.DEFAULT_PACKAGE_APPS.Select(p => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero, 10)).ToArray();
                ads.parentalControl = new GameObject("gate", typeof(AudioSource), typeof(ParentalControl)).GetComponent<ParentalControl>();
            });
        }

        /// <summary>Steps frames until done, or for at most the given real time (downloads run on other threads).</summary>
        static void Until(Func<bool> done, int milliseconds = 5000)
        {
            var clock = Stopwatch.StartNew();
            // Until returns quietly when time runs out, leaving the caller's asserts to report the
            // failure. The sleep gives download threads time between frames.
            while (!done() && clock.ElapsedMilliseconds < milliseconds)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(2);
            }
        }

        [Fact]
        public void InterstitialAndBannerRulesAndPremium()
        {
            Scene();
            Assert.True(GarnorexAds.admobIsLoaded);
            ads.ShowInterstitial();
            Engine.Run(10f);
            ads.ShowInterstitial();
            ads.ShowInterstitial();
            // The calls at engine time 0 and after 10 seconds show nothing. The call after 20
            // seconds raises the counter to 1.
            Assert.Equal(0, AdNetwork.interstitialsShown);
            Engine.Run(10f);
            ads.ShowInterstitial();
            Assert.Equal(1, AdNetwork.interstitialsShown);
            ads.showAdmobBanner();
            ads.hideAdmobBanner();
            Assert.Equal((1, 1), (AdNetwork.bannersShown, AdNetwork.bannersHidden));

            // Buying premium hides the more-apps button and hides the banner a second time. After
            // that, neither interstitials nor banners raise their counters.
            ads.buyPremium();
            Assert.True(ads.isPremium());
            Assert.False(ads.buttonMoreApps.activeSelf);
            Assert.Equal(2, AdNetwork.bannersHidden);
            Engine.Run(10f);
            ads.ShowInterstitial();
            ads.showAdmobBanner();
            Assert.Equal((1, 1), (AdNetwork.interstitialsShown, AdNetwork.bannersShown));

            // The rebuilt scene is expected to still report premium, have no Admob instance and
            // leave the remote config fetch pending.
            Fresh.Start(keepPrefs: true);
            Scene();
            Engine.Run(0.5f);
            Assert.True(ads.isPremium());
            Assert.Null(Admob.instance);
            Assert.Equal(LastFetchStatus.Pending, FirebaseRemoteConfig.Info.LastFetchStatus);
        }

        [Fact]
        public void MoreAppsPanelFromTheRemoteList()
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "com.mineza.toy.png"), new Texture2D(24, 24).EncodeToPNG());
            Engine.installedPackages.Add("com.mineza.babyphonetoy");
            // The expected slots are bundled icon 0, a downloaded 16-pixel icon saved to
            // persistent data, the 24-pixel file written above, bundled icon 5, and a hidden fifth
            // slot. The gone entry's icon is never saved, and no request names the local file.
            FirebaseRemoteConfig.serverValues["ads_panels"] = "n.0|m.newgame|n.13|i.toy|n.2|x.5|m.gone";
            Scene();
            Until(() => slots[3].sprite != null);

            Assert.True(ads.buttonMoreApps.activeSelf);
            Assert.Equal(ads.spritesAppIcons[0], slots[0].sprite);
            Assert.Equal(16, slots[1].sprite.texture.width);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "com.garnorex.newgame.png")));
            Assert.Equal(24, slots[2].sprite.texture.width);
            Assert.Equal(ads.spritesAppIcons[5], slots[3].sprite);
            Assert.False(slots[4].gameObject.activeSelf);
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "com.garnorex.gone.png")));
            Assert.DoesNotContain(server.requests, url => url.Contains("toy"));

            // Opening slot 1 sends the store address and logs the app name. Opening the hidden
            // slot 4 leaves the last analytics value unchanged.
            ads.openMoreApps(1);
            Assert.Equal("https://play.google.com/store/apps/details?id=com.garnorex.newgame&referrer=utm_source%3Dprincesscashregister%26utm_campaign%3Dmoreapps", Application.openedURL);
            Assert.Equal("newgame", Analytics.lastEventData["moreApps"]);
            ads.openMoreApps(4);
            Assert.Equal("newgame", Analytics.lastEventData["moreApps"]);

            // After slot 0 is cleared, the first updateRandomImage call leaves it empty and the
            // second puts bundled icon 0 back.
            slots[0].sprite = null;
            ads.updateRandomImage();
            Assert.Null(slots[0].sprite);
            ads.updateRandomImage();
            Assert.Equal(ads.spritesAppIcons[0], slots[0].sprite);
        }

        [Fact]
        public void ButtonHidesWithNoAcceptedAppOrNoInternet()
        {
            Engine.installedPackages.Add("com.mineza.babyphonetoy");
            FirebaseRemoteConfig.serverValues["ads_panels"] = "n.13|n.2";
            Scene();
            Until(() => server.requests.Count > 0);
            Engine.Run(0.1f);
            Assert.False(ads.buttonMoreApps.activeSelf);

            // With the server gone, the remote config fetch still succeeds, but the button stays
            // hidden.
            server.Dispose();
            Fresh.Start();
            Scene();
            Until(() => false, 300);
            Assert.Equal(LastFetchStatus.Success, FirebaseRemoteConfig.Info.LastFetchStatus);
            Assert.False(ads.buttonMoreApps.activeSelf);
        }

        [Fact]
        public void InstalledAppAndInternetCheck()
        {
            Assert.False(Tools.checkPackageAppIsPresent("com.mineza.babycar"));
            Engine.installedPackages.Add("com.mineza.babycar");
            Assert.True(Tools.checkPackageAppIsPresent("com.mineza.babycar"));

            // Only the constructor's server is expected to pass. A 404, the page preceded by
            // spaces, or a fresh start each give false.
            Assert.True(Tools.internetNetworkAvailable());
            using (new LocalServer(url => (404, LocalServer.Text(PAGE)))) Assert.False(Tools.internetNetworkAvailable());
            using (new LocalServer(url => (200, LocalServer.Text(new string(' ', 80) + PAGE)))) Assert.False(Tools.internetNetworkAvailable());
            Fresh.Start();
            Assert.False(Tools.internetNetworkAvailable());
        }
    }
}
