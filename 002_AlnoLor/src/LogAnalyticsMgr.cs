/*
 * Builds analytics events as string-to-string dictionaries, serializes them to JSON and hands them
 * to LAnalytics.LogUploader under ids such as "gain", "use", "showPage", "level", "goldpass" and
 * "home". Most Send methods upload at once. Log instead queues an event, and Update drains that
 * queue one entry every two seconds. GainLog batches repeated gains per item and page in dicItems
 * and queues a "gain" event only after more than 30 further calls for that key. OnApplicationPause
 * flushes the pending item 2, page 1000 batch. Awake sets the static instance that GainLog uses to
 * queue.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using DalsaVan;

/// <summary>
/// Key for GainLog batching; as a struct with default equality, two keys match when both item and
/// page are equal.
/// </summary>
public struct GainLogKey
{
    public int item;
    public int page;

}

/// <summary>
/// Running totals for one GainLog key: logCount counts the calls after the first, count sums the
/// amounts, and total keeps the last total passed in.
/// </summary>
public struct GainLogValue
{
    public int logCount;
    public int count;
    public int total;
}

public class LogAnalyticsManager : MonoBehaviour
{
    bool ready = false;
    [HideInInspector]
    public static LogAnalyticsManager instance;


    /// <summary>
    /// Seconds built up toward the next send from the logs queue; it only grows while the queue has
    /// entries.
    /// </summary>
    float dt;
    /// <summary>
    /// First-in, first-out queue of (event id, JSON) pairs, filled by Log and emptied by Update.
    /// </summary>
    List<KeyValuePair<string, string>> logs = new List<KeyValuePair<string, string>>();

    /// <summary>
    /// Pending GainLog batches; entries are reset to zeros after a flush, never removed.
    /// </summary>
    Dictionary<GainLogKey, GainLogValue> dicItems = new Dictionary<GainLogKey, GainLogValue>();

    float lastSendTime = -1;


    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The first call for a key stores logCount 0, so the first flush comes on the 32nd call: calls
    /// 2 to 32 raise logCount to 31, which passes the &gt; 30 test. After a flush the entry is
    /// zeroed, so later flushes come every 31 calls and count then sums only the amounts since the
    /// reset.
    /// </summary>
    public void GainLog(int item, int count, int page, int total)
    {
        GainLogValue tmpValue;
        GainLogKey key = new GainLogKey { item = item, page = page };
        if (dicItems.TryGetValue(key, out tmpValue))
        {
            tmpValue.logCount += 1;
            tmpValue.count += count;
            tmpValue.total = total;
            // GainLogValue is a struct, so the changed copy must be written back or the stored
            // entry stays as it was.
            dicItems[key] = tmpValue;
        }
        else
        {
            tmpValue = new GainLogValue { logCount = 0, count = count, total = total };
            dicItems.Add(key, tmpValue);
        }
        GainLogValue logValue = dicItems[key];
        if(logValue.logCount > 30)
        {
            Dictionary<string, string> args = new Dictionary<string, string> { { "page", page.ToString() } };
            // Only item 1 (sent as cash with the current "key" balance) and item 2 (sent as coin
            // with the "coin" balance) add amounts. Any other item, or a batch whose count is 0,
            // sends just the page.
            if (key.item == 1)
            {
                if (dicItems[key].count != 0)
                {
                    args.Add("cash",dicItems[key].count.ToString());
                    args.Add("cashTotal",InventoryHelper.Currency.GetCount("key").ToString());
                }
            }
            if (key.item == 2)
            {
                if (dicItems[key].count != 0)
                {
                    args.Add("coin",dicItems[key].count.ToString());
                    args.Add("coinTotal",InventoryHelper.Currency.GetCount("coin").ToString());
                }
            }
            // Goes through the Log queue rather than straight to the uploader, so Update sends it
            // in turn, at most one event per two seconds.
            instance.Log("gain", UCommonModule.Json.Serialize(args));
            dicItems[key] = new GainLogValue { logCount = 0, count = 0, total = 0 }; 
        }
       
    }

    /// <summary>
    /// Unity calls this with true when the app is paused. Only the item 2, page 1000 batch is
    /// flushed here, and only if it has had at least one call after its first; every other key
    /// keeps its pending totals. The event is uploaded directly, so it does not wait on the Update
    /// queue.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            GainLogKey key = new GainLogKey { item = 2, page = 1000 };
            if (dicItems.ContainsKey(key))
            {
                if (dicItems[key].logCount > 0)
                {
                    Dictionary<string, string> args = new Dictionary<string, string> { { "page", key.page.ToString() } };
                    if (key.item == 1)
                    {
                        if (dicItems[key].count != 0)
                        {
                            args.Add("cash", dicItems[key].count.ToString());
                            args.Add("cashTotal", InventoryHelper.Currency.GetCount("key").ToString());
                        }
                    }
                    if (key.item == 2)
                    {
                        if (dicItems[key].count != 0)
                        {
                            args.Add("coin", dicItems[key].count.ToString());
                            args.Add("coinTotal", InventoryHelper.Currency.GetCount("coin").ToString());
                        }
                    }

                    LAnalytics.LogUploader.sendGameLog("gain", UCommonModule.Json.Serialize(args));
                    dicItems[key] = new GainLogValue { logCount = 0, count = 0, total = 0 };

                }
            }
        }
    }

    /// <summary>
    /// Only enqueues; nothing is sent until Update reaches this entry.
    /// </summary>
    public void Log(string id,string json)
    {
        logs.Add(new KeyValuePair<string, string>(id, json));
    }

    /// <summary>
    /// Sends the oldest queued event once more than 2 seconds have built up, then resets the timer
    /// to 0, dropping any excess. A backlog of five events therefore takes a little over ten
    /// seconds to drain.
    /// </summary>
    void Update()
    {
        if (logs.Count == 0)
            return;
        dt += Time.deltaTime;
        if (dt > 2)
        {
            Debug.LogError("sendLog => " + logs[0].Key + " " + logs[0].Value);
            LAnalytics.LogUploader.sendGameLog(logs[0].Key,logs[0].Value);
            logs.RemoveAt(0);
            dt = 0;
        }
    }


    /// <summary>
    /// 记录获取的数量
    /// </summary>
    /// <param name="page">来源页面</param>
    /// <param name="key">获得的宝石数</param>
    /// <param name="coin">获得的金币数</param>
    /// <param name="researchPoint">获得的研究点</param>
    public void SendGainLog(int page, int key, int coin, int researchPoint)
    {
        // Uploads one "gain" event at once. Each currency appears only when its amount is
        // non-zero, paired with the current balance: key gives cash and cashTotal, coin gives coin
        // and coinTotal, and researchPoint gives research and researchTotal from "YJ_A". For
        // example, page 3 with only coin 50 sends page, coin and coinTotal.
        Dictionary<string, string> args = new Dictionary<string, string> { { "page", page.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
            args.Add("cashTotal", InventoryHelper.Currency.GetCount("key").ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
            args.Add("coinTotal", InventoryHelper.Currency.GetCount("coin").ToString());
        }

        if (researchPoint != 0)
        {
            args.Add("research", researchPoint.ToString());
            args.Add("researchTotal", InventoryHelper.Currency.GetCount("YJ_A").ToString());
        }
        LAnalytics.LogUploader.sendGameLog("gain",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("gain:page:{0},cash:{1},coin:{2},research:{3}", page, key, coin, researchPoint);
    }

    //记录全局的使用统计
    public void SendUseLog(int itemId, int key, int coin)
    {
        // Unlike the gain events, "use" events carry only the spent amounts, with no current
        // balances.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", itemId.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},cash:{1},coin:{2}",itemId, key, coin);
    }

    //记录页面访问情况
    public void SendShowPageLog(int pageId, bool showPay = false)
    {
        // Total pay from GMGSDK.TotalPay is added only when showPay is true; otherwise the event
        // holds just the page id.
        Dictionary<string, string> args = new Dictionary<string, string> { { "page", pageId.ToString() } };
        if (showPay)
        {
            args.Add("pay", GMGSDK.TotalPay.ToString());
        }

        LAnalytics.LogUploader.sendGameLog("showPage",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("showPage:page:{0},pay:{1}",pageId, showPay);
    }

    //用户升级
    public void SendPriseLevelLog(int mlevel)
    {
        // Every field is always sent, including zero balances: the new level, the current key and
        // coin balances, and total pay.
        Dictionary<string, string> args = new Dictionary<string, string> { { "mlevel", mlevel.ToString() }, {"cash",InventoryHelper.Currency.GetCount("key").ToString()},{"coin",InventoryHelper.Currency.GetCount("coin").ToString()},{"pay",GMGSDK.TotalPay.ToString()} };

        LAnalytics.LogUploader.sendGameLog("level",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:mlevel:{0},cash:{1},coin:{2},pay:{3}", mlevel,InventoryHelper.Currency.GetCount("key"), InventoryHelper.Currency.GetCount("coin"),GMGSDK.TotalPay.ToString());
    }

    //购买的统计
    public void SendPurchaseLog(int itemId, int itemCount, int itemLevel, int key, int coin)
    {
        // Adds the current level from SuperMarketMgr.Instance.curPriseLevel, so
        // SuperMarketMgr.Instance must exist before this is called; cash and coin appear only when
        // non-zero.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", itemId.ToString() } ,{"goodLevel",itemLevel.ToString()},{"number",itemCount.ToString()},{"mlevel",SuperMarketMgr.Instance.curPriseLevel.ToString()}};
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use", UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},goodLevel:{1},number:{2},mlevel:{3},cash:{4},coin:{5}",itemId,itemLevel,itemCount,SuperMarketMgr.Instance.curPriseLevel, key, coin);
    }

    public void SendBuyDecorationLog(int itemId, int itemCount, int key, int coin)
    {
        // Same shape as SendPurchaseLog, minus the goodLevel field.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", itemId.ToString() }, { "number", itemCount.ToString() }, { "mlevel", SuperMarketMgr.Instance.curPriseLevel.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use", UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},number:{1},mlevel:{2},cash:{3},coin:{4}",itemId,itemCount,SuperMarketMgr.Instance.curPriseLevel, key, coin);
    }

    //升级员工

    public void SendStarNpcLog(int starId,int starlevel, int key, int coin)
    {
        // Object id plus level, with cash and coin only when non-zero; most of the "use" methods
        // below follow this same shape.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", starId.ToString() }, {"level",starlevel.ToString()} };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use", UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2}",starId, key, coin,starlevel);
    }

    //升级技能
    public void SendSkillLog(int skillId,int skilllevel, int key, int coin)
    {
        // Same shape as SendStarNpcLog: skill id as object and the skill level as level.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", skillId.ToString() }, { "level", skilllevel.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use", UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2}", skillId, key, coin, skilllevel);
    }

    //机器人派遣
    public void SendRobotLog(int day, int key, int coin)
    {
        // The object id is the fixed string "60000", and the number of days goes in its own day
        // field.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", "60000" }, { "day",day.ToString()} };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},cash:{1},coin:{2},day:{3}", 60000, key, coin,day);
    }

    //升级建筑物
    public void SendHousesAndShopsLog(int buildingId,int buildingLevel, int key, int coin)
    {
        // Building id and level as object and level, with the usual optional cash and coin.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", buildingId.ToString() }, { "level", buildingLevel.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2}", buildingId, key, coin,buildingLevel);
    }

    //建造停车场
    public void SendCarParkingLotLog(int parkId, int level, int key, int coin)
    {
        // Parking lot id and level, in the same object and level shape.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", parkId.ToString() }, { "level", level.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2}", parkId, key, coin,level);
    }

    //购买车辆
    public void SendBuyCarLog(int carId, int key, int coin)
    {
        // Only the car id is always present; cash and coin are omitted when zero.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", carId.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},cash:{1},coin:{2}", carId, key, coin);
    }
    //任务完成时记录
    public void SendTaskCompeleteLog(int pageId, int taskType, int key, int coin)
    {
        // Reported under "gain" rather than "use" and keyed by page like SendGainLog, but with no
        // current balances.
        Dictionary<string, string> args = new Dictionary<string, string> { { "page", pageId.ToString() }, { "task", taskType.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("gain",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("gain:page:{0},cash:{1},coin:{2},task:{3}",pageId,key,coin,taskType);
    }
    //购买仓库
    public void SendWarehouseLog(int warehouseId, int capacity, int key, int coin)
    {
        // The capacity is sent under the warehouse field rather than level.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", warehouseId.ToString() }, {"warehouse",capacity.ToString()} };
        if (key != 0)
        {
            args.Add("cash",key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin",coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use", UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},cash:{1},coin:{2},warehouse:{3}", warehouseId, key, coin, capacity);
    }

    //购买队列
    public void SendPurchaseQueueLog(int QueueId, int capacity, int key, int coin)
    {
        // The capacity here is sent under the level field.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", QueueId.ToString() }, { "level", capacity.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2}", QueueId, key, coin, capacity);
    }

    //升级市场扩容
    public void SendMarketExtendLog(int extendId,int level, int key, int coin)
    {
        // Adds the current level from SuperMarketMgr.Instance alongside the extension's own level.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", extendId.ToString() }, {"level",level.ToString()},{"mlevel",SuperMarketMgr.Instance.curPriseLevel.ToString()} };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2},mlevel:{4}",extendId, key, coin,level,SuperMarketMgr.Instance.curPriseLevel);
    }

    //升级货架

    public void SendShelfLog(int shelfId, int level, int key, int coin)
    {
        // Shelf id and level, in the same object and level shape.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", shelfId.ToString() }, { "level", level.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use", UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2}", shelfId, key, coin, level);
    }
    //升级product
    public void SendGoodsLog(int goodsId, int level, int key, int coin,int researchPoint)
    {
        // The only "use" event that can carry research points, which are left out when zero, like
        // cash and coin.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", goodsId.ToString() }, { "level", level.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        if(researchPoint != 0)
        {
            args.Add("research",researchPoint.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},level:{3},cash:{1},coin:{2},research:{4}", goodsId, key, coin, level,researchPoint);
    }

    //秒杀产品
    public void SendSpeedUpLog(int speedUpId, int key, int coin)
    {
        // Only the speed-up id is always present; cash and coin are omitted when zero.
        Dictionary<string, string> args = new Dictionary<string, string> { { "object", speedUpId.ToString() } };
        if (key != 0)
        {
            args.Add("cash", key.ToString());
        }
        if (coin != 0)
        {
            args.Add("coin", coin.ToString());
        }
        LAnalytics.LogUploader.sendGameLog("use",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("use:object:{0},cash:{1},coin:{2}", speedUpId, key, coin);
    }

    //购买gp
    public void SendGoldPassLog(int level, int cash, bool isPay)
    {
        // A separate "goldpass" event. cash is always sent, even at 0, and isPay is written as "1"
        // or "0".
        Dictionary<string, string> args = new Dictionary<string, string> { { "level", level.ToString() }, {"cash",cash.ToString()},{"ispay",isPay?"1":"0" } };
        LAnalytics.LogUploader.sendGameLog("goldpass",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("goldpass:level:{0},cash:{1},ispay:{2}", level,cash, isPay);
    }
    //登录后记录
    public void SendHomeLog()
    {
        // A snapshot of current state: level, both balances, today's income as turnover, and the
        // StoreHouseManager item count as warehouse. It needs SuperMarketMgr.Instance to exist.
        Dictionary<string, string> args = new Dictionary<string, string> { { "mlevel", SuperMarketMgr.Instance.curPriseLevel.ToString() }, { "cash", InventoryHelper.Currency.GetCount("key").ToString() }, { "coin", InventoryHelper.Currency.GetCount("coin").ToString() }, { "turnover", SuperMarketMgr.Instance.mTodayIncome.ToString() }, { "warehouse", StoreHouseManager.TotalItemCount.ToString() } };
        LAnalytics.LogUploader.sendGameLog("home",UCommonModule.Json.Serialize(args));
        Debug.LogErrorFormat("home:mlevel:{0},cash:{1},coin:{2},turnover:{3},warehouse:{4}", SuperMarketMgr.Instance.curPriseLevel, InventoryHelper.Currency.GetCount("key"), InventoryHelper.Currency.GetCount("coin"), SuperMarketMgr.Instance.mTodayIncome.ToString(), StoreHouseManager.TotalItemCount.ToString());
    }


    
}
