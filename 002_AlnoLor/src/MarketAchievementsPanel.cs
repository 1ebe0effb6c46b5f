/*
 * Rebuilds the achievement list each time the panel is enabled. It destroys every row under Grid
 * and adds one MissionItem copy per MarketConfManager mission, set up through its
 * MarketAchievementItem. UIGrid then lays the rows out.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>成就任务面板: one MarketAchievementItem row per achievement.</summary>
public class MarketAchievementsPanel : MonoBehaviour
{
    public GameObject Grid;
    public GameObject MissionItem;

    void OnEnable()
    {
        // Without a grid or a loaded config, the previous rows stay as they were.
        if (Grid == null || MarketConfManager.instance == null) return;
        for (int i = Grid.transform.childCount - 1; i >= 0; i--) Destroy(Grid.transform.GetChild(i).gameObject);
        List<MarketMission> missions = MarketConfManager.instance.marketMisssionList;
        for (int i = 0; i < missions.Count; i++)
        {
            GameObject row = NGUITools.AddChild(Grid, MissionItem);
            row.name = "Mission" + missions[i].id;
            row.GetComponent<MarketAchievementItem>().SetUp(missions[i]);
        }
        Grid.GetComponent<UIGrid>().Reposition();
    }
}
