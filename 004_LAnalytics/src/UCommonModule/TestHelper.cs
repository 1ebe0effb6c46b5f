namespace UCommonModule
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Stands in for a module's call while testing without a device: logs the method, platform and
    /// parameters and answers with the parameters as JSON.
    /// </summary>
    public static class TestHelper
    {
        public static void invoke(string method, string plat, Dictionary<string, string> param, Action<string> callback)
        {
            string json = Json.Serialize(param);
            Debug.Log("TestHelper " + method + " [" + plat + "] " + json);
            if (callback != null)
                callback(json);
        }
    }
}
