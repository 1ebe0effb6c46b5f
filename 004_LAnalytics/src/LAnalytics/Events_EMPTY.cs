/*
 * Editor-side analytics sink that prints each event to the Unity console and hands it on through
 * TestHelper.invoke.
 */
namespace LAnalytics
{
    using UCommonModule;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class Events_EMPTY : IEvents
    {
        static Action<string> callBack;
        public void sendGameLogs(string key, string value)
        {
            Debug.Log("发送日志: " + key + ", " + value);

            var param = new Dictionary<string, string>()
            {
                { "event", key },
                { "action", value }
            };
            // Packs key and value as event/action entries, tags the call with the WEB platform
            // name and ignores the reply.
            TestHelper.invoke("log_eventsLog", UPlatType.WEB.ToString(), param, s =>
            {
            });
        }

    }
}
