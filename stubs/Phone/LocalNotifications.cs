// Stand-in for the phone's local notifications, com.lt.zdk.LocalNotifications: keeps each reminder
// it is given in Scheduled (by id, a later one with the same id replacing it, as the phone's alarm
// would) and logs it as "LocalNotifications <id> <time> <title>: <message>"; it shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.lt.zdk
{
    public class LocalNotifications
    {
        public static readonly SortedDictionary<int, string> Scheduled = new SortedDictionary<int, string>();

        public static void schedule(int id, string title, string message, long triggerAtMillis)
        {
            string text = DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") + " " + title + ": " + message;
            Scheduled[id] = text;
            Debug.Log("LocalNotifications " + id + " " + text);
        }
    }
}
