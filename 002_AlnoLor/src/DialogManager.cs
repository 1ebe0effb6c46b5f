using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The dialog queue: a dialog asked to open while another one is up waits here, first in first out,
/// until the UI manager opens it. AnyQueuedDialogs tells the screens that another dialog is still
/// to come, so that they keep the HUD out of the way and take no gestures.
/// </summary>
public class DialogManager : MonoBehaviour
{
    public static DialogManager Instance;

    private readonly Queue<KeyValuePair<SVDialog, Action<GameObject>>> queuedDialogs = new Queue<KeyValuePair<SVDialog, Action<GameObject>>>();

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

    /// <summary>Queues a dialog view; onOpened gets the opened dialog.</summary>
    public void PushDialog(SVDialog dialogPrefab, Action<GameObject> onOpened)
    {
        queuedDialogs.Enqueue(new KeyValuePair<SVDialog, Action<GameObject>>(dialogPrefab, onOpened));
    }

    /// <summary>Takes the dialog that has waited longest off the queue.</summary>
    public KeyValuePair<SVDialog, Action<GameObject>> PopDialog()
    {
        return queuedDialogs.Dequeue();
    }

    public void ClearQueuedDialogs()
    {
        queuedDialogs.Clear();
    }

    public bool AnyQueuedDialogs()
    {
        return queuedDialogs.Count > 0;
    }
}
