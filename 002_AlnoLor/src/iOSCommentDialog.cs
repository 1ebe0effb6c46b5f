/*
 * Dialog whose OK handler only invokes onOK. Closing invokes onCancle and then closes the dialog
 * through SVUIManager, and either callback may be unset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class iOSCommentDialog : MonoBehaviour
{

    public Action onOK;
    public Action onCancle;

    // Use this for initialization
    void Start()
    {

    }

    private void OnOK()
    {
        if (onOK != null)
        {
            onOK();
        }
        
    }

    private void OnClose()
    {
        if (onCancle != null)
        {
            onCancle();
        }
        SVUIManager.Instance.CloseDialog(gameObject);
    }
}
