/*
 * Holds the player's supermarket in one object reached through Instance, plus a second set of
 * shelf, decoration, shop and house lists used while visiting a friend's market. The static add
 * methods change prise, energy and income and raise MarketNotifications with the new values. The
 * instance methods keep decoration counts, shelf-decoration counts and spending totals. Timed
 * checks here compare against the device clock from SVTime.CurrentUnix, not the server clock.
 */
using System.Collections.Generic;
using UnityEngine;
using DalsaVan;

/// <summary>
/// 超市数据: the supermarket's state that MarketDataManager saves to and restores from the user
/// blob (level, prise, energy, shelves, goods, sold units, decorations, shops, houses, logs), and
/// the rules that change it.
/// </summary>
public class SuperMarketMgr : Singleton<SuperMarketMgr>
{
    public MarketLevel mMarketLevel = MarketLevel.Market_LV_1;
    public int mPrise;
    public int mEnergy;
    public long mBurstEndTime;
    public float mBurstRemainTime;
    public long mOfflineTime;
    public long mPauseTime;
    public int mGameTimes;
    public int mTodayIncome;

    /// <summary>The time-limited offer's end; a new market's runs six hours, as a save without one restores.</summary>
    public long LimitEndTime = SVTime.CurrentUnix() + 6 * 3600;
    public long LimitStartTime;
    public int SkillAddStockCount;
    public long RobotEndTime;
    public int DecorateCoins, DecorateCashs;
    public int SkillCoins, SkillCashs;
    public int ShopCoins, ShopCashs;
    public int HouseCoins, HouseCashs;
    public int StarCoins, StarCashs;
    public bool Comment;
    public int CashierType;
    public long carChargeCoin, carChargeKey;
    public long carParkChargeCoin, carParkChargeKey;
    public int SpeedupByCash;
    public int HireRobot;
    public int VideoNum;
    public int IsBlack;

    public List<MarketShelfData> shelfDatas = new List<MarketShelfData>();
    public List<MarketShelfGoodData> shelfGoodsDatas = new List<MarketShelfGoodData>();
    public List<MarketSoldUnit> soldUnitDatas = new List<MarketSoldUnit>();
    public List<MarketNpcBuyerUnit> npcBuyerUnitDatas = new List<MarketNpcBuyerUnit>();
    public List<MarketDeoLoadData> decorateLoadDatas = new List<MarketDeoLoadData>();
    public List<MarketDeoNumData> decorateNumDatas = new List<MarketDeoNumData>();
    /// <summary>
    /// Keyed by decoration id; GetShelfDecorateNumData adds an entry on first use.
    /// </summary>
    public Dictionary<int, MarketShelveNumData> shelveNumDatas = new Dictionary<int, MarketShelveNumData>();
    public List<MarketConsumeLogData> consumeLogDatas = new List<MarketConsumeLogData>();
    public List<MarketShopData> shopDatas = new List<MarketShopData>();
    public List<MarketHouseData> houseDatas = new List<MarketHouseData>();
    public List<MarketGoodsUpGradeData> goodsUpGradeDatas = new List<MarketGoodsUpGradeData>();
    public List<SkillData> skillDatas = new List<SkillData>();

    // 好友超市 (visit mode)
    public List<MarketShelfData> someoneShelfDatas = new List<MarketShelfData>();
    /// <summary>
    /// AddShopData and AddHouseData choose between these and the player's own lists through
    /// MarketHud.isVisitMode.
    /// </summary>
    public List<MarketShelfGoodData> someoneShelfGoodsDatas = new List<MarketShelfGoodData>();
    public List<MarketDeoLoadData> someoneDecorateLoadDatas = new List<MarketDeoLoadData>();
    public List<MarketShopData> someoneShopDatas = new List<MarketShopData>();
    public List<MarketHouseData> someoneHouseDatas = new List<MarketHouseData>();

    /// <summary>声望等级, from the prise total and the prise level table.</summary>
    public int curPriseLevel
    {
        // Recomputed from mPrise on every read; 0 while MarketConfManager.instance is null.
        get { return MarketConfManager.instance == null ? 0 : MarketConfManager.instance.GetPriseLevel(mPrise); }
    }

    /// <summary>The restock robot works while its hire has not run out.</summary>
    public bool RobotAlreadyBuy
    {
        // A RobotEndTime of 0, or one in the past, reads false.
        get { return RobotEndTime > SVTime.CurrentUnix(); }
    }

    #region 好评 能量 收入
    public static void AddPrise(int value, bool raise)
    {
        // Zero returns before any notification.
        if (value == 0) return;
        // Read before the add so that a change of level can be detected. A call with raise false
        // changes the level silently, and a later call compares only against its own starting
        // level, so that change is never announced. Negative values can lower the level and raise
        // the same level notification.
        int oldLevel = Instance.curPriseLevel;
        Instance.mPrise += value;
        if (raise)
        {
            MarketNotifications.RaiseMarketPraise(Instance.mPrise);
            if (Instance.curPriseLevel != oldLevel)
            {
                MarketNotifications.RaiseMarketPriseLevel(Instance.curPriseLevel);
            }
        }
    }

    /// <summary>Energy fills up to the burst threshold and no further.</summary>
    public static void AddEnergy(int value, bool raise)
    {
        // With threshold T, energy at T−5 plus 10 becomes T, and a negative value stops at 0; the
        // notification is raised even when clamping leaves the value unchanged.
        Instance.mEnergy = Mathf.Clamp(Instance.mEnergy + value, 0, MarketConst.burstNeedEnergy);
        if (raise)
        {
            MarketNotifications.RaisePopularityChange(Instance.mEnergy);
        }
    }

    public static void AddIncome(int value)
    {
        Instance.mTodayIncome += value;
        // Raised on every call, with the new total.
        MarketNotifications.RaiseMarketTodayIncomeChange(Instance.mTodayIncome);
    }
    #endregion

    #region 货架 商品
    public static MarketShelfGoodData GetGoodData2ShelfData(int goodId, int shelfId)
    {
        // Searches only the player's own shelves, even in visit mode; null when that good is not
        // on that shelf.
        return Instance.shelfGoodsDatas.Find(v => v.id == goodId && v.shelfId == shelfId);
    }

    public bool isGoodsAuthorize(int goodId)
    {
        // True if any shelf carries the good with authorize set.
        return shelfGoodsDatas.Exists(v => v.id == goodId && v.authorize);
    }

    /// <summary>The key price of a good's restock cost: one key per 100 coins, at least one.</summary>
    public int GoodsPrice(int restockPrice)
    {
        // Integer division: 250 gives 2, 199 gives 1, and anything under 200 gives 1.
        return Mathf.Max(1, restockPrice / 100);
    }
    #endregion

    #region 商店 房屋
    public static MarketShopData AddShopData(int id, int category)
    {
        MarketShopData data = new MarketShopData(id, category);
        // The flag is read at each call, so the data goes to the friend's lists only while visit
        // mode is on.
        if (MarketHud.isVisitMode) Instance.someoneShopDatas.Add(data);
        else Instance.shopDatas.Add(data);
        return data;
    }

    public static MarketHouseData AddHouseData(int id)
    {
        MarketHouseData data = new MarketHouseData(id);
        if (MarketHud.isVisitMode) Instance.someoneHouseDatas.Add(data);
        else Instance.houseDatas.Add(data);
        return data;
    }

    /// <summary>0..1 through a shop's running output or upgrade time; -1 when nothing runs.</summary>
    public float GetShopUpGradeProgress(MarketShopData data)
    {
        // Also -1 for null data.
        if (data == null || data.outputEndTime <= data.outputStartTime) return -1;
        // With start 1000, end 1100 and now 1050, the result is 0.5; before the start it clamps to
        // 0, and after the end to 1.
        float progress = (float)(SVTime.CurrentUnix() - data.outputStartTime) / (data.outputEndTime - data.outputStartTime);
        return Mathf.Clamp01(progress);
    }

    public bool ShopsMaxLevel()
    {
        // An empty list gives false; a shop whose NextShopConf is null counts as at its top level,
        // and houses below work the same way.
        return shopDatas.Count > 0 && shopDatas.TrueForAll(v => v.NextShopConf == null);
    }

    public bool HousesMaxLevel()
    {
        return houseDatas.Count > 0 && houseDatas.TrueForAll(v => v.NextHouseConf == null);
    }
    #endregion

    #region 装饰
    public int GetDecorateCount(int id)
    {
        MarketDeoNumData data = decorateNumDatas.Find(v => v.id == id);
        // 0 for an id never stored.
        return data == null ? 0 : data.curNum;
    }

    public void AddDecorate(int id, int count)
    {
        MarketDeoNumData data = decorateNumDatas.Find(v => v.id == id);
        // The first add makes the entry; later adds raise curNum.
        if (data == null) decorateNumDatas.Add(new MarketDeoNumData(id, count));
        else data.curNum += count;
    }

    public void RemoveDecorate(int id, int count)
    {
        MarketDeoNumData data = decorateNumDatas.Find(v => v.id == id);
        // An unknown id does nothing, and the count never goes below 0.
        if (data != null) data.curNum = Mathf.Max(0, data.curNum - count);
    }

    /// <summary>A placed decoration goes back into the box: its slot is freed and the count rises.</summary>
    public void DecorateBackStorage(MarketDecorateConf conf, int containerId)
    {
        // The container key puts the kind ahead of the slot: kind 0 with container 5 gives 1005,
        // kind 2 gives 3005. Every slot entry with that key and id is removed, and the count still
        // rises by one if none matched.
        decorateLoadDatas.RemoveAll(v => v.ContainerId == (conf.kind + 1) * 1000 + containerId && v.DecorateId == conf.id);
        AddDecorate(conf.id, 1);
    }

    /// <summary>The stored count of a shelf decoration; an entry is made on first use.</summary>
    public MarketShelveNumData GetShelfDecorateNumData(int id)
    {
        MarketShelveNumData data;
        // Even a read stores a new entry, with num at its default and type taken from the shelf
        // decoration config when one is found.
        if (!shelveNumDatas.TryGetValue(id, out data))
        {
            data = new MarketShelveNumData();
            data.id = id;
            MarketShelveDecorateConf conf;
            if (MarketConfManager.instance != null && MarketConfManager.instance.marketshelveDecorateDic.TryGetValue(id, out conf))
            {
                data.type = conf.type;
            }
            shelveNumDatas.Add(id, data);
        }
        return data;
    }

    public void RemoveShelfDecorate(int id, int count)
    {
        MarketShelveNumData data = GetShelfDecorateNumData(id);
        // Creates the entry when it is missing and stops the count at 0.
        data.num = Mathf.Max(0, data.num - count);
    }
    #endregion

    #region 消费统计
    static bool IsCash(string key)
    {
        // Any other key, including null, counts as coins.
        return key == "cash" || key == "diamond";
    }

    public void CountForDecorate(string key, int amount)
    {
        if (IsCash(key)) DecorateCashs += amount; else DecorateCoins += amount;
    }

    public void CountForShopUpgrade(string key, int amount)
    {
        if (IsCash(key)) ShopCashs += amount; else ShopCoins += amount;
    }

    public void CountForStarUpgrade(string key, int amount)
    {
        if (IsCash(key)) StarCashs += amount; else StarCoins += amount;
    }

    /// <summary>One record per consume type: the amount spent and the number of purchases.</summary>
    public void SaveConsumeLog(ConsumeType type, int amount, int count, string key)
    {
        int id = (int)type;
        // One record per type id; two calls for the same type with (50, 1) and (30, 1) leave time
        // 80 and count 2, since the spent amount accumulates in time.
        MarketConsumeLogData log = consumeLogDatas.Find(v => v.id == id);
        if (log == null)
        {
            consumeLogDatas.Add(new MarketConsumeLogData(id, amount, count));
        }
        else
        {
            log.time += amount;
            log.count += count;
        }
    }
    #endregion
}
