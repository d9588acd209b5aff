/*
 * Runs the ad and "more apps" panel as a single instance that can persist across scenes. On first
 * Awake, Init reads the "noads" preference. Unless it is set, Init starts the Admob setup
 * coroutine and a Firebase Remote Config fetch. On a successful fetch, loadMoreAppsFirebase walks
 * the '|'-separated ads_panels entries through getFirebasePanelString and skips installed
 * packages. It takes each remaining icon from the bundled sprites, a cached PNG in
 * persistentDataPath or a download, then fills the image slots. openMoreApps uses the package
 * stored for a slot, and updateRandomImage reshuffles extra icons into the slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using System.IO;
using Helpers;
using Model;

public class GarnorexAds : MonoBehaviour
{
    /// <summary>
    /// Positions here match positions in spritesAppIcons: the IndexOf lookup in
    /// loadMoreAppsFirebase uses the same index to pick the bundled icon, and "n."/"x." panel
    /// entries index into this array.
    /// </summary>
    public static readonly string[] DEFAULT_PACKAGE_APPS =
    {
        "com.mineza.babycomputer",//0
        "com.mineza.babyphone",//1
        "com.mineza.babyphonetoy",//2
        "com.mineza.babycar",//3
        "com.garnorex.babyroulette",//4
        "com.garnorex.videogame",//5
        "com.garnorex.kidspreschool",//6
        "com.garnorex.babyphoneanimals",//7
        "com.garnorex.princessphone",//8
        "com.garnorex.princesscomputer",//9
        "com.garnorex.babyphoneemergencies",//10
        "com.garnorex.princessdressing",//11
        "com.garnorex.babyinstruments",//12
        "com.garnorex.princesscashregister",//13
    };
    /// <summary>
    /// Registered as the Remote Config default for ads_panels, so GetValue returns this list when
    /// nothing was fetched for the key; entry 13 of DEFAULT_PACKAGE_APPS is not listed here.
    /// </summary>
    public const string DEFAULT_FIREBASE_ADS_PANEL = "n.0|n.1|n.2|n.3|n.4|n.5|n.6|n.7|n.8|n.9|x.10|x.11|x.12";

    /// <summary>
    /// Becomes true once the loadAdmob coroutine has run Admob.Init.
    /// </summary>
    public static bool admobIsLoaded;
    private static bool initFlag = false;
    /// <summary>
    /// Set by forceToDontDestroyOnLoad and consumed, then cleared, by the next duplicate's Awake.
    /// </summary>
    private static bool isforceToDontDestroyOnLoad = false;

    private const string FIREBASE_KEY_PANELS = "ads_panels";

    [Header("NO_ADS")]
    public GameObject buttonMoreApps;

    public ParentalControl parentalControl;
    List<Sprite> spritesIcons = new List<Sprite>();
    public Image[] imagesAppPanel;
    public Sprite[] spritesAppIcons;
    /// <summary>
    /// Packages accepted for display, packed from index 0 in panel order; the array is sized to the
    /// number of panel entries, so unused tail slots stay null.
    /// </summary>
    string[] stringAppPackages;
    /// <summary>
    /// Package shown in each image slot, indexed like imagesAppPanel; openMoreApps reads it.
    /// </summary>
    string[] stringSelectedAppPackages;
    public static GarnorexAds instance = null;
    /// <summary>
    /// Static, so the skipped first call of updateRandomImage happens once per process, not once
    /// per instance.
    /// </summary>
    private static bool isFirstOpenMoreApps = false;
    bool isActiveNoAds = false;
    /// <summary>
    /// Time.time of the last interstitial shown; starting at 0 means the first one needs Time.time
    /// of at least 10.
    /// </summary>
    float offsetTimeAds = 0;

    /// <summary>
    /// The first instance wins and initialises; any later copy is destroyed. If the survivor was
    /// detached by forceToDontDestroyOnLoad, it is first moved under the copy's parent so it
    /// rejoins the new scene's hierarchy.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            Init();
        }
        else
        {
            if (isforceToDontDestroyOnLoad)
            {
                instance.transform.parent = gameObject.transform.parent;
                RectTransform rt = instance.GetComponent<RectTransform>();
                if (rt != null)
                {
                    // Zero-to-one anchors with a zero sizeDelta stretch the rect to fill its new
                    // parent exactly.
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.sizeDelta = Vector2.zero;
                    rt.transform.localScale = new Vector3(1, 1, 1);
                }
                isforceToDontDestroyOnLoad = false;
            }


            Destroy(gameObject);
        }
    }

    public void forceToDontDestroyOnLoad()
    {
        // Detached from its parent first, because Unity's DontDestroyOnLoad only keeps root
        // GameObjects alive.
        instance.gameObject.transform.parent = null;
        isforceToDontDestroyOnLoad = true;
        DontDestroyOnLoad(instance.gameObject);
    }

    private static void Init()
    {
        initFlag = true;
        
        instance.isActiveNoAds = PlayerPrefs.GetInt("noads") == 1;
        // The more-apps button stays hidden until loadMoreAppsFirebase finds network access.
        instance.buttonMoreApps.SetActive(false);
        if (!instance.isActiveNoAds)
        {
            instance.StartCoroutine("loadAdmob");
            var defaults = new Dictionary<string, object>() {
            { FIREBASE_KEY_PANELS, DEFAULT_FIREBASE_ADS_PANEL },
        };

            FirebaseRemoteConfig.SetDefaults(defaults);
            // A zero cache expiration asks for fresh values, and the continuation runs on the
            // captured synchronization context so FetchComplete can call StartCoroutine from
            // Unity's main thread.
            FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero).ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }


    IEnumerator loadAdmob()
    {
        Admob.Init();
        Admob.instance.setTimesToShowInterstitial(2);
        admobIsLoaded = true;
        yield return null;
    }

    /// <summary>
    /// Only a successful fetch activates values and builds the panel; after a failed fetch the
    /// panel is never loaded and the button stays hidden.
    /// </summary>
    private static void FetchComplete(Task fetchTask)
    {
        if (FirebaseRemoteConfig.Info.LastFetchStatus == LastFetchStatus.Success)
        {
            FirebaseRemoteConfig.ActivateFetched();
            if (!instance.isActiveNoAds)
            {
                instance.StartCoroutine("loadMoreAppsFirebase");
            }
        }
    }

    /// <summary>
    /// Needs network access; otherwise nothing is shown. Example: with "n.1|n.3", if the package at
    /// index 1 is installed, only index 3 is kept and gets spritesAppIcons[3] in slot 0.
    /// </summary>
    IEnumerator loadMoreAppsFirebase()
    {
        if (Tools.internetNetworkAvailable())
        {
            instance.buttonMoreApps.SetActive(true);
            int loadedApps = 0;
            int counter = 0;
            // counter indexes the panel entries; the loop ends when getFirebasePanelString returns
            // null, either past the last entry or at an entry with an unknown prefix.
            string packageApp = getFirebasePanelString(counter);
            string panelsString = FirebaseRemoteConfig.GetValue(FIREBASE_KEY_PANELS).StringValue;
            stringAppPackages = new string[panelsString.Split(new char[] { '|' }).Length];
            stringSelectedAppPackages = new string[imagesAppPanel.Length ];
            for (int i = 0; i < stringAppPackages.Length; i++)
            {
                stringAppPackages[i] = null;
            }
            foreach (Image image in imagesAppPanel)
            {
                image.sprite = null;
                image.gameObject.SetActive(false);
            }
            while (packageApp != null && packageApp.Length > 0)
            {
                // Neither the princesscashregister package nor any already-installed package is
                // listed.
                if (packageApp.CompareTo("com.garnorex.princesscashregister") != 0 && !Tools.checkPackageAppIsPresent(packageApp))
                {
                    int packageDefaultID = System.Array.IndexOf(DEFAULT_PACKAGE_APPS, packageApp);
                    if (packageDefaultID >= 0)
                    {
                        spritesIcons.Add(spritesAppIcons[packageDefaultID]);
                    }
                    else
                    {
                        // The cache file is named after the package, e.g.
                        // "<persistentDataPath>/com.garnorex.babycar.png".
                        string imagePath = Application.persistentDataPath + "/" + getFirebasePanelString(counter) + ".png";
                        if (File.Exists(imagePath))
                        {
                            byte[] fileData;
                            fileData = File.ReadAllBytes(imagePath);
                            // The 8x8 size is only initial; LoadImage resizes the texture to the
                            // decoded PNG.
                            Texture2D tex = new Texture2D(8, 8);

                            tex.LoadImage(fileData);

                            Rect rec = new Rect(0, 0, tex.width, tex.height);

                            Sprite.Create(tex, rec, new Vector2(0, 0), 1);

                            // Pivot at the bottom-left corner, 10 pixels per unit.
                            spritesIcons.Add(Sprite.Create(tex, rec, new Vector2(0, 0), 10));
                        }
                        else
                        {
                            WWW www = new WWW("http://appicons.example/assets/api/" + getFirebasePanelString(counter) + ".png");
                            // Suspends the coroutine until the download finishes.
                            yield return www;
                            // A failed download is skipped, so no placeholder is shown or cached.
                            if (!string.IsNullOrEmpty(www.error))
                            {
                                // The counter is advanced here because continue skips the advance
                                // at the end of the loop.
                                packageApp = getFirebasePanelString(++counter);
                                continue;
                            }
                            Texture2D texture = www.texture;
                            Rect rec = new Rect(0, 0, texture.width, texture.height);

                            Sprite.Create(texture, rec, new Vector2(0, 0), 1);
                            
                            spritesIcons.Add(Sprite.Create(texture, rec, new Vector2(0, 0), 10));
                            byte[] bytes = texture.EncodeToPNG();
                            // Saves the PNG at imagePath, so the next load takes the File.Exists
                            // branch instead of downloading.
                            File.WriteAllBytes(imagePath, bytes);
                        }

                    }
                    // Sprites and packages are appended together, so stringAppPackages[i] names
                    // the app whose icon is spritesIcons[i].
                    stringAppPackages[loadedApps] = packageApp;
                    loadedApps++;
                }

                packageApp = getFirebasePanelString(++counter);
            }
            if (spritesIcons.Count == 0)
            {
                buttonMoreApps.SetActive(false);
            }
            else
            {
                // Only the first imagesAppPanel.Length icons get a slot; the rest wait for
                // updateRandomImage.
                for (int i = 0; i < spritesIcons.Count; i++)
                {
                    if (i < imagesAppPanel.Length)
                    {
                        imagesAppPanel[i].sprite = spritesIcons[i];
                        imagesAppPanel[i].gameObject.SetActive(true);
                        stringSelectedAppPackages[i] = stringAppPackages[i];
                    }
                }
            }
        }
    }
    /// <summary>
    /// The first call only sets the flag, leaving the layout from loadMoreAppsFirebase. Later calls
    /// redraw the slots in order, then give each extra icon i a chance to take over a random slot.
    /// Example: with 4 slots, icon 5 gets Range(0,5), which is 0 to 4, so it has a 2 in 5 chance. A
    /// later icon can overwrite an earlier one.
    /// </summary>
    public void updateRandomImage()
    {
        if (!isFirstOpenMoreApps)
        {
            isFirstOpenMoreApps = true;
            return;
        }
        if (spritesIcons.Count > 0)
        {

            foreach (Image image in imagesAppPanel)
            {
                image.sprite = null;
                image.gameObject.SetActive(false);
            }
            for (int i = 0; i < spritesIcons.Count; i++)
            {
                if (i < imagesAppPanel.Length)
                {
                    imagesAppPanel[i].gameObject.SetActive(true);
                    imagesAppPanel[i].sprite = spritesIcons[i];
                    stringSelectedAppPackages[i] = stringAppPackages[i];
                }
                else
                {
                    if (UnityEngine.Random.Range(0, i) < 2)
                    {
                        // The integer Range excludes its maximum, and starting at 1 keeps slot 0
                        // on the first icon.
                        int appIndex = UnityEngine.Random.Range(1, imagesAppPanel.Length);
                        imagesAppPanel[appIndex].gameObject.SetActive(true);
                        imagesAppPanel[appIndex].sprite = spritesIcons[i];
                        stringSelectedAppPackages[appIndex] = stringAppPackages[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the package for entry index, or null past the end or for an unknown prefix. Only the
    /// text after the last '.' is used: "i.x" gives "com.mineza.x", "m.babycar" gives
    /// "com.garnorex.babycar", and "n.4"/"x.4" gives DEFAULT_PACKAGE_APPS[4]. A non-numeric or
    /// out-of-range n/x index throws.
    /// </summary>
    string getFirebasePanelString(int index)
    {
        // The config string is fetched and split again on every call, so the index always refers
        // to the currently activated value.
        string packs = FirebaseRemoteConfig.GetValue(FIREBASE_KEY_PANELS).StringValue;
        if (index >= packs.Split(new char[] { '|' }).Length)
            return null;
        string aux = packs.Split(new char[] { '|' })[index];

        string[] split = aux.Split(new char[] { '.' });
        string company = string.Empty;
        string packageApp = null;

        if (split[0].CompareTo("i") == 0)
        {
            company = "mineza";
            packageApp = "com." + company + "."+ split[split.Length - 1];
        }
        else if (split[0].CompareTo("m") == 0)
        {
            company = "garnorex";
            packageApp = "com." + company + "." + split[split.Length - 1];
        }
        else if (split[0].CompareTo("n") == 0 || split[0].CompareTo("x") == 0)
        {
            packageApp = DEFAULT_PACKAGE_APPS[int.Parse(split[split.Length - 1])];
        }

        return packageApp;
    }

    /// <summary>
    /// appIndex is an image slot; an empty slot does nothing. appName is the last dot segment of
    /// the package, so "a.b.babycar" logs "babycar" under the "moreApps" key.
    /// </summary>
    public void openMoreApps(int appIndex)
    {
        if (string.IsNullOrEmpty(stringSelectedAppPackages[appIndex]))
            return;
        string appName = stringSelectedAppPackages[appIndex].Split(new char[] { '.' })[stringSelectedAppPackages[appIndex].Split(new char[] { '.' }).Length - 1];
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + stringSelectedAppPackages[appIndex]+"&referrer=utm_source%3Dprincesscashregister%26utm_campaign%3Dmoreapps");
        Analytics.CustomEvent("garnorexAds", new Dictionary<string, object>
        {
            { "moreApps", appName }
        });
    }

    #region Sponsors
    public bool isPremium()
    {
        return isActiveNoAds;
    }
    public void buyPremium()
    {
        if (!isActiveNoAds)
        {
            isActiveNoAds = true;
            Admob.instance.ActiveNoAds();
            buttonMoreApps.SetActive(false);
        }
    }

    /// <summary>
    /// Allows at most one interstitial per 10 seconds of game time; the timestamp moves only when
    /// an ad is actually requested.
    /// </summary>
    public void ShowInterstitial()
    {
        if (!isActiveNoAds)
        {
            if (Time.time - offsetTimeAds >= 10)
            {
                Admob.instance.ShowInterstitial();
                offsetTimeAds = Time.time;
            }
        }
    }
    
    public void showAdmobBanner()
    {
        if (!isActiveNoAds)
        {
            Admob.instance.ShowBanner();
        }
    }

    public void hideAdmobBanner()
    {
        if (!isActiveNoAds)
        {
            Admob.instance.HideBanner();
        }
    }

    #endregion

    public void openFirebaseAdmob()
    {
        string link = "https://drive.google.com/file/d/1dXxx5jP9a5EmMw0-L7p0yd2zycUDFu43/view?usp=sharing";
        Application.OpenURL(link);
    }
}
