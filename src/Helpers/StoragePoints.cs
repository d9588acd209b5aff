/*
 * Keeps a float point total in PlayerPrefs under the storage key, loaded on construction or seeded
 * with 0. increasePoints adds to the total and updatePoints replaces it. Each of them saves the
 * total and then passes the new value to the one registered callback. onChangePoints replaces any
 * earlier callback instead of adding a second one.
 */
using UnityEngine;


namespace Helpers
{
    public class StoragePoints: Storage
    {
        private static string DEFAULT_KEY = "points";
        static float INIT_VALUE = 0;
        public delegate void StoragePointsCallback(float points);
        protected StoragePointsCallback changePoints;
        float points;

        public StoragePoints(string key) : base(key)
        {
            initPoints();
        }

        public StoragePoints() : base(DEFAULT_KEY)
        {
            initPoints();
        }

        private void initPoints()
        {
            if (PlayerPrefs.HasKey(key))
            {
                points = PlayerPrefs.GetFloat(key);
            }
            else
            {
                points = INIT_VALUE;
                PlayerPrefs.SetFloat(key, points);
                
                // changePoints has no initializer and onChangePoints can only be called after
                // construction, so it is still null here.
                if(changePoints != null)
                {
                    changePoints(points);
                }
            }
        }

        public float increasePoints(float add_points)
        {
            // A negative argument subtracts, and the total has no lower bound.
            points += add_points;
            PlayerPrefs.SetFloat(key, points);

            if (changePoints != null)
            {
                changePoints(points);
            }

            return points;
        }

        public float updatePoints(float new_points)
        {
            points = new_points;
            PlayerPrefs.SetFloat(key, points);

            if (changePoints != null)
            {
                changePoints(points);
            }

            return points;
        }

        public float getPoints()
        {
            return points;
        }

        public void onChangePoints(StoragePointsCallback changePoints)
        {
            this.changePoints = changePoints;
        }
    }
}
