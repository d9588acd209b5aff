/*
 * Plays a full round of the market minigame by advancing simulated time and replaying taps and
 * drags. It checks the scanned order, the calculator display, the cash box and the payment, then
 * the table scene that follows. The constructor resets the statics, registers the example's
 * scenes, runs past start-up, loads scene 0 and waits, so each test begins with an order on the
 * counter and exactly one market controller. Helpers read the order from the cash register's
 * static sequence and read text and positions by object name. ScanAll and PayAll replay the
 * gestures that the later tests build on.
 */
using System.Linq;
using System.Reflection;
using Example;
using Model;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A round of the game, played through the example's scenes and host.</summary>
    public class GameTests
    {
        /// <summary>
        /// The single market controller in the loaded scene, found after the constructor's waits;
        /// tests check its panels, voice clip and active state.
        /// </summary>
        readonly GameControllerMarket market;

        public GameTests()
        {
            // Must run before the scenes are registered and loaded, so statics left by an earlier
            // test are cleared first.
            Fresh.Start();
            Scenes.Register();
            Engine.Run(4.2f);
            Engine.LoadScene(0);
            Host.Wait(6f);
            market = Object.FindObjectsOfType<GameControllerMarket>().Single();
        }

        /// <summary>
        /// The copied sequence holds the ordered ids followed by -1 padding, and TakeWhile stops at
        /// the first -1, so {2, 0, -1, -1, -1} gives [2, 0].
        /// </summary>
        static int[] Order() => GameControllerCashRegister.clotheSequenceCopy.TakeWhile(id => id != -1).ToArray();

        static string Display() => GameObject.Find("display").GetComponent<TMP_Text>().text;

        static Vector3 At(string name) => GameObject.Find(name).transform.position;

        /// <summary>
        /// GameObject.Find runs twice, once per coordinate; an unknown name makes At throw on the
        /// null result.
        /// </summary>
        static void TapAt(string name) => Host.Tap(At(name).x, At(name).y);

        /// <summary>
        /// Scans the items one per order entry with the same leftward drag, waiting 1.1 s before
        /// each drag and 0.6 s after it. Returns the sum of the ordered prices; prices 12 and 7.5
        /// give 19.5.
        /// </summary>
        static float ScanAll()
        {
            foreach (int id in Order())
            {
                Host.Wait(1.1f);
                Host.Drag(-1.2f, 1f, -4.3f, 1f);
                Host.Wait(0.6f);
            }
            return Order().Sum(id => Scenes.prices[id]);
        }

        static void PayAll()
        {
            // Waits 2.6 s after scanning so the wallet's bills are in the scene before they are
            // collected.
            Host.Wait(2.6f);
            // Sorting by getID fixes the drag order, and ToList takes the snapshot before any drag
            // changes the scene.
            foreach (Bills bill in Object.FindObjectsOfType<Bills>().OrderBy(b => b.getID()).ToList())
            {
                Vector3 from = bill.transform.position, box = At("cash-box");
                // Drops each bill 0.3 units above the cash box centre.
                Host.Drag(from.x, from.y, box.x, box.y + 0.3f);
                Host.Wait(0.6f);
            }
        }

        [Fact]
        public void ARoundStartsWithAnOrderTheMarketMusicAndAnInterstitial()
        {
            int[] order = Order();
            Assert.InRange(order.Length, 1, 5);
            Assert.Equal(order.Length, order.Distinct().Count());
            Assert.All(order, id => Assert.InRange(id, 0, Scenes.clotheNames.Length - 1));
            Assert.Equal(Game.MINIGAME_MARKET, Game.game);
            Assert.True(market.gameObject.activeSelf);
            Assert.False(GameObject.Find("CashRegister"));
            AudioSource music = MusicManager.instance.GetComponent<AudioSource>();
            Assert.Equal(("music-market", true), (music.clip.name, music.isPlaying));
            // interstitialRequests is private, so it is read by reflection; the test expects
            // exactly one request once a round has started.
            Assert.Equal(1, typeof(Admob).GetField("interstitialRequests", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Admob.instance));
        }

        [Fact]
        public void ScannedClothesAddTheirPricesAndGoIntoTheBag()
        {
            int[] order = Order();
            // This first drag comes before any item can be scanned, so the display stays at $0;
            // after 1 s the same drag scans the first item.
            Host.Drag(-1.2f, 1f, -4.3f, 1f);
            Assert.Equal("$0", Display());
            Host.Wait(1f);
            Host.Drag(-1.2f, 1f, -4.3f, 1f);
            Assert.Equal("$" + Scenes.prices[order[0]], Display());
            Assert.Equal("price-" + Scenes.clotheNames[order[0]], market.audioSourceVoice.clip.name);
            Host.Wait(0.6f);
            // 0.6 s after its scan the item is gone, so finding it by name fails.
            Assert.False(GameObject.Find("clothe-" + Scenes.clotheNames[order[0]]));

            float total = Scenes.prices[order[0]];
            foreach (int id in order.Skip(1))
            {
                Assert.True(GameObject.Find("clothe-" + Scenes.clotheNames[id]));
                Host.Wait(1.1f);
                Host.Drag(-1.2f, 1f, -4.3f, 1f);
                total += Scenes.prices[id];
                Assert.Equal("$" + total, Display());
                Host.Wait(0.6f);
            }
            // After the last scan the test expects the minigame panel to be hidden at once and the
            // wallet to appear 2 s later.
            Assert.False(market.minigamePanel.activeSelf);
            Host.Wait(2f);
            Assert.True(market.wallet.activeSelf);
        }

        [Fact]
        public void CalculatorKeys()
        {
            // Each operator key shows the running result: 12.5 + 3 gives $15.50, then times 2
            // equals gives $31, then divide by 4 gives $7.75.
            foreach (string key in new[] { "1", "2", "point", "5", "plus", "3", "plus" }) TapAt("key-" + key);
            Assert.Equal("$15.50", Display());
            foreach (string key in new[] { "times", "2", "equals" }) TapAt("key-" + key);
            Assert.Equal("$31", Display());
            foreach (string key in new[] { "divide", "4", "minus" }) TapAt("key-" + key);
            Assert.Equal("$7.75", Display());
        }

        [Fact]
        public void CashBoxCardAndDrawerBills()
        {
            TapAt("key-7");
            // The tap at (3.4, -0.8) clears the display and lowers the cash box to y -2.52 within
            // 0.7 s. The tap at (3.4, -2.2) raises it back to BOX_POS_Y.
            Host.Tap(3.4f, -0.8f);
            Assert.Equal("$0", Display());
            Host.Wait(0.7f);
            Assert.Equal(-2.52f, At("cash-box").y, 2);
            Host.Tap(3.4f, -2.2f);
            Host.Wait(0.7f);
            Assert.Equal(GameControllerMarket.BOX_POS_Y, At("cash-box").y, 2);

            // Swiping the card upward hides it and lowers the box for 1.3 s; 1.5 s later the card
            // is back at (6.2, 1.2, 0).
            Host.Drag(6.2f, 1.2f, 6.2f, 3f);
            Host.Wait(1.3f);
            Assert.False(GameObject.Find("credit-card"));
            Assert.Equal(-2.52f, At("cash-box").y, 2);
            Host.Wait(1.5f);
            Assert.Equal(new Vector3(6.2f, 1.2f, 0), At("credit-card"));

            Vector3 bill = At("drawer-bill-10");
            // Raw touches with single steps let the test check mid-drag: the drawer bill follows
            // the finger to the origin, then returns to where it started once released.
            Engine.Touch(0, Camera.main.WorldToScreenPoint(bill), TouchPhase.Began);
            Engine.Step();
            Engine.Touch(0, Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0)), TouchPhase.Moved);
            Engine.Step();
            Assert.Equal(Vector3.zero, At("drawer-bill-10"));
            Engine.Touch(0, Camera.main.WorldToScreenPoint(new Vector3(0, 0, 0)), TouchPhase.Ended);
            Engine.Step();
            Assert.Equal(bill, At("drawer-bill-10"));
        }

        [Fact]
        public void PayingWithTheWalletsBillsLeadsToTheTable()
        {
            float total = ScanAll();
            Host.Wait(2.6f);
            // Each bill's value is read from its name after the first five characters, and the
            // values are sorted high to low to match the greedy list.
            int[] bills = Object.FindObjectsOfType<Bills>().Select(b => int.Parse(b.name.Substring(5))).OrderByDescending(v => v).ToArray();
            float rest = total;
            // Greedy change over the bill values: for 67, 200 and 100 give none, 50 gives one (17
            // left), 20 none, 10 one (7 left), 5 one (2 left), so [50, 10, 5]. A remainder below 5
            // gets no bill.
            int[] greedy = new[] { 200, 100, 50, 20, 10, 5 }.SelectMany(v => { int n = (int)(rest / v); rest -= n * v; return Enumerable.Repeat(v, n); }).ToArray();
            Assert.Equal(greedy, bills);

            foreach (Bills bill in Object.FindObjectsOfType<Bills>().OrderBy(b => b.getID()).ToList())
            {
                total -= int.Parse(bill.name.Substring(5));
                Vector3 from = bill.transform.position, box = At("cash-box");
                Host.Drag(from.x, from.y, box.x, box.y + 0.3f);
                Host.Wait(0.6f);
                // The display counts down by each bill's value as it reaches the box.
                Assert.Equal("$" + total, Display());
            }
            Assert.Equal(Game.MINIGAME_MARKET, Game.game);
            // The game stays in the market minigame until 1.3 s after the last bill, then switches
            // to the table.
            Host.Wait(1.3f);
            Assert.Equal(Game.MINIGAME_TABLE, Game.game);
            Assert.False(market.gameObject.activeSelf);
            Assert.True(GameObject.Find("Table"));
        }

        [Fact]
        public void TheTableShowsAndNamesTheBoughtClothes()
        {
            ScanAll();
            PayAll();
            // Adds the 1.3 s switch, 0.25 s times five (the largest order length the first test
            // allows), and 1 s more.
            Host.Wait(1.3f + 0.25f * 5 + 1f);
            int[] order = Order();
            TableClothe[] clothes = Object.FindObjectsOfType<TableClothe>();
            Assert.Equal(order.Length, clothes.Length);
            // Relies on FindObjectsOfType returning the clothes in order, so clothes[i] sits on
            // spot-i.
            for (int i = 0; i < order.Length; i++) Assert.Equal(At("spot-" + i), clothes[i].transform.position);

            TextMeshPro word = Object.FindObjectsOfType<GameControllerTable>().Single().textWord;
            Host.Tap(clothes[0].transform.position.x, clothes[0].transform.position.y);
            Host.Wait(0.6f);
            // A tap grows the item to scale 2.2 and shows and plays its name. 2 s later the word
            // is hidden and the item is back on its spot.
            Assert.Equal(2.2f, clothes[0].transform.localScale.x, 2);
            Assert.Equal(Scenes.clotheNames[order[0]], word.text);
            Assert.Equal(Scenes.clotheNames[order[0]], Object.FindObjectsOfType<GameControllerTable>().Single().audioSource.clip.name);
            Host.Wait(2f);
            Assert.False(word.gameObject.activeSelf);
            Assert.Equal(At("spot-0"), clothes[0].transform.position);

            // After switching to Spanish the word comes from the clotheNames string group and no
            // longer equals the English name.
            Host.Click("button-spanish");
            Host.Tap(clothes[0].transform.position.x, clothes[0].transform.position.y);
            Host.Wait(0.6f);
            Assert.Equal(MultilanguageStrings.instance.getText("clotheNames", order[0]), word.text);
            Assert.NotEqual(Scenes.clotheNames[order[0]], word.text);
        }
    }
}
