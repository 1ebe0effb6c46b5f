using System;
using System.Collections.Generic;

namespace LT.Zdk
{
    /// <summary>
    /// The phone's local reminders: each one set is kept with its title, text and time, under the id
    /// Schedule gives. Off (needLocalNotifications false), nothing is set and the id is -1.
    /// </summary>
    public static class LTLocalNotifications
    {
        public static bool needLocalNotifications = true;

        public class Notification
        {
            public int id;
            public string title;
            public string message;
            public DateTime time;
        }

        public static readonly List<Notification> scheduled = new List<Notification>();

        static int lastId;

        public static int Schedule(string title, string message, DateTime time)
        {
            if (!needLocalNotifications)
                return -1;
            Notification n = new Notification();
            n.id = ++lastId;
            n.title = title;
            n.message = message;
            n.time = time;
            scheduled.Add(n);
            return n.id;
        }
    }
}
