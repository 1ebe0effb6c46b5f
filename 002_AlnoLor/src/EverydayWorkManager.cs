/*
 * Tracks the day's everyday-work progress against EverydayWorkConfigManager's task and reward
 * tables, and turns reached point thresholds into claimable rewards. All state lives in one
 * TaskData stamped with the server date. The taskData getter swaps in an empty TaskData once the
 * date changes, so every read or write starts a new day clean. The lazily created instance
 * registers with SVGameManager, so GetBlobDataToSave and RestoreFromBlobData carry the state
 * through the user blob. The two events tell listeners about task progress and claims.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 每日工作: the day's small tasks (EverydayWorkConfigManager's table). Each time a task is done it
/// gives its points, up to its times; point thresholds unlock rewards to claim. All of it starts
/// again each day. Saved with the user blob.
/// </summary>
public class EverydayWorkManager : IUserBlobCallbacks2
{
    /// <summary>
    /// The values are the task ids used as keys in the config table and in tasksDone;
    /// RaiseWorkTaskDone casts the enum to int to look them up.
    /// </summary>
    public enum EverydayWorkType
    {
        登录游戏 = 1,
        超市上货 = 2,
        设置热卖 = 3,
        分享 = 4,
        排行榜 = 5,
        好友 = 6,
        种植 = 7,
        饲养 = 8,
        生产 = 9,
        钓鱼 = 10,
        挖矿 = 11,
        订单 = 12,
        飞机订单 = 13,
        套牛 = 14,
        牧场 = 15,
        摊位大亨 = 16,
        超级寻宝家 = 17,
        家族任务 = 18,
        好友成群 = 19,
        ShareFbServer = 20,
        VisitGlassCounter = 21,
    }

    /// <summary>The day's state: times each task was done, and reward id → 0 claimable, 1 claimed.</summary>
    public class TaskData
    {
        public string day = string.Empty;
        /// <summary>
        /// Task id to completions today; RaiseWorkTaskDone never raises a count past the task's
        /// times.
        /// </summary>
        public Dictionary<int, int> tasksDone = new Dictionary<int, int>();
        /// <summary>
        /// A missing id means the reward is not reached yet.
        /// </summary>
        public Dictionary<int, int> tasksRwdGet = new Dictionary<int, int>();
    }

    public const string DialogPath = "ui/prefabs/EverydayWork/EverydayWorkDialog";

    static EverydayWorkManager _instance;
    public static EverydayWorkManager instance
    {
        get
        {
            if (_instance == null)
            {
                // Registration for the user blob happens only on first access to instance.
                _instance = new EverydayWorkManager();
                SVGameManager.Instance.RegisterComponentForUserBlob(_instance);
            }
            return _instance;
        }
    }

    public event Action<EverydayWorkType> OnWorkItemDoneEvent;
    public event Action<int> OnWorkRewardGetEvent;

    TaskData _taskData = new TaskData();

    /// <summary>Today's state; a new day starts empty.</summary>
    public TaskData taskData
    {
        get
        {
            // Server time, not device time, decides the day; the fixed yyyyMMdd form lets a plain
            // string compare detect the change.
            string today = SVTime.getServerTime().ToString("yyyyMMdd");
            // Data restored from an earlier day is discarded here on its first read.
            if (_taskData.day != today) _taskData = new TaskData { day = today };
            return _taskData;
        }
    }

    public Dictionary<int, EverydayWorkItem> configData
    {
        get
        {
            EverydayWorkConfigManager config = EverydayWorkConfigManager.instance;
            // Without a loaded config this is a fresh empty dictionary: points stay 0 and
            // RaiseWorkTaskDone does nothing.
            return config == null || config.workConfig == null ? new Dictionary<int, EverydayWorkItem>() : config.workConfig;
        }
    }

    Dictionary<int, EverydayWorkReward> rewardData
    {
        get
        {
            EverydayWorkConfigManager config = EverydayWorkConfigManager.instance;
            return config == null || config.workReward == null ? new Dictionary<int, EverydayWorkReward>() : config.workReward;
        }
    }

    public static void ShowDialog()
    {
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(DialogPath));
    }

    public int getTaskDoneTimes(int id)
    {
        int times;
        return taskData.tasksDone.TryGetValue(id, out times) ? times : 0;
    }

    /// <summary>Points of the day: each task's times done (up to its limit) by its points.</summary>
    public int getPoint()
    {
        int point = 0;
        foreach (EverydayWorkItem item in configData.Values)
        {
            // Example: a task with times 3 and point 10 done 5 times adds min(5,3)*10 = 30; extra
            // completions earn nothing.
            point += Math.Min(getTaskDoneTimes(item.id), item.times) * item.point;
        }
        return point;
    }

    public float getNormalizedPoint()
    {
        int max = EverydayWorkConfigManager.instance == null ? 0 : EverydayWorkConfigManager.instance.workRewardMaxPoint;
        // Example: 30 points against a max of 100 gives 0.3; a max of 0 or no config gives 0, and
        // totals above max clamp to 1.
        return max <= 0 ? 0f : Mathf.Clamp01((float)getPoint() / max);
    }

    /// <summary>A task was done once more; rewards whose points are now reached become claimable.</summary>
    public void RaiseWorkTaskDone(EverydayWorkType type)
    {
        EverydayWorkItem item;
        // Task types missing from the config are ignored.
        if (!configData.TryGetValue((int)type, out item)) return;
        int done = getTaskDoneTimes(item.id);
        // Once a task reaches its limit, further completions change nothing and raise no event.
        if (done >= item.times) return;
        taskData.tasksDone[item.id] = done + 1;
        int point = getPoint();
        foreach (EverydayWorkReward reward in rewardData.Values)
        {
            // Thresholds are checked against the total after this completion; ContainsKey keeps an
            // already claimed reward (1) from dropping back to 0.
            if (point >= reward.needPoint && !taskData.tasksRwdGet.ContainsKey(reward.id))
            {
                taskData.tasksRwdGet[reward.id] = 0;
            }
        }
        if (OnWorkItemDoneEvent != null) OnWorkItemDoneEvent(type);
    }

    public bool isWorkRewardGet(int id)
    {
        int state;
        return taskData.tasksRwdGet.TryGetValue(id, out state) && state == 1;
    }

    public bool isCanRewardGet()
    {
        foreach (int state in taskData.tasksRwdGet.Values)
        {
            // One reached but unclaimed reward is enough to report something to claim.
            if (state == 0) return true;
        }
        return false;
    }

    public void SetWrokRewardGet(int id)
    {
        // Sets the state to 1 without checking the threshold or the earlier state.
        taskData.tasksRwdGet[id] = 1;
        if (OnWorkRewardGetEvent != null) OnWorkRewardGetEvent(id);
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blob = new BlobSaveDictionary();
        BlobSaveDictionary done = new BlobSaveDictionary();
        // Blob keys are strings, so task ids are written with ToString and parsed back with
        // int.Parse on restore.
        foreach (KeyValuePair<int, int> pair in taskData.tasksDone) done.Add(pair.Key.ToString(), pair.Value);
        BlobSaveDictionary got = new BlobSaveDictionary();
        foreach (KeyValuePair<int, int> pair in taskData.tasksRwdGet) got.Add(pair.Key.ToString(), pair.Value);
        // Reading taskData first rolls the day over, so a save made after the date changed holds
        // the new, empty day.
        blob.Add("day", taskData.day);
        blob.Add("done", done);
        blob.Add("rewards", got);
        return blob;
    }

    public void RestoreFromBlobData(Dictionary<string, object> members)
    {
        // The stored day is kept as is; if it is not today, the next taskData read replaces the
        // restored data.
        TaskData data = new TaskData { day = members.GetOrDefault("day", string.Empty) };
        Dictionary<string, object> done = LTUtil.GetDictionary(members, "done");
        // Convert.ToInt32 accepts whichever numeric type the blob reader produced for the count.
        if (done != null) foreach (string key in done.Keys) data.tasksDone[int.Parse(key)] = Convert.ToInt32(done[key]);
        Dictionary<string, object> got = LTUtil.GetDictionary(members, "rewards");
        if (got != null) foreach (string key in got.Keys) data.tasksRwdGet[int.Parse(key)] = Convert.ToInt32(got[key]);
        _taskData = data;
        // The HUD's tips started before the save was loaded: each task it holds is announced, so they show its rewards.
        if (OnWorkItemDoneEvent != null) foreach (int id in data.tasksDone.Keys) OnWorkItemDoneEvent((EverydayWorkType)id);
    }
}
