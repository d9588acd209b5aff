/*
 * Checks the PlayerPrefs-backed storage helpers. Each test starts without kept prefs and often
 * builds a second helper on the same key to show that values were saved.
 */
using Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StorageTests
    {
        public StorageTests() => Fresh.Start();

        [Fact]
        public void RecordKeepsTheBestAndIncreaseAdds()
        {
            var record = new StorageRecord("best");
            // updateRecord keeps the higher value, so 50 then 40 stays 50, and increaseRecord adds
            // 5 to give 55.
            Assert.Equal(50f, record.updateRecord(50));
            Assert.Equal(50f, record.updateRecord(40));
            Assert.Equal(55f, record.increaseRecord(5));
            Assert.Equal(55f, new StorageRecord("best").getRecord());
        }

        [Fact]
        public void PointsAddOverwriteAndNotify()
        {
            var points = new StoragePoints();
            float seen = -1;
            // The listener receives each new total: 10, then 10 - 3 = 7.
            points.onChangePoints(p => seen = p);
            points.increasePoints(10);
            Assert.Equal(7f, points.increasePoints(-3));
            Assert.Equal(7f, seen);
            points.updatePoints(2);
            Assert.Equal(2f, new StoragePoints().getPoints());
        }

        [Fact]
        public void LeftTimeCountsDownOnceAcrossReads()
        {
            var leftTime = new StorageLeftTime(5);
            // A prize is due at first. After the reset and 10 s, 290 s remain, read as 5 minutes;
            // after 20 s about 280 s remain. A new helper sees the same stored countdown.
            Assert.True(leftTime.isTimeForPrize());
            leftTime.resetTimePrize();
            Engine.Run(10);
            Assert.Equal(5, leftTime.getMinLeftTime());
            Engine.Run(10);
            Assert.False(leftTime.isTimeForPrize());
            Assert.InRange(leftTime.getLeftTime(), 279.5f, 280.5f);
            Assert.Equal(5, new StorageLeftTime(5).getMinLeftTime());
        }

        [Fact]
        public void SimpleItemsPackBitsInGroupsOf32()
        {
            // Bits are stored 32 per key, so id 40 falls in "flags_1" at bit 40 - 32 = 8, giving
            // 256. Id 3 is set, then cleared, and id 64 reads false.
            var items = new StorageSimpleItems("flags", 40);
            items.activeItem(40);
            items.activeItem(3);
            items.activeItem(3, false);
            Assert.True(items.getItem(40));
            Assert.False(items.getItem(3));
            Assert.Equal(1 << 8, PlayerPrefs.GetInt("flags_1"));
            Assert.True(new StorageSimpleItems("flags", 40).getItem(40));
            Assert.False(items.getItem(64));
        }

        [Fact]
        public void ItemsByIdIndexAndName()
        {
            var items = new StorageItems(4);
            // Index 0 starts active. Ids are one-based, so id 3 and "item_3" are index 2, and
            // "item_4" is index 3. That gives [1, 1, 0, THIRD_STATE], and id 2 selected is index
            // 1.
            Assert.True(items.getItem(0));
            items.activeItemId(true, 3);
            items.activeItemIndex(true, 1);
            items.activeItemName(false, "item_3");
            items.setThirdStateItemName("item_4");
            Assert.Equal(new[] { 1, 1, 0, StorageItems.THIRD_STATE }, items.getItems());
            Assert.True(items.getItem("item_4"));
            items.setIdSelected(2);
            Assert.Equal("item_2", items.getIdStringSelected());
            Assert.Equal(1, new StorageItems(4).getIndexSelected());
        }

        [Fact]
        public void RandomItemActivatesAFreeOneAndSelectsIt()
        {
            var items = new StorageItems(3);
            // With index 0 active by default, two random picks fill the other two, and a third
            // finds none free.
            Assert.True(items.activeItemRandom());
            Assert.True(items.activeItemRandom());
            Assert.True(items.getItem(items.getIndexSelected()));
            Assert.Equal(new[] { 1, 1, 1 }, items.getItems());
            Assert.False(items.activeItemRandom());

            var wrapping = new StorageItems("wrap", 5);
            // With 1, 2, 4 and 5 active, only id 3 is free. The seed is chosen so System.Random's
            // first draw in 1..5 is 4 or 5, and with that seed the pick is expected to still reach
            // id 3.
            foreach (int id in new[] { 2, 4, 5 }) wrapping.activeItemId(true, id);
            int seed = 0;
            while (new System.Random(seed).Next(1, 6) < 4) seed++;
            Random.InitState(seed);
            Assert.True(wrapping.activeItemRandom());
            Assert.Equal(new[] { 1, 1, 1, 1, 1 }, wrapping.getItems());
        }
    }
}
