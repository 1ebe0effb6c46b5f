using System;
using System.Collections.Generic;
using UnityEngine;
using DalsaVan;

/// <summary>
/// 成就任务: an achievement with three tiers. Progress is missonCompleteNum; tier i is reached at
/// targets[i] and its reward is claimed once (isCollect0..2). level is the tier to claim next.
/// </summary>
public class MarketMission
{
    public int id;
    public string name;
    public int[] targets = new int[3];
    public List<Currency.Item> rewards = new List<Currency.Item>();
    public int level;
    public int missonCompleteNum;
    public bool isCollect0, isCollect1, isCollect2;

    public static MarketMission LoadMission(XMLNode node)
    {
        MarketMission mission = new MarketMission();
        mission.id = Convert.ToInt32(node.GetValue("@id"));
        mission.name = node.GetValue("@name");
        string[] targets = node.GetValue("@targets").Split('|');
        for (int i = 0; i < targets.Length && i < 3; i++) mission.targets[i] = Convert.ToInt32(targets[i]);
        mission.rewards = Currency.Item.LoadList(node.GetValue("@rewards"));
        return mission;
    }

    public bool IsCollect(int tier)
    {
        return tier == 0 ? isCollect0 : tier == 1 ? isCollect1 : isCollect2;
    }

    /// <summary>A reached tier whose reward has not been claimed.</summary>
    public bool ableEarn()
    {
        for (int i = 0; i < 3; i++)
        {
            if (!IsCollect(i) && targets[i] > 0 && missonCompleteNum >= targets[i]) return true;
        }
        return false;
    }

    /// <summary>Claims the lowest reached tier: its reward (tier i gives rewards[i]) is given.</summary>
    public void Earn()
    {
        for (int i = 0; i < 3; i++)
        {
            if (IsCollect(i) || targets[i] <= 0 || missonCompleteNum < targets[i]) continue;
            if (i == 0) isCollect0 = true; else if (i == 1) isCollect1 = true; else isCollect2 = true;
            level = i + 1;
            if (i < rewards.Count) MarketRewardsManager.Instance.ShowRewards(rewards[i].key, rewards[i].amount, false);
            return;
        }
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("id", id);
        dictionary.Add("level", level);
        dictionary.Add("num", missonCompleteNum);
        dictionary.Add("c0", isCollect0);
        dictionary.Add("c1", isCollect1);
        dictionary.Add("c2", isCollect2);
        return dictionary;
    }

    public static MarketMission ReadData(Dictionary<string, object> dictionary)
    {
        MarketMission mission = new MarketMission();
        mission.id = dictionary.GetOrDefault("id", 0);
        mission.level = dictionary.GetOrDefault("level", 0);
        mission.missonCompleteNum = dictionary.GetOrDefault("num", 0);
        mission.isCollect0 = dictionary.GetOrDefault("c0", false);
        mission.isCollect1 = dictionary.GetOrDefault("c1", false);
        mission.isCollect2 = dictionary.GetOrDefault("c2", false);
        return mission;
    }
}

/// <summary>
/// 主线任务: one step of a main task line (kind). taskName is the goods id or the level the step
/// asks for, targetNum how many; the step is done when the line's progress reaches it.
/// </summary>
public class MainTask
{
    public int TaskKind;
    public int Taskid;
    public string taskName;
    public string desc;
    public int targetNum;
    public List<Currency.Item> rewards = new List<Currency.Item>();

    public static MainTask Load(XMLNode node)
    {
        MainTask task = new MainTask();
        task.TaskKind = Convert.ToInt32(node.GetValue("@kind"));
        task.Taskid = Convert.ToInt32(node.GetValue("@id"));
        task.taskName = node.GetValue("@name");
        task.desc = node.GetValue("@desc");
        task.targetNum = Convert.ToInt32(node.GetValue("@target"));
        task.rewards = Currency.Item.LoadList(node.GetValue("@rewards"));
        return task;
    }

    public int Progress
    {
        get { return MainTaskManager.instance.GetProgress(TaskKind, Taskid); }
    }

    public bool ableEarn()
    {
        return Progress >= targetNum;
    }
}

/// <summary>
/// 主线任务管理: where each main task line stands, its progress and which steps were claimed.
/// Kept in PlayerPrefs.
/// </summary>
public class MainTaskManager : Singleton<MainTaskManager>
{
    public static MainTaskManager instance { get { return Instance; } }

    static string Key(string what, int kind) { return "market_maintask_" + what + "_" + kind; }

    /// <summary>The id of the line's current step (the first step is 1).</summary>
    public int GetCurMainMissionIdByKind(int kind)
    {
        return PlayerPrefs.GetInt(Key("cur", kind), 1);
    }

    public MainTask GetMissionById(int kind, int id)
    {
        MainTask task = MarketConfManager.instance.GetMainMission(kind, id);
        return task ?? MarketConfManager.instance.GetMainMissionMaxLevel(kind) ?? new MainTask { TaskKind = kind, Taskid = id, targetNum = int.MaxValue };
    }

    public MainTask GetCurMainTaskByKind(int kind)
    {
        return MarketConfManager.instance.GetMainMission(kind, GetCurMainMissionIdByKind(kind));
    }

    public int GetProgress(int kind, int id)
    {
        return id == GetCurMainMissionIdByKind(kind) ? PlayerPrefs.GetInt(Key("num", kind), 0) : (GetMainMissionsEarn(kind, id) ? int.MaxValue : 0);
    }

    public bool GetMainMissionsEarn(int kind, int id)
    {
        return id < GetCurMainMissionIdByKind(kind);
    }

    /// <summary>Claims the current step's reward and moves the line to its next step.</summary>
    public void EarnMainMission(int kind)
    {
        MainTask task = GetCurMainTaskByKind(kind);
        if (task == null || !task.ableEarn()) return;
        MarketRewardsManager.Instance.ShowRewards(task.rewards, false);
        PlayerPrefs.SetInt(Key("cur", kind), task.Taskid + 1);
        PlayerPrefs.SetInt(Key("num", kind), 0);
        PlayerPrefs.Save();
    }

    void Add(int kind, int num)
    {
        PlayerPrefs.SetInt(Key("num", kind), PlayerPrefs.GetInt(Key("num", kind), 0) + num);
        PlayerPrefs.Save();
    }

    /// <summary>Line 1 follows the market level.</summary>
    public void SetTaskLevelBykind(int kind, int level)
    {
        PlayerPrefs.SetInt(Key("num", kind), level);
        PlayerPrefs.Save();
    }

    /// <summary>Line 2 counts stock orders of the step's good.</summary>
    public void setTaskGoodsJinhuo(int goodId, int num)
    {
        Add((int)MainTaskType.StockGoods, num);
    }

    /// <summary>Line 3 counts shelf restocks of the step's good.</summary>
    public void setTaskGoodsShangjia(int goodId, int num)
    {
        Add((int)MainTaskType.SellGoods, num);
    }
}

/// <summary>
/// 每日随机任务: one of the day's missions: its type, the goods id or name it names, progress
/// toward targetNum, and the reward grade that picks its reward row.
/// </summary>
public class RandomMission
{
    public enum RandomMissionType
    {
        MARKET_FINISF_ORDER = 1,
        HotLine = 2,
        PriseMission = 3,
        HouseUp = 4,
        ShopCoin = 5,
        ShopUp = 9,
    }

    public RandomMissionType missionType;
    public string missionName;
    public string MissionDesc;
    public string missionIcon;
    public int targetNum;
    public int completeNum;
    public int rewardgrade;

    public static RandomMission Load(XMLNode node)
    {
        RandomMission mission = new RandomMission();
        mission.missionType = (RandomMissionType)Convert.ToInt32(node.GetValue("@type"));
        mission.missionName = node.GetValue("@name");
        mission.MissionDesc = node.GetValue("@desc");
        mission.missionIcon = node.GetValue("@icon");
        mission.targetNum = Convert.ToInt32(node.GetValue("@target"));
        mission.rewardgrade = Convert.ToInt32(node.GetValue("@grade"));
        return mission;
    }

    public RandomMission Copy()
    {
        return (RandomMission)MemberwiseClone();
    }

    public BlobSaveDictionary Save()
    {
        BlobSaveDictionary dictionary = new BlobSaveDictionary();
        dictionary.Add("type", (int)missionType);
        dictionary.Add("name", missionName);
        dictionary.Add("desc", MissionDesc);
        dictionary.Add("icon", missionIcon);
        dictionary.Add("target", targetNum);
        dictionary.Add("num", completeNum);
        dictionary.Add("grade", rewardgrade);
        return dictionary;
    }

    public static RandomMission Read(Dictionary<string, object> dictionary)
    {
        RandomMission mission = new RandomMission();
        mission.missionType = (RandomMissionType)dictionary.GetOrDefault("type", 1);
        mission.missionName = dictionary.GetOrDefault("name", string.Empty);
        mission.MissionDesc = dictionary.GetOrDefault("desc", string.Empty);
        mission.missionIcon = dictionary.GetOrDefault("icon", string.Empty);
        mission.targetNum = dictionary.GetOrDefault("target", 1);
        mission.completeNum = dictionary.GetOrDefault("num", 0);
        mission.rewardgrade = dictionary.GetOrDefault("grade", 1);
        return mission;
    }
}

/// <summary>Rewards of a daily mission type at a grade: name/num pairs.</summary>
public class DailyRandomMissionReward
{
    public class RewardItem
    {
        public string name;
        public int num;
    }

    public RandomMission.RandomMissionType kind;
    public int grade;
    public List<RewardItem> taskReward = new List<RewardItem>();

    public static DailyRandomMissionReward Load(XMLNode node)
    {
        DailyRandomMissionReward conf = new DailyRandomMissionReward();
        conf.kind = (RandomMission.RandomMissionType)Convert.ToInt32(node.GetValue("@kind"));
        conf.grade = Convert.ToInt32(node.GetValue("@grade"));
        foreach (Currency.Item item in Currency.Item.LoadList(node.GetValue("@rewards")))
        {
            conf.taskReward.Add(new RewardItem { name = item.key, num = item.amount });
        }
        return conf;
    }
}

/// <summary>
/// 每日随机任务管理: each day DailyCount missions are drawn from the mission pool; a claimed one
/// is replaced by another of a type not yet on the list. Saved with the user blob.
/// </summary>
public class RandomMissionManager : MonoBehaviour, IUserBlobCallbacks2
{
    public static RandomMissionManager instance;
    public const int DailyCount = 3;

    public TextAsset missionPool;
    public List<RandomMission> dailyMissionDatas = new List<RandomMission>();

    List<RandomMission> pool = new List<RandomMission>();
    string day = string.Empty;

    void Awake()
    {
        instance = this;
        if (missionPool != null)
        {
            XMLNodeList nodeList = new XMLParser().Parse(missionPool.text).GetNodeList("RandomMissions>0>RandomMission");
            for (int i = 0; i < nodeList.Count; i++) pool.Add(RandomMission.Load(nodeList[i] as XMLNode));
        }
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    void Update()
    {
        string today = DateTime.Now.ToString("yyyyMMdd");
        if (today == day) return;
        day = today;
        dailyMissionDatas.Clear();
        for (int i = 0; i < DailyCount; i++)
        {
            if (GetRandommision() == null) break;
        }
    }

    /// <summary>Adds a new mission of a type not on today's list (DailyRandomMissin's replacement); null when none is left.</summary>
    public RandomMission GetRandommision()
    {
        List<RandomMission> free = pool.FindAll(p => !dailyMissionDatas.Exists(d => d.missionType == p.missionType));
        if (free.Count == 0) return null;
        RandomMission mission = free[UnityEngine.Random.Range(0, free.Count)].Copy();
        // The pool's desc is a language key; the day's mission keeps the text the player reads.
        mission.MissionDesc = LanguageConfManager.Instance.GetLanguageStrByKey(mission.MissionDesc);
        dailyMissionDatas.Add(mission);
        return mission;
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blob = new BlobSaveDictionary();
        BlobSaveDictionary list = new BlobSaveDictionary();
        for (int i = 0; i < dailyMissionDatas.Count; i++) list.Add(i.ToString(), dailyMissionDatas[i].Save());
        blob.Add("day", day);
        blob.Add("missions", list);
        return blob;
    }

    public void RestoreFromBlobData(Dictionary<string, object> dictionary)
    {
        day = dictionary.GetOrDefault("day", string.Empty);
        dailyMissionDatas.Clear();
        Dictionary<string, object> list = LTUtil.GetDictionary(dictionary, "missions");
        if (list == null) return;
        foreach (string key in list.Keys)
        {
            dailyMissionDatas.Add(RandomMission.Read(list[key] as Dictionary<string, object>));
        }
    }
}

/// <summary>A reward line of a mission: its icon and count.</summary>
public class maintaskRewardItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel num;

    public void SetUp(string item, int count)
    {
        if (icon != null) icon.spriteName = item;
        if (num != null) num.text = count.ToString();
    }
}
