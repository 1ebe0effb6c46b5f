/*
 * Runs the market's star NPC visits and keeps each star's unlock, level and xp record. Once
 * entities have loaded and the loading screen has closed, each frame picks a config task list that
 * has an unlocked star and spawns a buyer for the next pending task. It then waits until that run
 * is reset and marks leftover runs failed. When every task is finished it starts a cooldown, then
 * rotates to the next list. The task list, the cooldown and the static star record are written to
 * and restored from the user blob, and static helpers spawn star fans and drive their talk and
 * click bubbles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class MarketStarNpcManager : MonoBehaviour, IUserBlobCallbacks2
{
    public static MarketStarNpcManager instance;
    /// <summary>
    /// Set only when SVEntityChunkManager reports that added entities have loaded; Update and
    /// FixedUpdate do nothing until then.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// True while a spawned buyer is running a task. Within this class only ResetRuning clears it,
    /// and while it is set UpdateLogic starts no new buyer and no cooldown.
    /// </summary>
    private bool curRuning = false;

    private MarketSoldUnit itemForFallback = null;

    /// <summary>
    /// Upper bound on fans showing a click bubble at once, used by UpdateFanClickBubble.
    /// </summary>
    private const int FanBubbleCount = 5;

    public MarketStarNpcTask taskList = new MarketStarNpcTask();

    public static bool isStarNpcInMarket = false;
    /// <summary>
    /// Server Unix time at which the cooldown between task lists ends; 0 means no cooldown. Saved
    /// under the key taskListCreateionT.
    /// </summary>
    public static long coolDown2Time = 0;
    public static bool isCoolingDown
    {
        get
        {
            return coolDown2Time != 0;
        }
    }

    /// <summary>
    /// Static, so the star record is shared by every instance and replaced as a whole by
    /// RestoreFromBlobData; keyed by star id.
    /// </summary>
    private static Dictionary<int, MarketStarNpcData> npcRecord = new Dictionary<int, MarketStarNpcData>();

    public static Dictionary<int, MarketStarNpcData> NpcRecord
    {
        get { return npcRecord; }
    }

    private string npcBuyerPath = "Prefabs/Npc/MarketStarNpcBuyer";
    public static string FansNpcPath = "Prefabs/Npc/MarketStarNpcFan";

    /// <summary>
    /// Fans spawned by CreateStarNpcFans; static and shared by the fan helpers below.
    /// </summary>
    private static List<MarketStarNpcFans> StarNpcs = new List<MarketStarNpcFans>();

    public void Awake()
    {
        instance = this;
        // Registering here makes GetBlobDataToSave and RestoreFromBlobData part of the user save.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        SVEntityChunkManager.LoadAddedEntitiesComplete += allEntityLoaded;
    }

    private void allEntityLoaded()
    {
        isInit = true;
    }

    public void Update()
    {
        if (!isInit || !LoadingScreenController.loadingClosed)
        {
            return;
        }

        // Any exception thrown by UpdateLogic is caught and dropped, so one failing frame does not
        // stop later frames from trying again.
        try
        {
            UpdateLogic();
        }
        catch (Exception)
        {
        }
    }

    public void FixedUpdate()
    {
        if (!isInit || !LoadingScreenController.loadingClosed)
        {
            return;
        }
        // Advances every task item of the current list by the fixed step. toNextTask and
        // RestoreFromBlobData replace this list rather than edit it.
        foreach (MarketStarNpcTaskItem item in taskList.taskList)
        {
            item.OnApplicationFixedUpdate(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Lets UpdateLogic resume: on its next pass any unlocked task still between Running and
    /// DoneSuccess is marked DoneFail, and the next pending task may spawn.
    /// </summary>
    public void ResetRuning()
    {
        curRuning = false;
    }

    /// <summary>
    /// Per-frame scheduler. It leaves when the feature gate is closed, picks a list if none is
    /// chosen and does nothing while a buyer runs. It then waits out or ends the cooldown, fails
    /// stale runs, spawns at most one buyer, and starts the cooldown when every unlocked task is
    /// finished.
    /// </summary>
    private void UpdateLogic()
    {
        if (IsFunctionUnlocked())
        {
            return;
        }

        // -1 means no list is chosen, and it is also the value restored when the save has none. If
        // no list has an unlocked star, nothing else runs this frame.
        if (taskList.index == -1)
        {
            if (!toNextTask())
            {
                return;
            }
        }

        if (curRuning)
        {
            //正在运行中
        }
        else
        {
            // Once the cooldown has passed, the list is rotated and the frame goes on to schedule
            // it. If no list is valid, the index stays -1, the block below is skipped, and the
            // next frame retries through the -1 check above.
            if (coolDown2Time != 0)
            {
                if (SVTime.ServerTimeUnix() - coolDown2Time > 0)
                {
                    coolDown2Time = 0;
                    toNextTask();
                }
                else
                {
                    return;
                }
            }
            // Stays true only when no task is paused, none is pending and no unlocked task is left
            // below DoneSuccess; only then does the cooldown start.
            bool flag = true;

            if (taskList.index != -1)
            {
                // No buyer is running at this point, so an unlocked task still in Running or a
                // later state before DoneSuccess is treated as failed.
                foreach (var item in taskList.taskList)
                {
                    if (item.isUnlocked && item.TaskState >= StarNpcTaskState.Running && item.TaskState < StarNpcTaskState.DoneSuccess)
                    {
                        item.TaskState = StarNpcTaskState.DoneFail;
                    }
                }
                foreach (MarketStarNpcTaskItem item in taskList.taskList)
                {
                    // A paused task keeps the cooldown from starting but is never spawned.
                    if (item.pause)
                    {
                        flag = false;
                        continue;
                    }
                    if (item.isUnlocked)
                    {
                        // The first pending task wins: the buyer prefab is spawned and bound to
                        // the task, and the method returns, so at most one buyer starts per frame.
                        if (item.TaskState == StarNpcTaskState.PreRuning)
                        {
                            flag = false;
                            curRuning = true;
                            item.TaskState = StarNpcTaskState.Running;
                            GameObject resources = Resources.Load<GameObject>(npcBuyerPath);
                            MarketStarNpcBuyer buyer = SuperMarket.Instance.GenNpc<MarketStarNpcBuyer>(resources);
                            buyer.Setup(item);
                            buyer.StartLogic(item.TaskState);
                            // Only this branch raises OnStarNpcTaskTrigger.
                            if (OnStarNpcTaskTrigger != null) OnStarNpcTaskTrigger();
                            MarketHud.Instance.ShowStarNpcIncomming(item);
                            return;
                        }
                        else if (item.TaskState > StarNpcTaskState.PreRuning && item.TaskState < StarNpcTaskState.Running)
                        {
                            // Tasks in states between PreRuning and Running are dropped as
                            // DoneFail once the first star quest step is completed. Otherwise they
                            // spawn like the branch above, but without raising
                            // OnStarNpcTaskTrigger.
                            if (SVQuestManager.isQuestCompleted("QST_FTUE_SuperMarket_StarNpc_1"))
                            {
                                item.TaskState = StarNpcTaskState.DoneFail;
                                continue;
                            }
                            flag = false;
                            curRuning = true;
                            item.TaskState = StarNpcTaskState.Running;

                            //setup npc                    
                            GameObject resources = Resources.Load<GameObject>(npcBuyerPath);
                            MarketStarNpcBuyer buyer = SuperMarket.Instance.GenNpc<MarketStarNpcBuyer>(resources);
                            buyer.Setup(item);
                            buyer.StartLogic(item.TaskState);

                            MarketHud.Instance.ShowStarNpcIncomming(item);

                            return;
                        }
                        else if (item.TaskState < StarNpcTaskState.DoneSuccess)
                        {
                            // An unlocked task that is not yet done keeps the cooldown from
                            // starting.
                            flag = false;
                        }
                    }
                }
                if (flag)
                {
                    // Example: with server time 1000 and a delay of 600, the next list is picked
                    // on the first frame after time 1600, because the check above needs the
                    // difference to be strictly positive.
                    coolDown2Time = SVTime.ServerTimeUnix() + GlobalConfigSingleton.config.npcTaskListDelay;
                }
            }
        }
    }

    /// <summary>
    /// Returns true, which keeps the scheduler idle, when the market price level is below 3 or the
    /// QST_FTUE_SuperMarket_StarNpc quest is not completed.
    /// </summary>
    private static bool IsFunctionUnlocked()
    {
        return DalsaVan.Singleton<SuperMarketMgr>.Instance.curPriseLevel < 3 ||
            SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState != ProtoQuestState.PQS_COMPLETED;
    }

    public MarketStarNpcTask getTaskList()
    {
        return taskList;
    }

    /// <summary>
    /// Raised by toNextTask after a new task list has been built.
    /// </summary>
    public event Action OnStarNpcTaskReset;

    public event Action OnStarNpcTaskTrigger;

    /// <summary>
    /// Rotates to the next config task list that has at least one unlocked star. The current list
    /// is cleared first, so on failure the index is -1 and the list is empty. The search runs from
    /// the slot after the old index to the end, then wraps from 0 up to and including the old
    /// index. Example: with 4 configs and old index 1 it checks 2, 3, 0, 1; with old index -1 the
    /// first loop covers all and the wrap loop none.
    /// </summary>
    private bool toNextTask()
    {
        var oldIndex = Math.Max(-1, taskList.index);
        taskList.index = -1;
        taskList.taskList = new List<MarketStarNpcTaskItem>();

        List<MarketStarNpcTaskConfig> npcs = MarketConfManager.instance.marketStarNpcTasks;

        MarketStarNpcTaskConfig item = null;
        //pick pre task list
        for (int i = oldIndex + 1; i < npcs.Count; i++)
        {
            if (isTaskListValid(npcs[i]))
            {
                item = npcs[i];
                break;
            }
        }
        // if not found pick front task list
        if (item == null)
        {
            for (int i = 0; i <= oldIndex; i++)
            {
                if (isTaskListValid(npcs[i]))
                {
                    item = npcs[i];
                    break;
                }
            }
        }

        if (item == null)
        {
            return false;
        }

        // The config's own index field is stored here and read back on the next call as the list
        // position the search starts after.
        taskList.index = item.index;
        // One fresh task item is created per star id in the config, in config order, including
        // stars that are still locked.
        foreach (int starId in item.npcIdList)
        {
            var task = new MarketStarNpcTaskItem(starId);
            taskList.taskList.Add(task);
        }
        if (OnStarNpcTaskReset != null) OnStarNpcTaskReset();

        return true;
    }

    /// <summary>
    /// A list is valid when any of its stars is unlocked; an empty id list is never valid.
    /// </summary>
    private bool isTaskListValid(MarketStarNpcTaskConfig item)
    {
        List<int> starNpcList = item.npcIdList;
        foreach (var id in starNpcList)
        {
            if (isNpcUnlocked(id))
            {
                return true;
            }
        }
        return false;
    }

    public bool isNpcUnlocked(int id)
    {
        // Stars with no record count as locked.
        if (npcRecord.ContainsKey(id))
        {
            return npcRecord[id].unlock;
        }
        return false;
    }

    public int getNpcLevel(int id)
    {
        if (npcRecord.ContainsKey(id))
        {
            return npcRecord[id].level;
        }
        return 0;
    }

    /// <summary>
    /// Returns the level plus one for recorded stars, so level 0 gives 1; a star with no record
    /// gives 0, not 1.
    /// </summary>
    public int TaskgetNpcLevel(int id)
    {
        if (npcRecord.ContainsKey(id))
        {
            return npcRecord[id].level + 1;
        }
        return 0;
    }

    public int getNpcXp(int id)
    {
        if (npcRecord.ContainsKey(id))
        {
            return npcRecord[id].xp;
        }
        return 0;
    }

    public static event Action OnNpcUnlockedEvent;

    /// <summary>
    /// Creates the record on first unlock. The toaster and OnNpcUnlockedEvent fire on every call,
    /// even for a star that is already unlocked.
    /// </summary>
    public void setNpcUnlock(int id)
    {
        if (!npcRecord.ContainsKey(id))
        {
            npcRecord.Add(id, new MarketStarNpcData(id));
        }
        npcRecord[id].unlock = true;

        MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("starNpcUnlock"), 1.5f);

        if (OnNpcUnlockedEvent != null) OnNpcUnlockedEvent();
    }

    public static event Action OnNpcUpgradeEvent;

    /// <summary>
    /// Adds one upgrade's xp to a star and levels it up at most once per call, then returns the
    /// level. Example: give 30 and need 100 turn xp 80 into 110, so xp drops to 10 and the level
    /// rises by one; any surplus still yields only one level. At maxLv nothing changes and no
    /// toaster or event fires. A star with no record is first created as unlocked. The dictionary
    /// indexer throws KeyNotFoundException for an id missing from marketStarNpcs.
    /// </summary>
    public int updateNpcLevel(int id)
    {
        if (!npcRecord.ContainsKey(id))
        {
            npcRecord.Add(id, new MarketStarNpcData(id));
            npcRecord[id].unlock = true;
        }

        MarketStarNpcConf conf = MarketConfManager.instance.marketStarNpcs[id];
        int maxLv = conf.maxLv;
        if (npcRecord[id].level < maxLv)
        {
            npcRecord[id].xp += conf.upgradeGiveXpValue;
            if (npcRecord[id].xp >= conf.upgradeNeedXpValue)
            {
                npcRecord[id].xp -= conf.upgradeNeedXpValue;
                npcRecord[id].level++;

                MarketHud.Instance.ShowStarNpcRelation(conf);
            }

            MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("starNpcUpgrade"), conf.name), 1.5f);
            if (OnNpcUpgradeEvent != null) OnNpcUpgradeEvent();
        }


        return npcRecord[id].level;
    }

    /// <summary>
    /// Saves the list index, the cooldown end under taskListCreateionT, each task item through its
    /// own toBlobSaveDic, and every star record keyed by its id as a string.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary ret = new BlobSaveDictionary();
        ret.Add("taskListIndex", taskList.index);
        ret.Add("taskListCreateionT", coolDown2Time);

        var taskListBlob = new BlobSaveList();
        foreach (var item in taskList.taskList)
        {
            taskListBlob.Add(item.toBlobSaveDic());
        }
        ret.Add("MarketStarNpcTaskItem", taskListBlob);

        var recordBlob = new BlobSaveDictionary();
        foreach (var item in npcRecord)
        {
            var starDataBlob = new BlobSaveDictionary();
            starDataBlob.Add("id", item.Value.id);
            starDataBlob.Add("level", item.Value.level);
            starDataBlob.Add("xp", item.Value.xp);
            starDataBlob.Add("unlock", item.Value.unlock);

            recordBlob.Add(item.Key.ToString(), starDataBlob);
        }
        ret.Add("npcRecord", recordBlob);

        return ret;
    }

    /// <summary>
    /// Restores what GetBlobDataToSave wrote; missing keys give index -1, no cooldown and an empty
    /// task list. The star record is cleared and rebuilt from each entry's stored id field rather
    /// than its key, and Dictionary.Add throws if two entries carry the same id.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        taskList.index = membersAndValues.GetOrDefault("taskListIndex", -1);
        coolDown2Time = membersAndValues.GetOrDefault("taskListCreateionT", 0L);
        var taskItems = membersAndValues.GetList("MarketStarNpcTaskItem");
        this.taskList.taskList = new List<MarketStarNpcTaskItem>();
        if (taskItems != null)
        {
            foreach (var item in taskItems)
            {
                this.taskList.taskList.Add(new MarketStarNpcTaskItem(item));
            }
        }

        npcRecord.Clear();
        var recordBlob = membersAndValues.GetDictionary("npcRecord");
        foreach (var item in recordBlob)
        {
            var starDataBlob = (Dictionary<string, object>)item.Value;
            MarketStarNpcData starData = new MarketStarNpcData(starDataBlob.GetOrDefault("id", 0));
            starData.level = starDataBlob.GetOrDefault("level", 0);
            starData.xp = starDataBlob.GetOrDefault("xp", 0);
            starData.unlock = starDataBlob.GetOrDefault("unlock", false);
            npcRecord.Add(starData.id, starData);
        }
    }

    /// <summary>
    /// Parses comma-separated integers, for example 1,2,3 gives [1, 2, 3]. An empty string splits
    /// into one empty piece, which Convert.ToInt32 rejects with FormatException.
    /// </summary>
    public static int[] getIntArrayByString(string s)
    {
        string[] arrStr = s.Split(',');
        int[] ret = new int[arrStr.Length];
        for (var i = 0; i < arrStr.Length; ++i)
        {
            ret[i] = Convert.ToInt32(arrStr[i]);
        }
        return ret;
    }

    public static float[] getFloatArrayByString(string s)
    {
        string[] arrStr = s.Split(',');
        float[] ret = new float[arrStr.Length];
        for (var i = 0; i < arrStr.Length; ++i)
        {
            // Invariant culture makes the dot the decimal separator whatever the device locale, so
            // 0.5 parses the same everywhere.
            ret[i] = Convert.ToSingle(arrStr[i], System.Globalization.CultureInfo.InvariantCulture);
        }
        return ret;
    }

    /// <summary>
    /// Same parsing as getIntArrayByString, returned as a list.
    /// </summary>
    public static List<int> getIntListByString(string s)
    {
        string[] arrStr = s.Split(',');
        List<int> ret = new List<int>();
        for (var i = 0; i < arrStr.Length; ++i)
        {
            ret.Add(Convert.ToInt32(arrStr[i]));
        }
        return ret;
    }

    public void FallbackStarBuy(MarketSoldUnit item)
    {
        itemForFallback = item;
    }

    public List<MarketStarNpcFans> GetStarNpcs()
    {
        return StarNpcs;
    }

    /// <summary>
    /// Spawns as many fans as the current buyer's star config asks for and appends them to StarNpcs
    /// without clearing it. This requires MarketStarNpcBuyer.instance to be set. ResetIndex
    /// receives the count before any fan is created.
    /// </summary>
    public static void CreateStarNpcFans()
    {
        int createCount = MarketStarNpcBuyer.instance.getNpcConfig().starFanCount;
        MarketStarNpcFans.ResetIndex(createCount);
        for (int i = 0; i < createCount; i++)
        {
            var go = Resources.Load<GameObject>(FansNpcPath);
            StarNpcs.Add(SuperMarket.Instance.GenNpc<MarketStarNpcFans>(go));
        }
    }

    /// <summary>
    /// Range of the random delay between talk bubbles for each fan group.
    /// </summary>
    private static RangeFloat interval = new RangeFloat(1, 3);
    private static float talk1t = 0;
    private static float talk2t = 0;

    /// <summary>
    /// Runs two independent timers, one for each welcomePath group 0 and 1. When a timer runs out
    /// it is reloaded with a new random delay from interval, and one fan of that group speaks.
    /// </summary>
    public static void UpdateFanTalkTip()
    {
        //talk
        talk1t -= Time.deltaTime;
        if (talk1t <= 0)
        {
            talk1t = interval.getRandom();
            randomTalk(0);
        }
        talk2t -= Time.deltaTime;
        if (talk2t <= 0)
        {
            talk2t = interval.getRandom();
            randomTalk(1);
        }
    }

    /// <summary>
    /// Picks one non-null fan of the group at random; Random.Range with ints excludes the upper
    /// bound. It shows the welcome bubble, then replaces the XXX placeholder in its text with the
    /// name of that fan's current star.
    /// </summary>
    private static void randomTalk(int i)
    {
        List<MarketStarNpcFans> fans = new List<MarketStarNpcFans>();
        foreach (var item in StarNpcs)
        {
            if (item != null && item.welcomePath == i)
            {
                fans.Add(item);
            }
        }
        if (fans.Count == 0) return;
        int id = UnityEngine.Random.Range(0, fans.Count);
        fans[id].ShowBubble(NpcBubbleType.Buyer, NpcBubbleKey.FansWelcome, true, String.Empty, false ,100,3);
        fans[id].Bubble.desc.text = fans[id].Bubble.desc.text.Replace("XXX", fans[id].curStar.getNpcConfig().name);
    }

    /// <summary>
    /// Gives each fan a distinct slot number from 0 to n-1 in random order by drawing and removing
    /// from a pool. Example: with 3 fans the pool is [0,1,2]; drawing position 1 gives slot 1 and
    /// leaves [0,2], position 0 gives slot 0, and the last fan gets 2.
    /// </summary>
    public static void ResetFansTarget(Vector3 direction)
    {
        int StarCount = StarNpcs.Count;
        List<int> counts = new List<int>();
        for (int i = 0; i < StarCount; i++)
        {
            counts.Add(i);
        }
        foreach (var item in StarNpcs)
        {
            var ranId = UnityEngine.Random.Range(0, counts.Count);
            item.resetMoveOffsetValue(direction, counts[ranId]);
            counts.RemoveAt(ranId);
        }
    }

    /// <summary>
    /// Tops up click bubbles to FanBubbleCount. Fans already showing one are counted, fans in the
    /// market without one are candidates, and random candidates are shown until the cap or the
    /// candidates run out. Example: with 2 showing and 6 candidates, 3 more are shown; with 5 or
    /// more showing, none are.
    /// </summary>
    public static void UpdateFanClickBubble()
    {
        int count = 0;
        List<MarketStarNpcFans> showNpc = new List<MarketStarNpcFans>();
        foreach (var item in StarNpcs)
        {
            if (item.isOnClickBubble)
            {
                count++;
            }
            else if (item.isNpcInMarket)
            {
                showNpc.Add(item);
            }
        }

        for (; count < FanBubbleCount && showNpc.Count > 0; count++)
        {
            var ranId = UnityEngine.Random.Range(0, showNpc.Count);
            showNpc[ranId].ShowClickBubble();
            showNpc.RemoveAt(ranId);
        }
    }
}
