/*
 * Builds the month-card reward calendar once per dialog instance: one row of seven cells per week
 * between the manager's start and end dates. After building, it scrolls to the row containing
 * today. Server-time mode waits for a successful heartbeat before building, and local-time mode
 * builds at once. Awake publishes the static instance that the cells read for their drag target
 * and clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonthCardRrwardDialog : MonoBehaviour
{

    public static MonthCardRrwardDialog instance;
    public UIGrid grid;
    public GameObject MonthCardRewardCellPrefab;
    public GameObject GridListLinePrefab;
    public UIDraggablePanel dragPanel;
    public GameObject DragHitZone;
    bool isInit = false;
    /// <summary>
    /// Chooses local time over server time for both the dialog and its cells.
    /// </summary>
    [HideInInspector]
    public bool localTime = true;

    /// <summary>
    /// Built only on the first enable; later enables just log the page view. A failed heartbeat
    /// leaves isInit false, so the next enable retries.
    /// </summary>
    public void OnEnable()
    {
        if (!isInit)
        {
            if (localTime)
            {
                Init();
            }else
            {
                CustomRequest.Instance.HeartBeat((state, msg, resultStr) =>
                {
                    if (state == 1)
                    {
                        int resultStatus = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
                        if (resultStatus == 1)
                        {
                            Init();
                        }
                    }
                });
            }

        }
        LogAnalyticsManager.instance.SendShowPageLog(1030, false);
    }

    private DateTime curTime
    {
        get
        {
            if (!localTime)
            {
                return SVTime.getServerTime();
            }
            else
            {
                return SVTime.getLocalTime();
            }
        }

    }
    void Awake()
    {
        instance = this;
    }
    void Init()
    {

        isInit = true;
        // Rows are filled seven days at a time, so the last row can run past endDate to complete
        // its week.
        DateTime startDate = MonthCardRewardManager.getShowStartDate(curTime);
        DateTime endDate = MonthCardRewardManager.getShowEndDate(curTime);
        int line = -1;
        int maxLine = -1;

        for (DateTime date = startDate; date.Date <= endDate.Date; )
        {
            maxLine++;
            GameObject newLine = GameObject.Instantiate(GridListLinePrefab);
            newLine.SetActive(true);
            newLine.transform.parent = GridListLinePrefab.transform.parent;
            newLine.transform.localPosition = Vector3.back * 10;
            newLine.transform.localScale = Vector3.one;
            UIGrid parent = newLine.transform.GetComponentsInChildren<UIGrid>(true)[0];


            for (int i = 0; i < 7; i++)
            {
                if (date.Date == curTime.Date)
                {
                    // Records the index of the row containing today, for the scroll below.
                    line = maxLine;
                }
                createOneItem(date, parent);
                date = date.AddDays(1);
            }
            parent.GetComponent<UIGrid>().Reposition();
        }
        GridListLinePrefab.transform.parent.GetComponent<UIGrid>().Reposition();

        // Waits 0.1 seconds so the grids have laid out. It returns if the dialog has been
        // destroyed, then scrolls vertically to line/maxLine, e.g. today in row 2 of rows 0 to 4
        // gives 0.5. With a single row maxLine is 0 and no scroll is applied.
        CoroutineHelper.StartYieldWaitSecondsCallback(0.1f, () =>
        {
            if(GridListLinePrefab == null)
            {
                return;
            }
            dragPanel.Drag();
            UIDraggablePanel panel = GridListLinePrefab.transform.parent.parent.GetComponent<UIDraggablePanel>();
            if (maxLine > 0)
            {
                panel.SetDragAmount(0, (line * 1.0f) / maxLine, false);
            }

        });
        
        grid.Reposition();

    }

    IEnumerator WaitFrameEndCall(Action call)
    {
        yield return new WaitForEndOfFrame();
        call();
    }

    void createOneItem(DateTime date, UIGrid cellParent)
    {
        GameObject go = GameObject.Instantiate(MonthCardRewardCellPrefab);
        // Each cell is named by its date, e.g. "2000-01-31".
        go.name = date.ToString("yyyy-MM-dd");
        go.transform.parent = cellParent.transform;
        go.transform.localPosition = Vector3.back * 10;
        go.transform.localScale = Vector3.one;
        var cell = go.GetComponent<MonthCardRewardItemCell>();
        cell.setUp(date);
    }
    public void OnCloseButtonClicked()
    {
        SVUIManager.Instance.CloseDialog(this.gameObject);
    }
}
