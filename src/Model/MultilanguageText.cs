/*
 * Binds a TextMeshPro text to a localized ID: it registers with MultilanguageManager on Start to
 * receive its text, and unregisters on destroy.
 */
using UnityEngine;
using TMPro;

namespace Model
{
    [RequireComponent(typeof(TMP_Text))]
    public class MultilanguageText : MonoBehaviour
    {
        private TMP_Text text;
        public string nameID;

        void Start()
        {
            text = GetComponent<TextMeshProUGUI>();
            if ( text == null )
            {
                text = GetComponent<TextMeshPro>();
            }
			MultilanguageManager.instance.addMultilanguageText(this);
        }

        public void updateText(string text)
        {
            // Turns literal backslash-n sequences from the data into real line breaks.
            text = text.Replace("\\n", "\n");
            this.text.text = text;
        }

        private void OnDestroy()
        {
            MultilanguageManager.instance.removeMultilanguageText(this);
        }

    }
}
