// Stand-in for the phone's analytics, com.games.gp.sdks.applog.AppLog: keeps every event it is sent
// in Events (a test reads them there) and writes it to the log, instead of uploading it.
using System.Collections.Generic;

namespace com.games.gp.sdks.applog
{
    public class AppLog
    {
        public static readonly List<KeyValuePair<string, string>> Events = new List<KeyValuePair<string, string>>();

        public static void reportGameLog(string key, string value)
        {
            Events.Add(new KeyValuePair<string, string>(key, value));
            UnityEngine.Debug.Log("AppLog " + key + " " + value);
        }
    }
}
