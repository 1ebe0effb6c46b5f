using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>The dialog that tells the player a lost purchase was given.</summary>
public class RecoverOrderDialog : MonoBehaviour
{
    public UILabel title;
    public UILabel orderName;
    public UILabel orderAmount;

    void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false);
    }
}
