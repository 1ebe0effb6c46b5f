using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives the answers of the phone's mail and CD-key service, sent by name to this object:
/// OnMailCountChanged with the unread count (to the game's SDKCallback), OnCDKey with a key's
/// answer (to the callbacks of getCDKey, in the order they asked).
/// </summary>
public class GMGSDKCallback : MonoBehaviour
{
    public const string ObjectName = "GMGSDKCallback";

    internal static readonly Queue<Action<string, List<GRewardItem>>> cdkeyCallbacks = new Queue<Action<string, List<GRewardItem>>>();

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
