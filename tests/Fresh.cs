using System.Net;
using System.Reflection;
using AdsNetwork;
using Firebase.RemoteConfig;
using Model;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh engine and game statics for each test, as at the program's start.</summary>
    public static class Fresh
    {
        public static void Start(bool keepPrefs = false)
        {
            Engine.Reset(keepPrefs);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            FirebaseRemoteConfig.Reset();
            AdNetwork.Reset();
            UnityEngine.Random.InitState(7);
            Set(typeof(MultilanguageManager), "initFlag", false);
            Set(typeof(GarnorexAds), "isFirstOpenMoreApps", false);
            Set(typeof(GarnorexAds), "initFlag", false);
            MultilanguageManager.instance = null;
            MultilanguageStrings.instance = null;
            MultilanguageSounds.instance = null;
            Admob.instance = null;
            Game.game = -1;
        }

        static void Set(System.Type type, string field, object value)
            => type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);

        /// <summary>A camera tagged MainCamera at (0, 0, -10), size 5, as every test scene has.</summary>
        public static Camera Camera()
        {
            var go = new GameObject("Main Camera", typeof(Camera));
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0, 0, -10);
            return go.GetComponent<Camera>();
        }

        /// <summary>InitModel as a scene holds it: the language, sound and string tables.</summary>
        public static void Model() => Engine.Build(() => new GameObject("InitModel", typeof(InitModel)));
    }
}
