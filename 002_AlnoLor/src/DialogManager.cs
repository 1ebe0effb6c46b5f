using UnityEngine;

/// <summary>
/// Tells the screens whether dialogs are open or waiting to open. The dialogs themselves are opened,
/// queued and closed by SVUIManager; a dialog queued there waits only while another is open, so
/// an open dialog is the sign of both.
/// </summary>
public class DialogManager : MonoBehaviour
{
    public static DialogManager Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public bool AnyQueuedDialogs()
    {
        return SVUIManager.Instance.AnyOpenDialogs();
    }
}
