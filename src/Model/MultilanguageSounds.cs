/*
 * Loads localized audio clips named in a JSON resource. The Game folder is preferred over Model,
 * and clips come from the same root. At construction every group, language and path combination is
 * loaded into a three-dimensional AudioClip array. getSound finds a group by name and indexes it
 * with MultilanguageManager's current language and a path index.
 */
using UnityEngine;

[System.Serializable]
public class MultilanguageSoundJsonFrame
{
    public string name;
    public GroupSoundsJsonArray[] groupSounds;
}

[System.Serializable]
public class GroupSoundsJsonArray
{
    public string nameID;
    /// <summary>
    /// Each entry is either one clip name used for every language, or '|'-separated names with one
    /// per language in the order of languages.
    /// </summary>
    public string[] paths;
}

namespace Model
{
    public class MultilanguageSounds : MonoBehaviour
    {
        public const int AUDIO_INST_CORRECT = 0;
        public const int AUDIO_INST_TRY_AGAIN = 1;
        public const int AUDIO_INST_WELCOME = 2;
        public const  string PATH = "MultilangSounds/";

        /// <summary>
        /// The order gives the language dimension of sounds and must match MultilanguageManager's
        /// indices; a language index of 2 or more is out of range here.
        /// </summary>
        readonly string[] languages = { "ENG", "SPA" };

        private TextAsset dataText;
        private MultilanguageSoundJsonFrame json;
        private AudioClip[,,] sounds;
        private string[] hashKeys;
        public static MultilanguageSounds instance;

        /// <summary>
        /// Root folder whose JSON was loaded; clip paths are built as sourcePath + PATH + language
        /// + "/" + name.
        /// </summary>
        string sourcePath;

        public MultilanguageSounds()
        {
            sourcePath = "Game/";
            dataText = Resources.Load("Game/multilanguage-sounds") as TextAsset;
            if (dataText == null)
            {
                sourcePath = "Model/";
                dataText = Resources.Load("Model/multilanguage-sounds") as TextAsset;
            }
            json = JsonUtility.FromJson<MultilanguageSoundJsonFrame>(dataText.text);
            hashKeys = new string[json.groupSounds.Length];
            loadSounds();
        }

        public static void Init()
        {
            if (instance == null)
            {
                instance = new MultilanguageSounds();
            }
        }

        /// <summary>
        /// The third dimension is sized to the longest paths list, so groups with fewer paths leave
        /// null clips at the end. Example: "hi|hola" with j=1 from Game loads
        /// "Game/MultilangSounds/SPA/hola".
        /// </summary>
        public void loadSounds()
        {
            int maxPaths = 0;
            for (int i = 0; i < json.groupSounds.Length; i++)
            {
                if (json.groupSounds[i].paths.Length > maxPaths)
                    maxPaths = json.groupSounds[i].paths.Length;
            }
            sounds = new AudioClip[json.groupSounds.Length, languages.Length, maxPaths];
            for (int i = 0; i < json.groupSounds.Length; i++)
            {
                hashKeys[i] = json.groupSounds[i].nameID;
                for (int j = 0; j < languages.Length; j++)
                {
                    for (int k = 0; k < json.groupSounds[i].paths.Length; k++)
                    {
                        if (json.groupSounds[i].paths[k].Split(new char[] { '|' }).Length == 1)
                        {

                            sounds[i, j, k] = Resources.Load(sourcePath + PATH + languages[j] + "/" + json.groupSounds[i].paths[k], typeof(AudioClip)) as AudioClip;

                        }
                        else
                        {
                            sounds[i, j, k] = Resources.Load(sourcePath + PATH + languages[j] + "/" + json.groupSounds[i].paths[k].Split(new char[] { '|' })[j], typeof(AudioClip)) as AudioClip;
                        }
                    }
                }
            }
        }

        public void print()
        {
            Debug.Log(dataText.ToString());
        }

        public AudioClip getSound(string name, int index)
        {
            // getGroupID returns -1 for an unknown name, which makes this index throw.
            return sounds[getGroupID(name), MultilanguageManager.instance.language(), index];
        }

        int getGroupID(string name)
        {
            int value = -1;
            for (int i = 0; i < hashKeys.Length; i++)
            {
                if (string.Compare(hashKeys[i], name) == 0)
                {
                    value = i;
                    break;
                }
            }
            return value;
        }

    }
}
