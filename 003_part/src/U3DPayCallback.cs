using System;
using UnityEngine;

/// <summary>
/// Receives one answer of the phone's store, sent by name to this object: OnSuccess with the
/// product's data, or OnFail with "id|message". The object goes away after the answer.
/// </summary>
public class U3DPayCallback : MonoBehaviour
{
    public Action<string> OnSuccessEvt;
    public Action<string, string> OnFailEvt;

    void OnSuccess(string data)
    {
        Destroy(gameObject);
        if (OnSuccessEvt != null)
            OnSuccessEvt(data);
    }

    void OnFail(string data)
    {
        Destroy(gameObject);
        int bar = data.IndexOf('|');
        if (OnFailEvt != null)
            OnFailEvt(bar < 0 ? data : data.Substring(0, bar), bar < 0 ? string.Empty : data.Substring(bar + 1));
    }
}
