/*
 * Rebuilds the daily mission list whenever the panel is enabled or Refresh is called. It destroys
 * the old rows under Grid, then adds one MissionItem per RandomMissionManager daily mission and
 * sets it up through DailyRandomMissin.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>每日任务面板: one DailyRandomMissin row per mission of the day.</summary>
public class MarketDailyMissionsPanel : MonoBehaviour
{
    public GameObject Grid;
    public GameObject MissionItem;

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (Grid == null || RandomMissionManager.instance == null) return;
        for (int i = Grid.transform.childCount - 1; i >= 0; i--) Destroy(Grid.transform.GetChild(i).gameObject);
        List<RandomMission> missions = RandomMissionManager.instance.dailyMissionDatas;
        for (int i = 0; i < missions.Count; i++)
        {
            GameObject row = NGUITools.AddChild(Grid, MissionItem);
            // Rows are named by their position in the list.
            row.name = "Mission" + i;
            row.GetComponent<DailyRandomMissin>().SetUp(missions[i]);
        }
        UIGrid grid = Grid.GetComponent<UIGrid>();
        // The UIGrid is optional here; without it the rows are left where AddChild put them.
        if (grid != null) grid.Reposition();
    }
}
