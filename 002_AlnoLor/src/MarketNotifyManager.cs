/*
 * Schedules local push notifications through GMGSDK on Google builds. Two fixed reminders are made
 * per day, at 12:00 and 20:00. Up to two condition reminders a day go out on pause, about stock or
 * shelf upgrades still running. lastTime marks the day the fixed pair was made; it,
 * lastConditionCount and the scheduled fixed ids persist through the user blob. On other builds
 * Awake returns early, leaving instance null and the id lists unset. Once entities finish loading,
 * a new day resets the condition count and schedules that day's fixed pair.
 */
using UnityEngine;
using BestHTTP;
using System;
using System.Collections.Generic;

public class MarketNotifyManager : MonoBehaviour,IUserBlobCallbacks2
{
	public static MarketNotifyManager instance = null;

    public List<int> pushConditionIDs;

    public List<int> pushFixedIDs;

    const string dateFormatString = "yyyy-MM-dd";

    int lastConditionCount = 0;

    public Dictionary<string, string> fiexedNoties;

    string lastTime = string.Empty;
    
    int maxConditionCount = 2;
    
    /// <summary>
    /// Compares today's date as yyyy-MM-dd with lastTime; an empty lastTime never matches, so it
    /// counts as a new day.
    /// </summary>
    public bool isSameDay { get { bool day = DateTime.Today.ToString(dateFormatString).Equals(lastTime); return day; } }

    DateTime lastPause;

    /// <summary>
    /// Minimum gap of 10800 seconds, three hours, between condition pushes, measured from
    /// lastPause.
    /// </summary>
    int conditionTime = 10800;

    public void Awake()
    {
        if (!GoogleSymble.isGoogle) return;
        pushConditionIDs = new List<int>();
        pushFixedIDs = new List<int>();
        instance = this;

        SVGameManager.Instance.RegisterComponentForUserBlob(this);
        SVEntityChunkManager.LoadAddedEntitiesComplete += LoadAddedEntitiesComplete;
    }

    void Start()
    {
    }

    void LoadAddedEntitiesComplete()
    {
        // On a day already handled, lastPause keeps its default DateTime value. The first pause of
        // that session then passes the three-hour check at once.
        if (isSameDay)
        {
            return;
        }
        if (!isSameDay)
        {
            lastConditionCount = 0;
            // On a new day the clock starts now, so the first condition push needs a pause more
            // than three hours after loading.
            lastPause = DateTime.Now;
            GenNewFixNots();
        }
    }

    public void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Only pauses are acted on, never resumes. lastPause moves only when a push is sent, so pauses
    /// that fail the check do not restart the three-hour wait.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (lastConditionCount < maxConditionCount)
            {
                if ((DateTime.Now - lastPause).TotalSeconds > conditionTime)
                {
                    PushNotifyMsg();
                    lastPause = DateTime.Now;
                    lastConditionCount++;
                }
            }
        }
    }

    /// <summary>
    /// Picks one random stock still running and one random shelf still upgrading. Each is sent with
    /// a delay equal to the seconds left on its job. Both can go out in one call, yet together they
    /// count once toward lastConditionCount.
    /// </summary>
    public void PushNotifyMsg()
    {
        List<StoreHouseManager.StockProgress> useablesp = StoreHouseManager.StoreHouseStockList.FindAll(v => (int)v.StockEndLeftSec > 0);
        if (useablesp != null && useablesp.Count > 0)
        {
            StoreHouseManager.StockProgress pro = useablesp[UnityEngine.Random.Range(0, useablesp.Count)];
            PushConditionOneMsg(LanguageConfManager.Instance.GetLanguageStrByKey("Notify_StockTitle"), string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("Notify_Stock"), pro.GetGoods().NameForCureentLanguage()), (int)pro.StockEndLeftSec);
        }
        List<MarketShelfData> useableShelf = DalsaVan.Singleton<SuperMarketMgr>.Instance.shelfDatas.FindAll(v => (int)(v.upgradeEndTime - SVTime.CurrentUnix()) > 0);
        if (useableShelf != null && useableShelf.Count > 0)
        {
            MarketShelfData pro = useableShelf[UnityEngine.Random.Range(0, useableShelf.Count)];
            PushConditionOneMsg(LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfUpgradeTitle"), LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfUpgrade"), (int)(pro.upgradeEndTime - SVTime.CurrentUnix()));
        }
    }

    /// <summary>
    /// The SDK is called only on Google builds, but the message is logged every time.
    /// </summary>
    void PushConditionOneMsg(string title, string msg, int sec)
    {
        if (GoogleSymble.isGoogle)
        {
            GMGSDK.sendPushDelay(title, msg, sec, pushConditionCallback);
        }
        Debug.LogError("GMGSDK.sendPushDelay:" + title + msg + " " + sec);
    }

    /// <summary>
    /// An id of -1 means nothing was scheduled, so it is not recorded.
    /// </summary>
    void pushConditionCallback(int id)
    {
        if (id == -1)
        {
            return;
        }
        pushConditionIDs.Add(id);
        Debug.Log("GMGSDK.sendPushDelay add: " + id);
    }

    void delConditionCallback(int id)
    {
        pushConditionIDs.Remove(id);
        Debug.Log("GMGSDK.delPushDelay remove: " + id);
    }

    void pushFixedCallback(int id)
    {
        if (id == -1)
        {
            return;
        }
        pushFixedIDs.Add(id);
        Debug.Log("GMGSDK.sendPushFixed add: " + id);
    }

    /// <summary>
    /// Removing the last fixed id schedules a fresh pair at once.
    /// </summary>
    void delFixedCallback(int id)
    {
        pushFixedIDs.Remove(id);
        Debug.Log("GMGSDK.delPushFixed remove: " + id);
        if (pushFixedIDs.Count == 0)
        {
            GenNewFixNots();
        }
    }

    /// <summary>
    /// Builds four title-to-text pairs keyed by localized title, so the four titles must differ or
    /// Add throws. Two different pairs are drawn at random: the first is scheduled for 12:00 today
    /// and the second for 20:00. lastTime is set only after both are sent.
    /// </summary>
    void GenNewFixNots()
    {
        fiexedNoties = new Dictionary<string, string>();
        fiexedNoties.Add(LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfSoldTitle"), LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfSold"));
        fiexedNoties.Add(LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfCustomComingTitle"), LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfCustomComing"));
        fiexedNoties.Add(LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfOfflineInComeTitle"), LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfOfflineInCome"));
        fiexedNoties.Add(LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfStarComingTitle"), LanguageConfManager.Instance.GetLanguageStrByKey("Notify_ShelfStarComing"));
        List<string> keys = new List<string>();
        foreach (string key in fiexedNoties.Keys)
        {
            keys.Add(key);
        }
        Debug.Log("Push : GenNewFixNots");
        int ran = UnityEngine.Random.Range(0, keys.Count);

        string key1 = keys[ran];
        DateTime dt = DateTime.Now.Date.AddHours(12);
        GMGSDK.sendPushAtTime(key1, fiexedNoties[key1], dt, pushFixedCallback);
        keys.RemoveAt(ran);
        ran = UnityEngine.Random.Range(0, keys.Count);

        string key2 = keys[ran];
        dt = DateTime.Now.Date.AddHours(20);
        GMGSDK.sendPushAtTime(key2, fiexedNoties[key2], dt, pushFixedCallback);

        lastTime = DateTime.Today.ToString(dateFormatString);
    }

    #region IUserBlobCallbacks2 Members

    /// <summary>
    /// Saves the day and the count, plus the fixed ids with -1 and repeats dropped, each keyed by
    /// its own string form.
    /// </summary>
    BlobSaveDictionary IUserBlobCallbacks2.GetBlobDataToSave()
    {
        BlobSaveDictionary saveDic = new BlobSaveDictionary();
        saveDic.Add("lastTime", lastTime);
        saveDic.Add("lastConditionCount", lastConditionCount);
        BlobSaveDictionary fixedNotDic = new BlobSaveDictionary();
        foreach (int key in pushFixedIDs)
        {
            LtLog.Info("sdk", "pushFixedIDs index : " + key);
            if (key == -1)
            {
                continue;
            }
            if (fixedNotDic.Containskey(key + ""))
            {
                continue;
            }
            fixedNotDic.Add(key + "", key);
        }
        saveDic.Add("FixedNots", fixedNotDic);
        return saveDic;
    }

    void IUserBlobCallbacks2.RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // Today's reminders, once made, stay made (and counted): the login's record that loads
        // after them may still carry an earlier day; one of today keeps the reminders it counted
        // (a start with no local save made today's pair before it came, counting none).
        string savedTime = LTUtil.GetOrDefault<string>(membersAndValues, "lastTime", string.Empty);
        int savedCount = LTUtil.GetOrDefault<int>(membersAndValues, "lastConditionCount", 0);
        // Example: today's local count is 1 and the saved count for today is 2, which gives 2. A
        // saved earlier day is ignored when lastTime is already today.
        if (!isSameDay)
        {
            lastTime = savedTime;
            lastConditionCount = savedCount;
        }
        else if (savedTime == lastTime)
        {
            lastConditionCount = Math.Max(lastConditionCount, savedCount);
        }
        Dictionary<string, object> fixedNotDic = LTUtil.GetDictionary(membersAndValues, "FixedNots");
        if (fixedNotDic != null)
        {
            foreach (string key in fixedNotDic.Keys)
            {
                // Restored ids are appended to the list already held, so an id can appear twice
                // until the next save drops repeats.
                pushFixedIDs.Add(Convert.ToInt32(fixedNotDic[key]));
            }
        }
    }

    #endregion
}
