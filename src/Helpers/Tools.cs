/*
 * Static helpers: log an error and quit, parse hex colour strings, measure a signed angle between
 * two points, capitalise a string, build and shuffle integer sequences, look up an installed
 * Android package, and test internet access with a web request.
 */
using System;
using System.Net;
using System.IO;
using System.Globalization;
using UnityEngine;

namespace Helpers
{
    public class Tools
    {
        public Tools()
        {

        }

        public static void PrintException(string error)
        {
            Debug.LogError(error);
            Application.Quit();
        }

        /// <summary>
        /// Accepts RRGGBB or RRGGBBAA, optionally prefixed with 0x or #, and alpha defaults to 255.
        /// "#FF8000" gives r 255, g 128, b 0, a 255. Fewer than six hex digits make Substring
        /// throw.
        /// </summary>
        public static Color hexToColor(string hex)
        {
            hex = hex.Replace("0x", string.Empty);//in case the string is formatted 0xFFFFFF
            hex = hex.Replace("#", string.Empty);//in case the string is formatted #FFFFFF
            byte a = 255;
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return new Color32(r, g, b, a);
        }

        public static float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
        {
            Vector2 diference = vec2 - vec1;
            // Vector2.Angle is unsigned (0 to 180), so the sign comes from whether vec2 lies below
            // vec1. From (0,0), the point (0,-1) gives -90 and (-1,0) gives 180.
            float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
            return Vector2.Angle(Vector2.right, diference) * sign;
        }

        public static string FirstLetterToUpper(string str)
        {
            if (str == null)
                return null;

            // A one-character string goes through ToUpper below, and the empty string comes back
            // empty.
            if (str.Length > 1)
                return char.ToUpper(str[0]) + str.Substring(1);

            return str.ToUpper();
        }

        /// <summary>
        /// Returns |end - init| values stepping from init toward end, with end excluded: (2,5)
        /// gives 2,3,4, (5,2) gives 5,4,3, and equal bounds give an empty array.
        /// </summary>
        public static int[] GenerateConsecutiveNumbers(int init, int end)
        {
            int[] n = new int[Mathf.Abs(end - init)];
            int indexer = (end < init) ? -1 : 1;
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = init;
                init += indexer;
            }

            return n;
        }

        public static void ShuffleNumbers(int[] numbers)
        {
            for (int i = 0; i < numbers.Length; i++)
            {
                int tmp = numbers[i];
                // The int overload excludes the maximum, so r lies between i and Length - 1.
                // Swapping each slot with one at or after it gives a Fisher–Yates shuffle.
                int r = UnityEngine.Random.Range(i, numbers.Length);
                numbers[i] = numbers[r];
                numbers[r] = tmp;
            }
        }

        public static void PrintIntArray(int[] n)
        {
            for (int i = 0; i < n.Length; i++)
            {
                Debug.Log(n[i]);
            }
        }

        #region Check installed app


        /// <summary>
        /// Goes through the Android Java bridge to the current activity's PackageManager and
        /// compares each installed package name exactly with the argument, so it needs an Android
        /// player.
        /// </summary>
        public static bool checkPackageAppIsPresent(string package)
        {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject appList = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);
            int size = appList.Call<int>("size");
            for (int i = 0; i < size; i++)
            {
                AndroidJavaObject app = appList.Call<AndroidJavaObject>("get", i);
                string packageNew = app.Get<string>("packageName");
                if (packageNew.CompareTo(package) == 0)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Check Internet

        public static bool internetNetworkAvailable()
        {
            //ping GOOGLE and read the start of its source code
            string htmlText = string.Empty;
            // GetResponse blocks the caller until the request finishes or fails.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://google.com");
            try
            {
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    // Only status codes from 200 to 298 count as success.
                    bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                    if (isSuccess)
                    {
                        using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                        {
                            //We are limting the array to 80 so we don't have
                            //to parse the entire html document
                            char[] cs = new char[80];
                            // Only the first 80 characters are read, and any exception along the
                            // way leaves htmlText empty, which makes the result false.
                            reader.Read(cs, 0, cs.Length);
                            foreach (char ch in cs)
                            {
                                htmlText += ch;
                            }
                        }
                    }
                }
            }
            catch
            {
                htmlText = string.Empty;
            }

            //GOOGLE source HTML contains this, it means you're connected
            return htmlText != string.Empty && htmlText.Contains("schema.org/WebPage");
        }
        #endregion
    }

}
