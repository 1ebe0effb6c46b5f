using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The GameObject named "GMGSDK" that the phone's SDK calls back: the store reports there, as it
/// starts, its orders paid and not yet delivered (OnMissOrder, a JSON object of charge id to count);
/// the mail and CD-key service answers there too: OnMailCountChanged with the unread count (to the
/// game's SDKCallback), OnCDKey with a key's answer (to the callbacks of getCDKey, in the order they asked).
/// </summary>
public class GMGSDKCallback : MonoBehaviour
{
    public const string ObjectName = "GMGSDK";

    internal static readonly Queue<Action<string, List<GRewardItem>>> cdkeyCallbacks = new Queue<Action<string, List<GRewardItem>>>();

    void OnMissOrder(string orders)
    {
        GMGSDK.RaiseMissOrder(orders);
    }

    void OnMailCountChanged(string count)
    {
        if (GMGSDK.callback != null)
            GMGSDK.callback.OnMailCountChanged(int.Parse(count));
    }

    void OnCDKey(string message)
    {
        Action<string, List<GRewardItem>> callback = cdkeyCallbacks.Count > 0 ? cdkeyCallbacks.Dequeue() : null;
        if (callback != null)
            callback(message, null);
    }
}
