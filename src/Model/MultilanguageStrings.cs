/*
 * Reads localized string groups from a JSON resource shaped like the sample below, preferring Game
 * over Model. getText returns one string from a named group in the language MultilanguageManager
 * currently selects.
 */
using UnityEngine;

/*
 {
  "name": "Multilanguage text",
  "laguages": [
    {
      "language": "ENG",
      "stringsGroups": [
        {
          "nameID": "days",
          "strings": [
            "Monday",
            "Tuesday",
            "Wednesday",
            "Thursday",
            "Friday",
            "Saturday",
            "Sunday"
          ]
        }
      ]
    }
  ]
}
    */

[System.Serializable]
public class MultilanguagesStringJsonFrame
{
    public string name;
    /// <summary>
    /// The spelling "laguages" must match the JSON key, because JsonUtility maps keys to field
    /// names.
    /// </summary>
    public LanguageStringJsonFrame[] laguages;
}

[System.Serializable]
public class LanguageStringJsonFrame
{
    public string language;
    public GroupStringsJsonArray[] stringsGroups;
}

[System.Serializable]
public class GroupStringsJsonArray
{
    public string nameID;
    public string[] strings;
}

namespace Model
{
    public class MultilanguageStrings : MonoBehaviour
    {
        private TextAsset dataText;
        public static MultilanguageStrings instance;
        private string[] hashNames;
        private MultilanguagesStringJsonFrame json;
        private LanguageStringJsonFrame textData;

        public MultilanguageStrings()
        {
            dataText = Resources.Load("Game/multilanguage-strings") as TextAsset;
            if (dataText == null)
            {
                dataText = Resources.Load("Model/multilanguage-strings") as TextAsset;
            }
            json = JsonUtility.FromJson<MultilanguagesStringJsonFrame>(dataText.text);
            // The languages array is indexed by MultilanguageManager's language index, so that
            // manager must be initialised first.
            textData = json.laguages[MultilanguageManager.instance.language()];
            // Group names are cached from the construction-time language only, so every language
            // must list its groups in the same order for getGroupID to stay valid after a language
            // change.
            hashNames = new string[textData.stringsGroups.Length];

            for (int i = 0; i < textData.stringsGroups.Length; i++)
            {
                hashNames[i] = textData.stringsGroups[i].nameID;
            }
        }

        public static void Init()
        {
            if (instance == null)
            {
                instance = new MultilanguageStrings();
            }
        }

        public string getText(string name, int index)
        {
            // Re-selects the language on each call, so a language change takes effect without
            // rebuilding.
            textData = json.laguages[MultilanguageManager.instance.language()];
            // An unknown group name gives -1 and throws here, as does an index past the group's
            // strings.
            return textData.stringsGroups[getGroupID(name)].strings[index];
        }

        private int getGroupID(string name)
        {
            int value = -1;
            for (int i = 0; i < hashNames.Length; i++)
            {
                if (string.Compare(hashNames[i], name) == 0)
                {
                    value = i;
                    break;
                }
            }
            return value;
        }

    }
}
