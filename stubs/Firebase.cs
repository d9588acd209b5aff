// Stand-in for the Firebase Remote Config server and client (Firebase.RemoteConfig). A fetch
// completes with Success and brings the values the host set as the server's (none by default).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        static Dictionary<string, string> fetched = new Dictionary<string, string>();
        static Dictionary<string, string> active = new Dictionary<string, string>();

        /// <summary>For the host: the values the server holds.</summary>
        public static readonly Dictionary<string, string> serverValues = new Dictionary<string, string>();

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            foreach (var pair in values) defaults[pair.Key] = pair.Value;
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            fetched = new Dictionary<string, string>(serverValues);
            Info.LastFetchStatus = LastFetchStatus.Success;
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            active = fetched;
            return true;
        }

        /// <summary>The activated value, else the default.</summary>
        public static ConfigValue GetValue(string key)
            => new ConfigValue { StringValue = active.TryGetValue(key, out string v) ? v : defaults.TryGetValue(key, out object d) ? d?.ToString() : "" };

        /// <summary>For the host: forget fetched, activated and default values.</summary>
        public static void Reset()
        {
            defaults.Clear();
            fetched = new Dictionary<string, string>();
            active = new Dictionary<string, string>();
            serverValues.Clear();
            Info = new ConfigInfo();
        }
    }
}
