/*
 * Runs a parental gate: it shows three number words from a shuffled pool, and the player must
 * press the matching keys in order. A correct press highlights a word, and after three the
 * callback runs and the panel hides. A wrong press restarts the sequence and uses up one of three
 * attempts, and hides the panel when none remain.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Helpers;

namespace Model
{
    public class ParentalControl : MonoBehaviour
    {
        protected ParentalControlCallback onUnlockControlCallback;
        public static int LockAction;
        private int[] passBlockPanel;
        /// <summary>
        /// Position in the sequence of the next expected key, from 0 to 3.
        /// </summary>
        private short nextNumberPass;
        /// <summary>
        /// Wrong presses left before the panel closes.
        /// </summary>
        private short blockPanelAttemps;

        public TextMeshProUGUI[] modalLockPassTexts;

        AudioSource audioSource;

        void Awake()
        {
            // The pool is reshuffled on each open, and only its first three values are asked.
            passBlockPanel = Helpers.Tools.GenerateConsecutiveNumbers(0, 9);
            audioSource = GetComponent<AudioSource>();
        }

        public void openUnlockPanel()
        {
            gameObject.SetActive(true);
            Helpers.Tools.ShuffleNumbers(passBlockPanel);
            updateQuestionBlockModal(passBlockPanel);
            nextNumberPass = 0;
            blockPanelAttemps = 3;
            showSuccessPassBlockModal(0);
        }

        public void pressKeyUnlockPanel(int key)
        {

            // Example: with a shuffled pool starting 7, 2, 5, pressing 7, 2 and then 5 highlights
            // each word and fires the callback on the third press.
            if (passBlockPanel[nextNumberPass] == key)
            {
                nextNumberPass++;
                showSuccessPassBlockModal(nextNumberPass);
                if (nextNumberPass == 3)
                {
                    if (onUnlockControlCallback != null)
                    {
                        onUnlockControlCallback();
                    }
                    gameObject.SetActive(false);
                }
            }
            else
            {
                nextNumberPass = 0;
                showSuccessPassBlockModal(0);
                // Attempts drop only on wrong presses; the third mistake hides the panel.
                if ((--blockPanelAttemps) == 0)
                {
                    gameObject.SetActive(false);
                    closeUnlockPanel();
                }
            }
            // The audio source plays on every key press, right or wrong.
            audioSource.Play();
        }

        public void closeUnlockPanel()
        {
        }

        public void updateQuestionBlockModal(int[] pass)
        {
            for (int i = 0; i < 3; i++)
            {
                // Uses the "numbers" group of MultilanguageStrings, indexed by the digit, and puts
                // a comma after the first two words.
                modalLockPassTexts[i].text = MultilanguageStrings.instance.getText("numbers", pass[i]) + ((i < 2) ? ",": "");
            }
        }

        /// <summary>
        /// Index 0 resets every word to white; index n colours word n-1 yellow.
        /// </summary>
        public void showSuccessPassBlockModal(short index)
        {
            if (index == 0)
            {
                foreach (TextMeshProUGUI text in modalLockPassTexts)
                {
                    text.color = Helpers.Tools.hexToColor("#FFFFFF");
                }
            }
            else
            {
                modalLockPassTexts[index - 1].color = Helpers.Tools.hexToColor("#FFD83A");
            }
        }

        /// <summary>
        /// Holds one callback; each call replaces the previous one.
        /// </summary>
        public void addCompleteCallback(ParentalControlCallback onUnlockControlCallback)
        {
            this.onUnlockControlCallback = onUnlockControlCallback;
        }

        public delegate void ParentalControlCallback();
    }
}
