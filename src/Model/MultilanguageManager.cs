/*
 * Loads localized text from an XML resource, preferring the Game path over the Model path, into
 * one dictionary per <language> element. It picks the active language index from PlayerPrefs or
 * the system language and pushes the matching strings to registered MultilanguageText components.
 * changeLanguage stores the new index and re-applies text to every registered component. The
 * static Init runs once and creates its own GameObject if no instance exists yet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Linq;

namespace Model
{
    public class MultilanguageManager : MonoBehaviour
    {
        /// <summary>
        /// Holds only English, so when these defaults are used system-language detection never
        /// matches and index 0 is chosen.
        /// </summary>
        public static readonly int[] DEFAULT_LANGS = { (int)SystemLanguage.English };
        public const int ENG = 0;
        public const int SPA = 1;
        public const int POR = 2;
        /// <summary>
        /// langs[i] is the SystemLanguage value for data[i]; index 0 is the fallback and is never
        /// matched by detection.
        /// </summary>
        public int[] langs;

        private const string DEFAULT_MODEL_PATH = "Model/multilanguage-text.xml";
        private const string DEFAULT_GAME_PATH = "Game/multilanguage-text.xml";

        public static MultilanguageManager instance = null;

        /// <summary>
        /// Index into both langs and data; getText and addMultilanguageText use it directly.
        /// </summary>
        private int LANG;
        public const string LANG_KEY = "LENGUAGE";
        private Dictionary<string, string>[] data;
        public List<MultilanguageText> multilanguageTexts = new List<MultilanguageText>();

        static bool initFlag = false;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                Init(langs);
            }
            else
            {
                Destroy(gameObject);
            }

            // Runs for the surviving instance, so the manager and its loaded data persist across
            // scenes.
            DontDestroyOnLoad(gameObject);
        }
        /// <summary>
        /// Runs once per process. It creates its own object if no instance exists yet, then sets
        /// langs (DEFAULT_LANGS when null) and loads data.
        /// </summary>
        public static void Init(int[] langs = null)
        {
            // Later calls, including ones with different langs, are ignored once the flag is set.
            if (initFlag)
                return;
            initFlag = true;

            if (instance == null)
            {
                GameObject myGO = new GameObject();
                myGO.name = "[MultilanguageText]";
                instance = myGO.AddComponent<MultilanguageManager>();
            }
            instance.langs = langs != null ? langs : DEFAULT_LANGS;
            instance.loadLenguagePreference();
            instance.loadData();
        }

        /// <summary>
        /// A saved preference wins. Otherwise detection scans langs from index 1 and saves the
        /// result, so it only runs until a value is stored. Example: langs {English, Spanish,
        /// Portuguese} on a Spanish system gives LANG 1.
        /// </summary>
        public void loadLenguagePreference()
        {
            if (PlayerPrefs.HasKey(LANG_KEY))
            {
                LANG = PlayerPrefs.GetInt(LANG_KEY);
            }
            else
            {
                LANG = 0;
                for (int i = 1; i < langs.Length; i++)
                {
                    if ((int)Application.systemLanguage == langs[i])
                    {
                        LANG = i;
                        break;
                    }
                }
                PlayerPrefs.SetInt(LANG_KEY, LANG);
            }
        }

        public void loadData()
        {
            // Resources.Load takes paths without the extension, hence the Replace.
            TextAsset datatextAsset = Resources.Load<TextAsset>(DEFAULT_GAME_PATH.Replace(".xml", ""));
            if (datatextAsset == null)
            {
                datatextAsset = Resources.Load<TextAsset>(DEFAULT_MODEL_PATH.Replace(".xml", ""));
            }
            // Expects a <languages> root with <language> children, each holding one element per
            // text ID.
            XDocument xmlDocument = XDocument.Parse(datatextAsset.text);
            IEnumerable<XElement> languages = from items
                                              in xmlDocument.Element("languages").Elements("language")
                                              select items;
            // data follows the document order of the <language> elements, which must line up with
            // the order of langs.
            data = new Dictionary<string, string>[languages.Count()];
            int i = 0;
            foreach (XElement lang in languages)
            {
                data[i] = new Dictionary<string, string>();
                IEnumerable<XElement> texts = from items
                                              in lang.Elements()
                                              select items;
                foreach (XElement text in texts)
                {
                    // Each element name is the key and its text the value; a repeated name within
                    // one language makes Dictionary.Add throw.
                    data[i].Add(text.Name.ToString(), text.Value) ;
                }
                i++;
            }
        }

        /// <summary>
        /// Applies the current text at once and registers the component for later language changes;
        /// an unknown nameID throws KeyNotFoundException.
        /// </summary>
        public void addMultilanguageText(MultilanguageText mt)
        {
            mt.updateText(data[LANG][mt.nameID]); 	
			multilanguageTexts.Add(mt);
        }

        public void removeMultilanguageText(MultilanguageText mt)
        {
            multilanguageTexts.Remove(mt);
        }

        /// <summary>
        /// lang must be a valid index into data, since it is stored and then used to index it for
        /// every registered text.
        /// </summary>
        public void changeLanguage(int lang)
        {
            PlayerPrefs.SetInt(LANG_KEY, lang);
            LANG = lang;

            foreach( MultilanguageText mt in multilanguageTexts)
            {
                mt.updateText(data[LANG][mt.nameID]);
            }
        }

        public int language()
        {
            return LANG;
        }

        public string getText(string nameID)
        {
            return data[LANG][nameID];
        }

    }
}
