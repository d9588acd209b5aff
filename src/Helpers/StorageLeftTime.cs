/*
 * Counts down a cooldown in seconds that is stored in PlayerPrefs under the storage key. Each call
 * to isTimeForPrize or getMinLeftTime subtracts the Time.time that has passed since the previous
 * check, clamps the result at zero and saves it again. resetTimePrize restarts the countdown at
 * waitMinutesTime minutes. The saved value is reduced only by differences in Time.time, so it only
 * goes down while the app is running.
 */
using UnityEngine;

namespace Helpers
{
    public class StorageLeftTime : Storage
    {
        private static string DEFAULT_KEY = "leftTime";

        float leftTime;
        static float DEFAULT_LEFT_TIME = 0;
        float deltaLeftTime;
        float waitMinutesTime;

        public StorageLeftTime(string key, float waitMinutesTime) : base(key)
        {
            this.waitMinutesTime = waitMinutesTime;
            initLeftTime();
        }

        public StorageLeftTime(float waitMinutesTime) : base(DEFAULT_KEY)
        {
            this.waitMinutesTime = waitMinutesTime;
            initLeftTime();
        }

        void initLeftTime()
        {
            // Elapsed time is measured from construction; with no saved key, leftTime keeps its
            // default of 0, so a prize is due at once.
            deltaLeftTime = Time.time;

            if (PlayerPrefs.HasKey(key))
            {
                leftTime = PlayerPrefs.GetFloat(key);
            }
            else
            {
                PlayerPrefs.SetFloat(key, DEFAULT_LEFT_TIME);
            }
        }

        public float getLeftTime()
        {
            return leftTime;
        }

        public bool isTimeForPrize()
        {
            return calculeLeftTime() <= 0;
        }

        public void resetTimePrize()
        {
            leftTime = waitMinutesTime * 60;
            deltaLeftTime = Time.time;
            PlayerPrefs.SetFloat(key, leftTime);
        }

        public int getMinLeftTime()
        {
            // Rounds up: 61 seconds left gives 2 and 0.5 seconds gives 1.
            return Mathf.CeilToInt(calculeLeftTime() / 60);
        }

        float calculeLeftTime()
        {
            leftTime -= (Time.time - deltaLeftTime);
            deltaLeftTime = Time.time;

            if (leftTime <= 0)
            {
                leftTime = 0;
            }

            PlayerPrefs.SetFloat(key, leftTime);

            return leftTime;
        }
    }
}
