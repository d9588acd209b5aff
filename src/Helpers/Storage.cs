/*
 * Base for the PlayerPrefs stores in this namespace; it holds the key from which each subclass
 * names its saved entries.
 */
using System.Collections.Generic;

namespace Helpers
{
    public class Storage
    {
        static protected List<string> keys = new List<string>();
        protected string key;

        public Storage(string key)
        {
            this.key = key;
        }

        public string getKey()
        {
            return key;
        }
    }
}
