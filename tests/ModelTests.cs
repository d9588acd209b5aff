/*
 * Checks the language model that Fresh.Model builds. Texts bound by name must follow language
 * changes, the chosen language must persist through prefs, and string and sound tables are read by
 * group and index in the current language. The parental gate needs its three shown digits in
 * order. Each test starts from Fresh.Start, and the helpers create components inside Engine.Build
 * so their setup runs as it would in a scene.
 */
using System.Linq;
using Model;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ModelTests
    {
        public ModelTests() => Fresh.Start();

        /// <summary>
        /// Builds a TextMeshPro bound to nameID through MultilanguageText, then steps once so the
        /// text is filled before it is returned.
        /// </summary>
        static TextMeshPro Text(string nameID)
        {
            TextMeshPro tmp = null;
            Engine.Build(() =>
            {
                var go = new GameObject("title", typeof(TextMeshPro), typeof(MultilanguageText));
                go.GetComponent<MultilanguageText>().nameID = nameID;
                tmp = go.GetComponent<TextMeshPro>();
            });
            Engine.Step();
            return tmp;
        }

        [Fact]
        public void TextsFollowTheLanguageAndTheChoiceIsKept()
        {
            Fresh.Model();
            TextMeshPro title = Text("scan_clothes");
            Assert.Equal("Scan the clothes!", title.text);

            MultilanguageManager.instance.changeLanguage(MultilanguageManager.SPA);
            Assert.Equal("¡Escanea la ropa!", title.text);

            // Once the title is destroyed, the next language change is expected to leave the
            // manager's text list empty.
            Object.Destroy(title.gameObject);
            MultilanguageManager.instance.changeLanguage(MultilanguageManager.ENG);
            Assert.Empty(MultilanguageManager.instance.multilanguageTexts);
            MultilanguageManager.instance.changeLanguage(MultilanguageManager.SPA);

            // keepPrefs keeps the stored Spanish choice, so the rebuilt model starts in Spanish.
            Fresh.Start(keepPrefs: true);
            Fresh.Model();
            Assert.Equal(MultilanguageManager.SPA, MultilanguageManager.instance.language());
            Assert.Equal("Toca tu ropa", Text("table_title").text);

            // Without kept prefs, a manager whose langs list contains the system language is
            // expected to start in that language.
            Fresh.Start();
            Application.systemLanguage = SystemLanguage.Spanish;
            Engine.Build(() => new GameObject("manager", typeof(MultilanguageManager)).GetComponent<MultilanguageManager>().langs = new[] { (int)SystemLanguage.English, (int)SystemLanguage.Spanish });
            Assert.Equal("¡Escanea la ropa!", MultilanguageManager.instance.getText("scan_clothes"));
        }

        [Fact]
        public void StringsByGroupAndIndexInTheCurrentLanguage()
        {
            Fresh.Model();
            Assert.Equal("three", MultilanguageStrings.instance.getText("numbers", 3));
            MultilanguageManager.instance.changeLanguage(MultilanguageManager.SPA);
            Assert.Equal("corona", MultilanguageStrings.instance.getText("clotheNames", 1));
            // The test expects index 0 of the "days" group to be out of range.
            Assert.Throws<System.IndexOutOfRangeException>(() => MultilanguageStrings.instance.getText("days", 0));
        }

        [Fact]
        public void SoundsByGroupAndIndexInTheCurrentLanguage()
        {
            Fresh.Model();
            AudioClip clip = MultilanguageSounds.instance.getSound("toyNames", 0);
            Assert.Equal("dress", clip.name);
            // The clip is expected to last 0.5 s, compared to three decimals.
            Assert.Equal(0.5f, clip.length, 3);
            MultilanguageManager.instance.changeLanguage(MultilanguageManager.SPA);
            Assert.Equal("vestido", MultilanguageSounds.instance.getSound("toyNames", 0).name);
        }

        static (ParentalControl gate, TextMeshProUGUI[] texts) Gate()
        {
            ParentalControl gate = null;
            TextMeshProUGUI[] texts = null;
            Engine.Build(() =>
            {
                var go = new GameObject("parental", typeof(AudioSource), typeof(ParentalControl));
                texts = Enumerable.Range(0, 3).Select(i => new GameObject("pass-" + i, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()).ToArray();
                gate = go.GetComponent<ParentalControl>();
                gate.modalLockPassTexts = texts;
                // Deactivated inside the build, so the gate stays hidden until openUnlockPanel.
                go.SetActive(false);
            });
            return (gate, texts);
        }

        /// <summary>
        /// Maps a shown number word back to its digit by searching 0 to 9 in the "numbers" group
        /// after dropping a trailing comma, so "three," gives 3.
        /// </summary>
        static int Digit(TextMeshProUGUI text)
            => Enumerable.Range(0, 10).First(n => MultilanguageStrings.instance.getText("numbers", n) == text.text.TrimEnd(','));

        [Fact]
        public void ParentGateUnlocksOnTheRightOrderAndClosesAfterThreeMistakes()
        {
            Fresh.Model();
            var (gate, texts) = Gate();
            bool unlocked = false;
            gate.addCompleteCallback(() => unlocked = true);

            gate.openUnlockPanel();
            Assert.True(gate.gameObject.activeSelf);
            int[] pass = texts.Select(Digit).ToArray();
            gate.pressKeyUnlockPanel(pass[0]);
            gate.pressKeyUnlockPanel(pass[1]);
            Assert.False(unlocked);
            gate.pressKeyUnlockPanel(pass[2]);
            Assert.True(unlocked);
            Assert.False(gate.gameObject.activeSelf);

            unlocked = false;
            gate.openUnlockPanel();
            // Reopening the panel shows a new pass, so the digits are read again.
            pass = texts.Select(Digit).ToArray();
            // wrong is 0, or 1 when the first digit is 0.
            int wrong = Enumerable.Range(0, 10).First(n => n != pass[0]);
            gate.pressKeyUnlockPanel(pass[0]);
            // Avoids pass[1], so this press is a mistake. The test expects the panel to stay open
            // after two mistakes and to close, without unlocking, after the third.
            gate.pressKeyUnlockPanel(wrong == pass[1] ? pass[2] : wrong);
            gate.pressKeyUnlockPanel(wrong);
            Assert.True(gate.gameObject.activeSelf);
            gate.pressKeyUnlockPanel(wrong);
            Assert.False(gate.gameObject.activeSelf);
            Assert.False(unlocked);
        }
    }
}
