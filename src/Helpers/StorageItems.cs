/*
 * Keeps an integer state for each item of a numbered set in PlayerPrefs, using keys built from the
 * storage key, an underscore and a 1-based id, and stores the selected index under the bare
 * prefix. initItems loads each entry or seeds it, then does the same for the selected index. Items
 * can be addressed by 1-based id, 0-based index or full key name, and each setter writes
 * PlayerPrefs and the in-memory array together. A state of 0 means inactive, 1 means active, and
 * THIRD_STATE is a further value that the state getters return unchanged. activeItemRandom
 * activates a random item that is not yet active and selects it.
 */
using UnityEngine;

namespace Helpers
{
    public class StorageItems : Storage
    {
        private static string DEFAULT_KEY = "item";
        public static readonly int THIRD_STATE = 2;

        /// <summary>
        /// In-memory copy of the saved states; items[i] belongs to the key prefix + (i + 1).
        /// </summary>
        int[] items;
        string prefix;
        int length;
        int indexSelected;
        static int DEFAULT_INDEX_SELECTED = 0;
        static int INIT_VALUE = 0;

        public StorageItems(string key, int length) : base(key)
        {
            this.length = length;
            items = new int[length];
            initItems();
        }

        public StorageItems(int length) : base(DEFAULT_KEY)
        {
            this.length = length;
            items = new int[length];
            initItems();
        }

        void initItems()
        {
            string item = string.Empty;
            int tmpValue;
            string selected = string.Empty;
            // With key "item" the prefix is "item_", so the items are saved as item_1, item_2 and
            // so on, and the selected index is saved under "item_" itself.
            prefix = key + "_";

            for (int i = 0; i < length; i++)
            {
                item = prefix + (i + 1);
                if (PlayerPrefs.HasKey(item))
                {
                    items[i] = PlayerPrefs.GetInt(item);
                }
                else
                {
                    // On first run only index 0 is seeded with 1, so the first item starts active
                    // and all others start at 0.
                    tmpValue = (i == DEFAULT_INDEX_SELECTED) ? 1 : INIT_VALUE;
                    items[i] = tmpValue;
                    PlayerPrefs.SetInt(item, tmpValue);
                }
            }

            selected = prefix;
            if (PlayerPrefs.HasKey(selected))
            {
                indexSelected = PlayerPrefs.GetInt(selected);
            }
            else
            {
                PlayerPrefs.SetInt(selected, DEFAULT_INDEX_SELECTED);
                indexSelected = DEFAULT_INDEX_SELECTED;
            }
        }


        public void activeItemId(bool is_active, int id)
        {
            string item = prefix + id;
            int tmpValue = (is_active) ? 1 : 0;

            // Valid ids run from 1 to length; ids above length are logged and ignored.
            if (id > length)
            {
                Debug.LogError("Index out of array");
                return;
            }

            PlayerPrefs.SetInt(item, tmpValue);
            // Id 3 maps to items[2] and to the key prefix + "3".
            items[id - 1] = tmpValue;
        }

        public void activeItemIndex(bool is_active, int index)
        {
            string item = prefix + (index + 1);
            int tmpValue = (is_active) ? 1 : 0;

            // Index is 0-based, so the key uses index + 1: index 0 writes prefix + "1".
            if (index >= length)
            {
                Debug.LogError("Index out of array");
                return;
            }

            PlayerPrefs.SetInt(item, tmpValue);
            items[index] = tmpValue;
        }

        public void activeItemName(bool is_active, string name)
        {
            // getIndexWithName turns a full key such as "item_2" into index 1.
            int indexItem = getIndexWithName(name);
            int tmpValue = (is_active) ? 1 : 0;

            if (indexItem >= length)
            {
                Debug.LogError("Index out of array");
                return;
            }

            // The name is the full key, so this writes the same PlayerPrefs entry that the id and
            // index forms write.
            PlayerPrefs.SetInt(name, tmpValue);
            items[indexItem] = tmpValue;
        }

        public void setThirdStateItemId(int id)
        {
            string item = prefix + id;

            if (id > length)
            {
                Debug.LogError("Index out of array");
                return;
            }

            // THIRD_STATE is non-zero, so getItem reports the item as true, while
            // getStateItemIndex and getStateItemName return 2.
            PlayerPrefs.SetInt(item, THIRD_STATE);
            items[id - 1] = THIRD_STATE;
        }

        public void setThirdStateItemIndex(int index)
        {
            string item = prefix + (index + 1);

            if (index >= length)
            {
                Debug.LogError("Index out of array");
                return;
            }

            PlayerPrefs.SetInt(item, THIRD_STATE);
            items[index] = THIRD_STATE;
        }

        public void setThirdStateItemName(string name)
        {
            int indexItem = getIndexWithName(name);

            if (indexItem >= length)
            {
                Debug.LogError("Index out of array");
                return;
            }

            PlayerPrefs.SetInt(name, THIRD_STATE);
            items[indexItem] = THIRD_STATE;
        }

        /// <summary>
        /// active a item random that not is active
        /// </summary>
        public bool activeItemRandom()
        {
            // With int arguments Random.Range excludes the maximum, so the draw is an id from 1 to
            // length.
            int newValue = Random.Range(1, length + 1);
            string item = prefix + newValue;
            bool isActive = false;


            // A key missing from PlayerPrefs is treated as a free item.
            if (PlayerPrefs.HasKey(item))
            {
                if (PlayerPrefs.GetInt(item) == 0)
                {
                    isActive = true;
                }
                else
                {
                    // If the drawn item is taken, the scan moves up from the next id to length,
                    // then from 1 upward. With length 5, a draw of 3 checks ids 4 and 5, then 1 to
                    // 4, and the first free id wins.
                    for (int i = newValue + 1; i <= length; i++)
                    {
                        newValue = i;
                        item = prefix + newValue;
                        if (PlayerPrefs.HasKey(item))
                        {
                            if (PlayerPrefs.GetInt(item) == 0)
                            {
                                isActive = true;
                                break;
                            }
                        }
                        else
                        {
                            isActive = true;
                            break;
                        }
                    }

                    if (!isActive)
                    {
                        for (int i = 1, last = newValue; i < last; i++)
                        {
                            newValue = i;
                            item = prefix + newValue;
                            if (PlayerPrefs.HasKey(item))
                            {
                                if (PlayerPrefs.GetInt(item) == 0)
                                {
                                    isActive = true;
                                    break;
                                }
                            }
                            else
                            {
                                isActive = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                isActive = true;
            }

            item = prefix + newValue;
            // The selection moves to newValue whether or not an item was activated.
            setIndexSelected(newValue - 1);
            if (isActive)
            {
                PlayerPrefs.SetInt(item, 1);
                items[newValue - 1] = 1;
            }

            // Returns false when every checked id is non-zero; in that case the selection is left
            // on the last id the scan reached.
            return isActive;
        }

        public int[] getItems()
        {
            return items;
        }

        public bool getItem(int index)
        {
            // Any non-zero state, including THIRD_STATE, reads as true.
            return items[index] != 0;
        }

        public bool getItem(string name)
        {
            // An unknown name gives index -1, and the array access then throws.
            return items[getIndexWithName(name)] != 0;
        }

        public int getStateItemIndex(int index)
        {
            return items[index];
        }

        public int getStateItemName(string name)
        {
            return items[getIndexWithName(name)];
        }

        public void setIndexSelected(int i)
        {
            indexSelected = i;
            // The bare prefix key, for example "item_", stores the 0-based selected index.
            PlayerPrefs.SetInt(prefix, indexSelected);
        }

        public void setIdSelected(int id)
        {
            indexSelected = id - 1;
            PlayerPrefs.SetInt(prefix, indexSelected);
        }

        public int getIndexSelected() { return indexSelected; }
        public int getIdSelected() { return indexSelected + 1; }
        /// <summary>
        /// Selected index 2 gives "item_3", which is the name form that getItem(string) accepts.
        /// </summary>
        public string getIdStringSelected() { return prefix + (indexSelected + 1); }

        /// <summary>
        /// Compares the name with prefix + 1 through prefix + length and returns the 0-based index
        /// of the first match, or logs and returns -1 when none matches.
        /// </summary>
        private int getIndexWithName(string name)
        {
            string fullName = string.Empty;
            int lastIndex = 0;

            for (int i = 1; i <= length; i++)
            {
                fullName = prefix + i;
                if (fullName == name)
                {
                    lastIndex = i;
                    break;
                }
            }
            lastIndex--;
            if (lastIndex == -1)
            {
                Debug.Log("Storage is access with error name: " + name);
            }

            return lastIndex;
        }
    }
}
