using System;
using System.Collections.Generic;
using UnityEngine;

namespace LT.Zdk
{
    /// <summary>
    /// The phone's local reminders: each one set goes to the phone (com.lt.zdk.LocalNotifications)
    /// and is kept here with its title, text and time, under the id Schedule gives. Ids go on from
    /// the last one given, kept in PlayerPrefs, so they stay unique across launches. Off
    /// (needLocalNotifications false), nothing is set and the id is -1.
    /// </summary>
    public static class LTLocalNotifications
    {
        public static bool needLocalNotifications = true;

        const string LastIdKey = "LTLocalNotifications_LastId";

        public class Notification
        {
            public int id;
            public string title;
            public string message;
            public DateTime time;
        }

        public static readonly List<Notification> scheduled = new List<Notification>();

        static AndroidJavaClass mJava;

        public static int Schedule(string title, string message, DateTime time)
        {
            if (!needLocalNotifications)
                return -1;
            Notification n = new Notification();
            n.id = PlayerPrefs.GetInt(LastIdKey, 0) + 1;
            PlayerPrefs.SetInt(LastIdKey, n.id);
            PlayerPrefs.Save();
            n.title = title;
            n.message = message;
            n.time = time;
            scheduled.Add(n);
            if (mJava == null)
                mJava = new AndroidJavaClass("com.lt.zdk.LocalNotifications");
            mJava.CallStatic("schedule", n.id, title, message, new DateTimeOffset(time).ToUnixTimeMilliseconds());
            return n.id;
        }
    }
}
