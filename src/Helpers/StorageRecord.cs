/*
 * Keeps a best score in PlayerPrefs under the storage key, loaded or seeded with 0. updateRecord
 * saves only a value above the stored record, while increaseRecord always adds its argument; both
 * return the current record.
 */
using UnityEngine;

namespace Helpers
{
    public class StorageRecord : Storage
    {
        private static string DEFAULT_KEY = "record";

        static float INIT_VALUE = 0;
        float record;

        public StorageRecord(string key) : base(key)
        {
            initRecord();
        }

        public StorageRecord() : base(DEFAULT_KEY)
        {
            initRecord();
        }

        void initRecord()
        {
            if (PlayerPrefs.HasKey(key))
            {
                record = PlayerPrefs.GetFloat(key);
            }
            else
            {
                record = INIT_VALUE;
                PlayerPrefs.SetFloat(key, record);
            }
        }

        public float updateRecord(float new_record)
        {
            // With a record of 50, passing 40 keeps 50 and passing 60 saves 60; an equal value is
            // not written.
            if(new_record > record)
            {
                record = new_record;
                PlayerPrefs.SetFloat(key, record);
            }

            return record;
        }

        public float increaseRecord(float new_record)
        {
            record += new_record;
            PlayerPrefs.SetFloat(key, record);

            return record;
        }

        public float getRecord()
        {
            return record;
        }
    }
}
