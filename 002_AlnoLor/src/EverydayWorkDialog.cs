/*
 * Builds the daily work dialog. Start hides the template row, clones one row per configured task
 * (skipping some tasks based on platform or build), sets the point progress bar and subscribes to
 * task-done events so the bar updates. OnDestroy removes that handler and resets the HUD tween
 * when no other dialogs are queued. Opening the dialog also sends a page view log.
 */
using UnityEngine;

public class EverydayWorkDialog : MonoBehaviour
{
    public EverydayWorkUIItem WorkItemPrefab;
    public UISlider progress;

    // Use this for initialization
    void OnEnable()
    {
        LogAnalyticsManager.instance.SendShowPageLog((int)PageType.DailyMission);
    }

    void Start()
    {
        WorkItemPrefab.gameObject.SetActive(false);
        InitEverydayWork();
        UpdateWrokReward();
        EverydayWorkManager.instance.OnWorkItemDoneEvent += instance_OnWorkItemDoneEvent;

        HUDTween.RaiseTween(HUDTweenType.disperse);
    }

    public void OnDestroy()
    {
        EverydayWorkManager.instance.OnWorkItemDoneEvent -= instance_OnWorkItemDoneEvent;

        // The HUD is reset only when DialogManager exists and has nothing queued, so a following
        // dialog keeps the dispersed HUD.
        if (DialogManager.Instance != null && !DialogManager.Instance.AnyQueuedDialogs())
        {
            MarketHudTween.RaiseReset(HUDTweenType.disperse);
        }
    }

    void instance_OnWorkItemDoneEvent(EverydayWorkManager.EverydayWorkType obj)
    {
        UpdateWrokReward();
    }

    void UpdateWrokReward()
    {
        progress.sliderValue = EverydayWorkManager.instance.getNormalizedPoint();
    }

    void InitEverydayWork()
    {
        // Called before this pass's SortItem calls.
        EverydayWorkUIItem.ResetSortIndex();

        var list = EverydayWorkManager.instance.configData;
        bool isFbGotFive = false;
        foreach (var item in list.Values)
        {
            if (item.id == (int)EverydayWorkManager.EverydayWorkType.ShareFbServer)
            {
                // isFbGotFive is never set to true in this method, so only the domestic Android
                // flag skips this task.
                if (GameCenter.isAndroidDomestic || isFbGotFive)
                    continue;
            }
            if (item.id == (int)EverydayWorkManager.EverydayWorkType.VisitGlassCounter)
            {
                if (Application.identifier.Equals("com.obbedor.dreammarket") || GoogleSymble.isGoogle)
                    continue;
            }
            // Clones go under the template's parent, the grid that is repositioned after the loop;
            // position and scale are reset because reparenting this way keeps world values.
            var go = GameObject.Instantiate(WorkItemPrefab.gameObject);
            go.transform.parent = WorkItemPrefab.transform.parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.gameObject.SetActive(true);
            go.GetComponent<EverydayWorkUIItem>().Init(item);
            go.GetComponent<EverydayWorkUIItem>().SortItem();
        }
        WorkItemPrefab.transform.parent.GetComponent<UIGrid>().Reposition();
    }

    public void OnClose()
    {
        SVUIManager.Instance.CloseDialog(gameObject, false, false);
    }

}
