/*
 * Tracks progress on the market achievement missions held in MarketConfManager's list, and counts
 * rewards ready to claim across main, daily and achievement tasks. Game events call the OnMission*
 * methods. Each one looks up a mission by id and either adds to its completion count or overwrites
 * it. The counts and claim flags are saved and restored through the user blob. Awake registers for
 * that only when MarketConst.MissionOpen is set; otherwise nothing is saved or restored here. Two
 * small data holders for rewards and icon earns follow the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BestHTTP;
using System.Text;
using LitJson;

public class MarketMissionManager : MonoBehaviour, IUserBlobCallbacks2
{
    public static MarketMissionManager instance;

    /// <summary>
    /// Maps a 1-based goods kind to a mission id: kind 1 gives mission 3 and kind 4 gives mission
    /// 1. A kind outside 1..5 throws IndexOutOfRangeException in OnMissionSellGoods.
    /// </summary>
    int[] missionIndex = new int[] { 3, 4, 5, 1, 2 };

    public void Awake()
    {
        instance = this;

        if (MarketConst.MissionOpen)
        {
            SVGameManager.Instance.RegisterComponentForUserBlob(this);
        }
    }

    /// <summary>
    /// Date of the last counted login, stored as yyyyMMdd in PlayerPrefs, so it lives on the device
    /// rather than in the blob. The setter writes it to disk at once. It reads as empty when never
    /// set, so the first login always counts.
    /// </summary>
    public string PrevLoginGameDate
    {
        get
        {
            return PlayerPrefs.GetString("Prev_Log_In_Game_Date", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("Prev_Log_In_Game_Date", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Writes one entry, "Farm_marketAchievementMissionData", which holds each mission's Save()
    /// keyed by its id as a string. With no missions an empty inner dictionary is still written, so
    /// restore finds the key.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary totalResult = new BlobSaveDictionary();
        BlobSaveDictionary tempDic = new BlobSaveDictionary();

        if (MarketConfManager.instance.marketMisssionList != null && MarketConfManager.instance.marketMisssionList.Count > 0)
        {
            foreach (MarketMission mission in MarketConfManager.instance.marketMisssionList)
            {
                tempDic.Add(mission.id.ToString(), mission.Save());
            }
        }

        totalResult.Add("Farm_marketAchievementMissionData", tempDic);

        return totalResult;
    }

    /// <summary>
    /// Copies only the progress fields onto missions already in the config list, while their
    /// definitions stay as configured. The config list must therefore be loaded before this runs.
    /// Saved ids with no matching mission are skipped.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> dictionary)
    {
        Dictionary<string, object> missionDatas = LTUtil.GetDictionary(dictionary, "Farm_marketAchievementMissionData");

        if (missionDatas != null)
        {
            foreach (string key in missionDatas.Keys)
            {
                MarketMission temp = MarketMission.ReadData((Dictionary<string, object>)missionDatas[key]);

                if (GetMissionById(temp.id) == null) continue;

                GetMissionById(temp.id).isCollect0 = temp.isCollect0;
                GetMissionById(temp.id).isCollect1 = temp.isCollect1;
                GetMissionById(temp.id).isCollect2 = temp.isCollect2;
                GetMissionById(temp.id).level = temp.level;
                GetMissionById(temp.id).missonCompleteNum = temp.missonCompleteNum;
            }
        }
    }

    public MarketMission GetMissionById(int id)
    {
        return MarketConfManager.instance.marketMisssionList.Find(v => v.id == id);
    }

    /// <summary>
    /// The id must exist in the list, because the lookup result is used without a null check. The
    /// count accumulates: two calls with num 3 add 6.
    /// </summary>
    public void OnMissionProcessChanged(int id, int num = 1)
    {
        MarketMission mission = GetMissionById(id);
        mission.missonCompleteNum += num;      
    }

    public void OnMissionSellGoods(int goodkind, int num)
    {
        MarketMission mission = GetMissionById(missionIndex[goodkind-1]);

        if (mission != null)
        {
            mission.missonCompleteNum += num;
        }
    }

    /// <summary>
    /// Stores level minus one, so market level 1 counts as 0 progress and level 5 as 4.
    /// </summary>
    public void OnMissionMarketLevelUp(int id,int level)
    {
        MarketMission mission = GetMissionById(id);
        mission.missonCompleteNum = level - 1;
    }

    /// <summary>
    /// Overwrites the count rather than adding to it, so repeating a call with the same level
    /// changes nothing.
    /// </summary>
    public void OnMissionPriseChange(int id, int level)
    {
        MarketMission mission = GetMissionById(id);
        mission.missonCompleteNum = level;
    }

    /// <summary>
    /// 商铺技能升级
    /// </summary>
    public void OnMissionSkillLevelUp(int id, int level)
    {
        MarketMission mission = GetMissionById(id);
        mission.missonCompleteNum = level;
    }

    /// <summary>
    /// 商铺升级
    /// </summary>
    public void OnMissionShopsLevelUp(ShopCategory category, int level)
    {
        // Each shop category sets a fixed mission id from 20 to 24; any other category leaves
        // every mission unchanged.
        if (category == ShopCategory.Breakfast)
        {
            MarketMission mission = GetMissionById(20);
            mission.missonCompleteNum = level;
        }

        else if (category == ShopCategory.Pet)
        {
            MarketMission mission = GetMissionById(21);
            mission.missonCompleteNum = level;
        }

        else if (category == ShopCategory.Cafes)
        {
            MarketMission mission = GetMissionById(22);
            mission.missonCompleteNum = level;
        }

        else if (category == ShopCategory.Barber)
        {
            MarketMission mission = GetMissionById(23);
            mission.missonCompleteNum = level;
        }

        else if (category == ShopCategory.Landscape)
        {
            MarketMission mission = GetMissionById(24);
            mission.missonCompleteNum = level;
        }
    }

    /// <summary>
    /// 记录十八：每日登陆游戏
    /// </summary>
    public void OnMissionLogInGame()
    {
        // The local date is compared as yyyyMMdd, so mission 18 gains one per calendar day however
        // often this runs. RecordTask is still called on every run.
        string cur = System.DateTime.Now.ToString("yyyyMMdd");

        if (cur != PrevLoginGameDate)
        {
            instance.OnMissionProcessChanged(18, 1);
            PrevLoginGameDate = cur;
        }

        EpicGiftManager.instance.RecordTask(18, 0);
    }

    /// <summary>
    /// 主任务待领取奖励数量
    /// </summary>
    public int MainMissionAbleEarns()
    {
        // Checks the current main task of each kind from 0 to 9 and counts those that can be
        // earned and are not yet claimed.
        int ableearns = 0;

        for (int i = 0; i < 10; i++)
        {
            MainTask task = MainTaskManager.instance.GetMissionById(i, MainTaskManager.instance.GetCurMainMissionIdByKind(i));

            bool isGet = MainTaskManager.instance.GetMainMissionsEarn(task.TaskKind, task.Taskid);

            if (task.ableEarn() && !isGet)
            {
                ableearns++;
            }
        }

        return ableearns;
    }

    /// <summary>
    /// 每日任务领取次数
    /// </summary>
    public int DailyMissionAbleEarns()
    {
        // Counts daily missions whose completeNum has reached targetNum; no claimed state is
        // checked here.
        int ableearns = 0;

        List<RandomMission> randomMission = RandomMissionManager.instance.dailyMissionDatas;

        if (randomMission != null && randomMission.Count > 0)
        {
            for (int i = 0; i < randomMission.Count; i++)
            {
                if (randomMission[i].completeNum >= randomMission[i].targetNum)
                {
                    ableearns++;
                }
            }
        }

        return ableearns;
    }

    /// <summary>
    /// 成就任务领取次数
    /// </summary>
    public int AchievementMissionAbleEarns()
    {
        int ableearns = 0;
        List<MarketMission> marketMissions = MarketConfManager.instance.marketMisssionList;

        if (marketMissions != null && marketMissions.Count > 0)
        {
            for (int i = 0; i < marketMissions.Count; i++)
            {
                if (marketMissions[i].ableEarn())
                {
                    ableearns++;
                }
            }
        }

        return ableearns;
    }

    /// <summary>
    /// 获取应显示的主任务Kind
    /// </summary>
    public int GetMainMissionToshow(int defaultKind = 0)
    {
        // Returns defaultKind when its current task is claimable. Otherwise it returns the first
        // claimable kind from 0 to 9, and defaultKind if none is claimable. Example: with default
        // 3 not claimable and kinds 1 and 6 claimable, the result is 1.
        int curKind = defaultKind;

        MainTask task = MainTaskManager.instance.GetMissionById(defaultKind, MainTaskManager.instance.GetCurMainMissionIdByKind(defaultKind));

        bool isGet = MainTaskManager.instance.GetMainMissionsEarn(task.TaskKind, task.Taskid);

        if (task.ableEarn() && (!isGet))
        {
            return curKind;
        }

        for (int i = 0; i < 10; i++)
        {
            task = MainTaskManager.instance.GetMissionById(i, MainTaskManager.instance.GetCurMainMissionIdByKind(i));

            isGet = MainTaskManager.instance.GetMainMissionsEarn(task.TaskKind, task.Taskid);

            if (task.ableEarn() && (!isGet))
            {
                curKind = i;
                break;
            }
        }

        return curKind;
    }
}

/// <summary>
/// Read-only pair of a reward name and its amount, set once through the constructor.
/// </summary>
public class missionitemReward
{
    private int _amount;
    private string _name;

    public missionitemReward(string str, int num)
    {
        _name = str;
        _amount = num;
    }

    public string name
    {
        get { return _name; }
    }

    public int num
    {
        get { return _amount; }
    }

}

public class UserIconEarn
{
    public int id;
    public int star;

    public UserIconEarn(int id, int star)
    {
        this.id = id;
        this.star = star;
    }
}
