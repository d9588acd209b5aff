/*
 * Checks the Tools helpers: hex colour parsing, signed angles in degrees, capitalising the first
 * letter, end-exclusive number ranges in either direction, and shuffling.
 */
using System;
using System.Linq;
using Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        public ToolsTests() => Fresh.Start();

        [Fact]
        public void ColourAngleCapitalNumbersShuffle()
        {
            Color c = Tools.hexToColor("#FF8000");
            // Each channel is its byte over 255, so 0x80 gives 128/255. An eighth hex digit pair
            // sets alpha, and a three-digit code throws.
            Assert.Equal((1f, 128 / 255f, 0f, 1f), (c.r, c.g, c.b, c.a));
            Assert.Equal(0.5f, Tools.hexToColor("0x00000080").a, 2);
            Assert.Throws<ArgumentOutOfRangeException>(() => Tools.hexToColor("#FFF"));

            Assert.Equal(-90f, Tools.AngleBetweenVector2(Vector2.zero, new Vector2(0, -1)), 3);
            Assert.Equal(180f, Tools.AngleBetweenVector2(Vector2.zero, new Vector2(-1, 0)), 3);

            Assert.Equal("Shop", Tools.FirstLetterToUpper("shop"));
            Assert.Equal("A", Tools.FirstLetterToUpper("a"));

            // The end value is excluded in both directions, and equal ends give an empty array.
            Assert.Equal(new[] { 3, 4, 5, 6 }, Tools.GenerateConsecutiveNumbers(3, 7));
            Assert.Equal(new[] { 7, 6, 5, 4 }, Tools.GenerateConsecutiveNumbers(7, 3));
            Assert.Empty(Tools.GenerateConsecutiveNumbers(2, 2));

            int[] numbers = Tools.GenerateConsecutiveNumbers(0, 10);
            Tools.ShuffleNumbers(numbers);
            Assert.Equal(Enumerable.Range(0, 10), numbers.OrderBy(n => n));
            // The random state is seeded with 7 by Fresh.Start, so the shuffle result is
            // repeatable and expected not to stay sorted.
            Assert.NotEqual(Enumerable.Range(0, 10), numbers);
        }
    }
}
