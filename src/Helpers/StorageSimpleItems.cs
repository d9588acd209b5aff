/*
 * Stores on/off flags for a numbered set of items as bits packed 32 to an int. Each int is saved
 * in PlayerPrefs under the key, an underscore and its group number. The constructors work out how
 * many groups the length needs, and initItems loads each group or seeds it with every bit clear.
 * activeItem sets or clears one bit and saves its group, and getItem reads a bit from memory.
 */
using UnityEngine;

namespace Helpers
{
    public class StorageSimpleItems : Storage
    {
        const string DEFAULT_KEY = "group_item";
        const int DEFAULT_VALUE = 0;

        int[] itemsGroup32;
        string prefix;
        int length;
        int groupsLength;

        public StorageSimpleItems(string key, int length) : base(key)
        {
            // length / 32 + 1 groups, so 31 items need 1 group and 32 items need 2; every index
            // from 0 to length - 1 fits.
            groupsLength = getGroupIndex(length) + 1;
            prefix = key + "_";
            this.length = length;
            itemsGroup32 = new int[groupsLength];
            initItems();
        }

        public StorageSimpleItems(int length) : base(DEFAULT_KEY)
        {
            groupsLength = getGroupIndex(length) + 1;
            prefix = key + "_";
            this.length = length;
            itemsGroup32 = new int[groupsLength];
            initItems();
        }

        int getGroupIndex(int i)
        {
            return i / 32;
        }

        void initItems()
        {
            string item = string.Empty;

            for (int i = 0; i < groupsLength; i++)
            {
                item = prefix + i;
                if (PlayerPrefs.HasKey(item))
                {
                    itemsGroup32[i] = PlayerPrefs.GetInt(item);
                }
                else
                {
                    itemsGroup32[i] = DEFAULT_VALUE;
                    PlayerPrefs.SetInt(item, DEFAULT_VALUE);
                }
            }
        }


        public void activeItem(int index, bool isActive = true)
        {
            int itemGroupIndex = getGroupIndex(index);
            string item = prefix + itemGroupIndex;

            // The range check is per group, so with length 10 any index from 0 to 31 passes.
            if (itemGroupIndex >= groupsLength)
            {
                Debug.LogError("Index out of array");
                return;
            }

            // index % 32 picks the bit, so index 37 is bit 5 of group 1. Bit 31 is the sign bit,
            // so a group with it set saves as a negative int.
            int pin = itemsGroup32[itemGroupIndex];
            if (isActive)
                pin = pin | (1 << index % 32);
            else
                pin = pin & (~(1 << index % 32));

            PlayerPrefs.SetInt(item, pin);
            itemsGroup32[itemGroupIndex] = pin;
        }

        public bool getItem(int index)
        {
            int itemGroupIndex = getGroupIndex(index);
            string item = prefix + itemGroupIndex;
            if (itemGroupIndex >= groupsLength)
            {
                Debug.LogError("Index out of array");
                return false;
            }

            return (itemsGroup32[itemGroupIndex] & (1 << index % 32)) != 0;
        }
    }
}
