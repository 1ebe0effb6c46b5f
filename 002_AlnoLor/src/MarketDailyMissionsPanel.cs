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
        foreach (RandomMission mission in RandomMissionManager.instance.dailyMissionDatas)
        {
            NGUITools.AddChild(Grid, MissionItem).GetComponent<DailyRandomMissin>().SetUp(mission);
        }
        UIGrid grid = Grid.GetComponent<UIGrid>();
        if (grid != null) grid.Reposition();
    }
}
