using System;
using UnityEngine;

/// <summary>Receives one string answer of the phone, sent by name to this object as OnResult.</summary>
public class OnStringResult : MonoBehaviour
{
    public Action<string> callback;

    void OnResult(string result)
    {
        if (callback != null)
            callback(result);
    }
}
