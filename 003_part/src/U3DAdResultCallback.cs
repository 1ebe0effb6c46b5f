using System;
using UnityEngine;

/// <summary>
/// Receives the phone's ad SDK's answers, sent by name to this object: OnResult with
/// "result,type,reason,time" (result 1 when the ad or video played to the end).
/// </summary>
public class U3DAdResultCallback : MonoBehaviour
{
    public Action<bool, PushType, AdPlayResultCode, float> OnResultEvt;

    void OnResult(string data)
    {
        string[] parts = data.Split(',');
        if (OnResultEvt != null)
            OnResultEvt(parts[0] == "1", (PushType)int.Parse(parts[1]), (AdPlayResultCode)int.Parse(parts[2]),
                float.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture));
    }
}
