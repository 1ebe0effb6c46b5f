/*
 * Keeps the daily work entry button's tip in step with whether any reward can be claimed. The tip
 * is refreshed in Start and again on each task-done or reward-get event, and OnDestroy removes
 * both handlers. Pressing the button opens the dialog.
 */
using UnityEngine;

public class EverydayWorkDialogEnter : MonoBehaviour
{
    public GameObject Tip;
    // Use this for initialization
    void Start()
    {
        EverydayWorkManager.instance.OnWorkItemDoneEvent += instance_OnWorkItemDoneEvent;
        EverydayWorkManager.instance.OnWorkRewardGetEvent += instance_OnWorkRewardGetEvent;
        UpdateTip();
    }

    void instance_OnWorkRewardGetEvent(int obj)
    {
        UpdateTip();
    }

    void instance_OnWorkItemDoneEvent(EverydayWorkManager.EverydayWorkType obj)
    {
        UpdateTip();
    }

    void UpdateTip()
    {
        // The tip is optional; when it is unassigned, event updates do nothing.
        if (Tip != null)
        {
            if (EverydayWorkManager.instance.isCanRewardGet())
            {
                Tip.SetActive(true);
            }
            else
            {
                Tip.SetActive(false);
            }
        }
    }

    public void OnDestroy()
    {
        EverydayWorkManager.instance.OnWorkItemDoneEvent -= instance_OnWorkItemDoneEvent;
        EverydayWorkManager.instance.OnWorkRewardGetEvent -= instance_OnWorkRewardGetEvent;
    }

    public void OnEverydayWork()
    {
        EverydayWorkManager.ShowDialog();
    }

}
