/*
 * Keeps the build panel's red-dot flags in a static jagged array, with one row per BuildTitle and
 * one 0/1 slot per secondary tab, and persists them to PlayerPrefs as text. Market notifications
 * set flags through Active and UI code clears them through Clicked. Both save the flags and fire
 * BuildRedPointEvent, which each live manager answers by re-evaluating its single summary dot in
 * Initialized. Awake sizes the Theme row from the shelf-type list and loads the saved flags, so
 * the static checks depend on it having run.
 */
using System.Collections.Generic;
using System.Text;
using LTNet;
using UnityEngine;

public delegate void MarketBuildRedPointEvent();

/// <summary>
/// 建设面板红点提示管理类
/// </summary>
public class MarketBuildRedPointMgr : MonoBehaviour
{
    public UISprite redPoint;
    #region 红点数据接口
    public static string BuildRedPointRecord = "BuildRedPointRecord";
    //每个一级标签(BuildTitle)一行，按二级标签页做红点提示；扩张无二级标签页
    static int[][] redPointData = new int[][] { new int[1], new int[4], new int[7], new int[5] };

    public static MarketBuildRedPointEvent BuildRedPointEvent;

    public static bool Clicked(BuildTitle title, int index)
    {
        // Returns true only when the flag was actually set, so callers can tell whether a dot was
        // cleared.
        if (redPointData[(int)title][index] == 0)
        {
            return false;
        }
        //消除
        redPointData[(int)title][index] = 0;
        Save();
        if(BuildRedPointEvent != null)
        {
            BuildRedPointEvent();
        }
        return true;
    }
    #endregion

    #region 监听接口
    public void Awake()
    {
        int themeLength = MarketConfManager.instance.marketShelfType.Count;
        // The Theme row is rebuilt with one slot per shelf type before loading, so saved flags are
        // read into a row sized to the current shelf types.
        redPointData[(int)BuildTitle.Theme] = new int[themeLength];
        for (int i = 0; i < redPointData[(int)BuildTitle.Theme].Length; i++)
        {
            redPointData[(int)BuildTitle.Theme][i] = 0;
        }
        ParseRedPointData();

        MarketNotifications.MarketPriseLevel += OnPriseLevelUp;
        MarketNotifications.MarketLevelUp += OnMarketLevelUp;
        MarketNotifications.MarketDecorateInBox += OnDecorateIntoBox;
        MarketNotifications.MarketShelfDecorateInBox += OnThemeShelfIntoBox;
        // Subscribing Initialized to the static event makes every manager instance refresh its dot
        // whenever any flag changes.
        BuildRedPointEvent += Initialized;
    }

    public void OnDestroy()
    {
        MarketNotifications.MarketPriseLevel -= OnPriseLevelUp;
        MarketNotifications.MarketLevelUp -= OnMarketLevelUp;
        MarketNotifications.MarketDecorateInBox -= OnDecorateIntoBox;
        MarketNotifications.MarketShelfDecorateInBox -= OnThemeShelfIntoBox;
        BuildRedPointEvent -= Initialized;
    }
    public void Start()
    {
        Initialized();
    }

    public static bool CheckActive(BuildTitle title, int index)
    {
        return (redPointData[(int)title][index] == 1);
    }

    public static bool CheckActive(BuildTitle title)
    {
        foreach (int value in redPointData[(int)title])
        {
            if (value == 1)
            {
                return true;
            }
        }
        return false;
    }

    //写提示数据
    public void OnDecorateIntoBox(MarketDecorateConf conf)
    {
        // Decoration kinds 0 to 3 set the Box slot with the same number; any other kind sets
        // nothing.
        if (conf.kind == 0)
        {
            Active(BuildTitle.Box, 0);
        }
        if (conf.kind == 1)
        {
            Active(BuildTitle.Box, 1);
        }
        if (conf.kind == 3)
        {
            Active(BuildTitle.Box, 3);
        }
        if (conf.kind == 2)
        {
            Active(BuildTitle.Box, 2);
        }
    }

    //写提示数据(新主题)
    public void OnThemeShelfIntoBox(MarketShelveDecorateConf conf)
    {
        Active(BuildTitle.Box, 4);
    }

    public void OnMarketLevelUp(MarketLevel level)
    {
        Initialized();
    }
    public void OnPriseLevelUp(int level)
    {
        // A shelf type's Theme slot lights only when the current prestige level equals its unlock
        // level exactly, so it lights on the level-up that unlocks it.
        List<string> shelfType = MarketConfManager.instance.marketShelfType;
        for (int i = 0; i < shelfType.Count; i++)
        {
            int unlockLevel = MarketConfManager.instance.marketShelfUnlockLevel[shelfType[i]];
            int lIndex = i;
            if (DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel == unlockLevel)
            {
                Active(BuildTitle.Theme, lIndex);
            }
        }
        // Separately, the summary dot turns on once the prestige level reaches the requirement of
        // the next market level. This sets no flag.
        MarkeLevelConf next = MarketConfManager.instance.GetMarketLevelConf((MarketLevel)(int)(DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel + 1));
        if (next != null && DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel >= next.priseLevel)
        {
            redPoint.gameObject.SetActive(true);
        }
    }

    public void Active(BuildTitle title, int index)
    {
        // Repeated activations are ignored, so the event and the save happen only when a flag
        // changes from 0 to 1.
        if (redPointData[(int)title][index] == 1)
        {
            return;
        }
        redPointData[(int)title][index] = 1;
        if (BuildRedPointEvent != null)
        {
            BuildRedPointEvent();
        }
        Save();
    }

    public void Initialized()
    {
        //只要有1个提示都要显示
        foreach (int[] values in redPointData)
        {
            // Any set flag shows the dot. With no flag set, the dot still shows when the prestige
            // level exceeds the next market level's requirement, and it is hidden only otherwise.
            foreach (int val in values)
            {
                if (val == 1)
                {
                    redPoint.gameObject.SetActive(true);
                    return;
                }
            }
        }

        MarkeLevelConf next = MarketConfManager.instance.GetMarketLevelConf((MarketLevel)(int)(DalsaVan.Singleton<SuperMarketMgr>.Instance.mMarketLevel + 1));
        if (next != null && DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel > next.priseLevel)
        {
            redPoint.gameObject.SetActive(true);
            return;
        }

        redPoint.gameObject.SetActive(false);

    }
    #endregion

    #region 红点数据操作
    public static string SerializeRedPointData()
    {
        // Rows are joined with '|' and values with ','. For example, rows {0} and {1,0} give
        // "0|1,0".
        StringBuilder resultBuilder = new StringBuilder();
        foreach (int[] values in redPointData)
        {
            foreach (int val in values)
            {
                resultBuilder.Append(val + ",");
            }
            resultBuilder.Remove(resultBuilder.Length - 1, 1);
            resultBuilder.Append("|");
        }
        resultBuilder.Remove(resultBuilder.Length - 1, 1);
        return resultBuilder.ToString();
    }


    public static void ParseRedPointData()
    {
        // Missing or empty data leaves the current flags as they are. Otherwise the value at row
        // i, position j in the text is parsed into the same slot of the array.
        string data = PlayerPrefs.GetString(BuildRedPointRecord, string.Empty);
        if (!string.IsNullOrEmpty(data))
        {
            string[] split = data.Split('|');
            for (int i = 0; i < split.Length; i++)
            {
                string[] values = split[i].Split(',');

                for (int j = 0; j < values.Length; j++)
                {
                    redPointData[i][j] = int.Parse(values[j]);
                }
            }
        }
    }

    public static void Save()
    {
        string data = SerializeRedPointData();
        PlayerPrefs.SetString(BuildRedPointRecord, data);
        PlayerPrefs.Save();
    }
    #endregion
}
