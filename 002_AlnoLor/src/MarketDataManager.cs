/*
 * Saves and restores the supermarket game state kept on SuperMarketMgr and SuperMarket to and from
 * the user blob, loads a friend's saved market for a visit, and reports what the player has spent.
 * Awake registers the component for the user blob. GetBlobDataToSave writes thirteen nested
 * sections under fixed "Farm_..." names, and RestoreFromBlobData reads those same names back. A
 * visit runs ReceiveFriendBlob, which stores the downloaded bytes locally, then LoadFriendBlob,
 * which fills the someone* lists and opens the visit HUD; a delayed request then hands the
 * friend's work info to DisposeGetWorkInfo. DataStatistics runs one second after scene entities
 * finish loading and sends a "|"-joined string of thirteen coin/key totals.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MarketDataManager : MonoBehaviour, IUserBlobCallbacks2
{
    /// <summary>
    /// Set in Awake, so the most recently awakened component is the one every static caller and
    /// delayed callback reaches.
    /// </summary>
    public static MarketDataManager Instance;
    public int offline_prise;
    public int offline_energy;
    public int offline_coins;

    /// <summary>
    /// Start seeds this with "prise" and "marketLevel" at 0, but only while it is still empty.
    /// </summary>
    public Dictionary<string, int> antiCheats = new Dictionary<string, int>();

    /// <summary>
    /// Built by DataStatistics as segments of the form "category_coin-key" joined by "|", for
    /// example "1_500-3|2_0-0|..." for thirteen categories.
    /// </summary>
    public string Statistics = string.Empty;

    public void Awake()
    {
        // Instance is assigned before registration so that any blob callback made during
        // registration can already reach it.
        Instance = this;

        SVGameManager.Instance.RegisterComponentForUserBlob(this);

        // Exposes the current prise level to ProtoExpression expressions under the name
        // "getMarketPriseLevel"; the handler is getMarketPriseLevel below.
        ProtoExpression.RegisterFunction("getMarketPriseLevel", null, getMarketPriseLevel);
        // The handler is removed again in OnDestroy; otherwise the static event would keep calling
        // into a destroyed component.
        SVEntityChunkManager.LoadAddedEntitiesComplete += LoadAddedEntitiesComplete;
    }

    // 有场景物体被加到SVEntityChunkManager时的回調
    private void LoadAddedEntitiesComplete()
    {
        // 等待一次、保证数据在场景数量之后加載
        CoroutineHelper.StartYieldWaitSecondsCallback(1.0f, () => {
            // Runs one second after the entity load completes, so the shelves, shops and houses
            // that DataStatistics walks are already in the scene.
            DataStatistics();
        });
    }

    private object getMarketPriseLevel(object[] args)
    {
        // Checks the arguments against the registered function name before the level is returned.
        ProtoExpression.CheckArgCount("getMarketPriseLevel", args);
        return SuperMarketMgr.Instance.curPriseLevel;
    }

    void Start()
    {
        // Dictionary.Add throws on a duplicate key, so the two entries are added only when nothing
        // has been put in yet.
        if (antiCheats.Count == 0)
        {
            antiCheats.Add("prise", 0);
            antiCheats.Add("marketLevel", 0);
        }
    }

    void OnDestroy()
    {
        // Pairs with the subscription in Awake.
        SVEntityChunkManager.LoadAddedEntitiesComplete -= LoadAddedEntitiesComplete;
    }
    private static System.Action bfn;
    /// <summary>
    /// Builds one BlobSaveDictionary per section from the live managers and nests all thirteen
    /// under their "Farm_..." names. Every section is added even when its source list is null or
    /// empty; RestoreFromBlobData then sees an empty dictionary and clears the matching list.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary marketBlob = new BlobSaveDictionary();

        BlobSaveDictionary c_MarketData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketShelfData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketShelfGoodData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketShelfSoldData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketNpcBuyerData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketDecorateLoadData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketDecorateNumData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketShelfDecorateNumData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketLogData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketShopData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketHouseData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketGoodsUpGradeData = new BlobSaveDictionary();
        BlobSaveDictionary c_MarketSkillData = new BlobSaveDictionary();

        // The enum is stored as an int; RestoreFromBlobData casts it back and uses 1 when the key
        // is absent.
        c_MarketData.Add("marketLevel", (int)SuperMarketMgr.Instance.mMarketLevel);
        c_MarketData.Add("prise", SuperMarketMgr.Instance.mPrise);
        c_MarketData.Add("energy", SuperMarketMgr.Instance.mEnergy);
        c_MarketData.Add("burstEndTime", SuperMarketMgr.Instance.mBurstEndTime);
        c_MarketData.Add("burstRemainTime", SuperMarketMgr.Instance.mBurstRemainTime);
        c_MarketData.Add("offLineTime", SuperMarketMgr.Instance.mOfflineTime);
        c_MarketData.Add("pauseTime", SuperMarketMgr.Instance.mPauseTime);
        c_MarketData.Add("gameTimes", SuperMarketMgr.Instance.mGameTimes);
        c_MarketData.Add("todayIncom", SuperMarketMgr.Instance.mTodayIncome);
        c_MarketData.Add("inGameTime", MarketOfflineManager.Instance.inGameTime);
        c_MarketData.Add("limitEndTime", SuperMarketMgr.Instance.LimitEndTime);
        c_MarketData.Add("limitStartTime", SuperMarketMgr.Instance.LimitStartTime);
        c_MarketData.Add("skillAddStockCount", SuperMarketMgr.Instance.SkillAddStockCount);
        c_MarketData.Add("robotEndTime", SuperMarketMgr.Instance.RobotEndTime);
        c_MarketData.Add("decorateCoins", SuperMarketMgr.Instance.DecorateCoins);
        c_MarketData.Add("decorateCashs", SuperMarketMgr.Instance.DecorateCashs);
        c_MarketData.Add("skillCoins", SuperMarketMgr.Instance.SkillCoins);
        c_MarketData.Add("skillCashs", SuperMarketMgr.Instance.SkillCashs);
        c_MarketData.Add("shopCoins", SuperMarketMgr.Instance.ShopCoins);
        c_MarketData.Add("shopCashs", SuperMarketMgr.Instance.ShopCashs);
        c_MarketData.Add("houseCoins", SuperMarketMgr.Instance.HouseCoins);
        c_MarketData.Add("houseCashs", SuperMarketMgr.Instance.HouseCashs);
        c_MarketData.Add("starCoins", SuperMarketMgr.Instance.StarCoins);
        c_MarketData.Add("starCashs", SuperMarketMgr.Instance.StarCashs);
        c_MarketData.Add("comment", SuperMarketMgr.Instance.Comment);
        c_MarketData.Add("cashiertype", SuperMarketMgr.Instance.CashierType);
        // The coin and key counts are packed into one "coin-key" string, for example 300 and 2
        // become "300-2". RestoreFromBlobData splits that string on '-'.
        c_MarketData.Add("carCharge", SuperMarketMgr.Instance.carChargeCoin.ToString() + "-" + SuperMarketMgr.Instance.carChargeKey.ToString());
        c_MarketData.Add("carParkCharge", SuperMarketMgr.Instance.carParkChargeCoin.ToString() + "-" + SuperMarketMgr.Instance.carParkChargeKey.ToString());
        c_MarketData.Add("speedupByCash", SuperMarketMgr.Instance.SpeedupByCash);
        c_MarketData.Add("hireRobot", SuperMarketMgr.Instance.HireRobot);
        c_MarketData.Add("videoNum", SuperMarketMgr.Instance.VideoNum);
        c_MarketData.Add("isBlack", SuperMarketMgr.Instance.IsBlack);

        // A null or empty list leaves this section as an empty dictionary. Every other list
        // section below follows the same rule.
        if (SuperMarketMgr.Instance.shelfDatas != null && SuperMarketMgr.Instance.shelfDatas.Count > 0)
        {
            foreach (MarketShelfData tempDate in SuperMarketMgr.Instance.shelfDatas)
            {
                // Entries are keyed by the shelf id as a string; Load on restore reads only the
                // values, so the key serves only to tell entries apart.
                c_MarketShelfData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.shelfGoodsDatas != null && SuperMarketMgr.Instance.shelfGoodsDatas.Count > 0)
        {
            foreach (MarketShelfGoodData tempDate in SuperMarketMgr.Instance.shelfGoodsDatas)
            {
                // Goods are keyed by shelf and goods id together, for example shelf 3 with goods
                // 12 gives "3_12", so the same goods on different shelves stay separate.
                c_MarketShelfGoodData.Add(tempDate.shelfId.ToString() + "_" + tempDate.id.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.soldUnitDatas != null && SuperMarketMgr.Instance.soldUnitDatas.Count > 0)
        {
            // The count is read once into i before the loop starts.
            for (int i = SuperMarketMgr.Instance.soldUnitDatas.Count, j = 0; j < i; j++)
            {
                MarketSoldUnit tempDate = SuperMarketMgr.Instance.soldUnitDatas[j];
                // The loop index is appended so that repeated sales of the same goods on the same
                // shelf get distinct keys, for example "3_12_0" and "3_12_1".
                c_MarketShelfSoldData.Add(tempDate.sold_shelf_Id.ToString() + "_" + tempDate.sold_goods_Id.ToString() + "_" + j.ToString(), tempDate.Save());
            }
        }

        // Buyers are taken from the scene's buyersPool on SuperMarket, not from SuperMarketMgr,
        // and each one is copied into a MarketNpcBuyerUnit snapshot.
        if (SuperMarket.Instance.buyersPool != null && SuperMarket.Instance.buyersPool.Count > 0)
        {
            for (int i = SuperMarket.Instance.buyersPool.Count, j = 0; j < i; j++)
            {
                MarketNpcBuyer tempNpcBuyer = SuperMarket.Instance.buyersPool[j];
                MarketNpcBuyerUnit tempNpcBuyerUnit = new MarketNpcBuyerUnit();
                tempNpcBuyerUnit.IntanceID = tempNpcBuyer.GetInstanceID();
                // The target ids are copied only when both the shelf and the goods are set;
                // otherwise the unit keeps its own defaults, and those defaults also appear in the
                // key.
                if (tempNpcBuyer.targetShelf != null && tempNpcBuyer.targetBuy != null)
                {
                    tempNpcBuyerUnit.target_shelf_Id = tempNpcBuyer.targetShelf.shelfId;
                    tempNpcBuyerUnit.target_goods_Id = tempNpcBuyer.targetBuy.id;
                }
                // Every saved buyer gets star -1.
                tempNpcBuyerUnit.star = -1;
                tempNpcBuyerUnit.roleBuyerPrefabStr = tempNpcBuyer.RoleBuyerPrefab;

                // The waypoint is stored by GameObject name.
                if (tempNpcBuyer.currentPoint != null) tempNpcBuyerUnit.quitWayPoint = tempNpcBuyer.currentPoint.name;
                tempNpcBuyerUnit.localPos = tempNpcBuyer.transform.localPosition;
                if (tempNpcBuyer.cur_State != null)
                    tempNpcBuyerUnit.buyerState = tempNpcBuyer.cur_State.state;
                tempNpcBuyerUnit.hasPay = tempNpcBuyer.hasPay;
                // The key joins prefab, shelf id, goods id and loop index, so the index keeps two
                // buyers with the same prefab and target apart.
                c_MarketNpcBuyerData.Add(tempNpcBuyerUnit.roleBuyerPrefabStr + "_" + tempNpcBuyerUnit.target_shelf_Id.ToString() + "_" + tempNpcBuyerUnit.target_goods_Id.ToString() + "_" + j.ToString(), tempNpcBuyerUnit.Save());
            }
        }

        if (SuperMarketMgr.Instance.decorateLoadDatas != null && SuperMarketMgr.Instance.decorateLoadDatas.Count > 0)
        {
            foreach (MarketDeoLoadData tempDate in SuperMarketMgr.Instance.decorateLoadDatas)
            {
                c_MarketDecorateLoadData.Add(tempDate.ContainerId.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.decorateNumDatas != null && SuperMarketMgr.Instance.decorateNumDatas.Count > 0)
        {
            foreach (MarketDeoNumData tempDate in SuperMarketMgr.Instance.decorateNumDatas)
            {
                c_MarketDecorateNumData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.shelveNumDatas != null && SuperMarketMgr.Instance.shelveNumDatas.Count > 0)
        {
            // shelveNumDatas is keyed by id, so its Values are saved; restore rebuilds the keys
            // from each loaded entry's id.
            foreach (MarketShelveNumData tempDate in SuperMarketMgr.Instance.shelveNumDatas.Values)
            {
                c_MarketShelfDecorateNumData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.consumeLogDatas != null && SuperMarketMgr.Instance.consumeLogDatas.Count > 0)
        {
            foreach (MarketConsumeLogData tempDate in SuperMarketMgr.Instance.consumeLogDatas)
            {
                c_MarketLogData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.shopDatas != null && SuperMarketMgr.Instance.shopDatas.Count > 0)
        {
            foreach (MarketShopData tempDate in SuperMarketMgr.Instance.shopDatas)
            {
                c_MarketShopData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.houseDatas != null && SuperMarketMgr.Instance.houseDatas.Count > 0)
        {
            foreach (MarketHouseData tempDate in SuperMarketMgr.Instance.houseDatas)
            {
                c_MarketHouseData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }

        if (SuperMarketMgr.Instance.goodsUpGradeDatas != null && SuperMarketMgr.Instance.goodsUpGradeDatas.Count > 0)
        {
            foreach (MarketGoodsUpGradeData tempDate in SuperMarketMgr.Instance.goodsUpGradeDatas)
            {
                c_MarketGoodsUpGradeData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }
        if (SuperMarketMgr.Instance.skillDatas != null && SuperMarketMgr.Instance.skillDatas.Count > 0)
        {
            foreach (SkillData tempDate in SuperMarketMgr.Instance.skillDatas)
            {
                c_MarketSkillData.Add(tempDate.id.ToString(), tempDate.Save());
            }
        }
        // These section names must match the ones read by RestoreFromBlobData and by
        // LoadFriendBlob, which reads a friend's blob through the same names.
        marketBlob.Add("Farm_MarketData", c_MarketData);
        marketBlob.Add("Farm_MarketShelfData", c_MarketShelfData);
        marketBlob.Add("Farm_MarketShelfGoodData", c_MarketShelfGoodData);
        marketBlob.Add("Farm_MarketShelfSoldData", c_MarketShelfSoldData);
        marketBlob.Add("Farm_MarketNpcBuyerData", c_MarketNpcBuyerData);
        marketBlob.Add("Farm_MarketDecorateLoadData", c_MarketDecorateLoadData);
        marketBlob.Add("Farm_MarketDecorateNumData", c_MarketDecorateNumData);
        marketBlob.Add("Farm_MarketShelfDecorateNumData", c_MarketShelfDecorateNumData);
        marketBlob.Add("Farm_MarketLogData", c_MarketLogData);
        marketBlob.Add("Farm_MarketShopData", c_MarketShopData);
        marketBlob.Add("Farm_MarketHouseData", c_MarketHouseData);
        marketBlob.Add("Farm_MarketGoodsUpGradeData", c_MarketGoodsUpGradeData);
        marketBlob.Add("Farm_MarketSkillData", c_MarketSkillData);
        return marketBlob;
    }

    /// <summary>
    /// Restores each section only if its "Farm_..." dictionary is present. A missing section leaves
    /// the current in-memory list and fields untouched, and a present section, even an empty one,
    /// clears its list and refills it from the values. Once all sections are loaded, the pending
    /// sold units are settled and removed.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> dictionary)
    {
        Dictionary<string, object> TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketData");
        if (TestDictionary != null)
        {
            // Absent keys fall back to level 1, prise 0 and so on; the default's type also decides
            // the type of value read.
            SuperMarketMgr.Instance.mMarketLevel = (MarketLevel)LTUtil.GetOrDefault(TestDictionary, "marketLevel", 1);
            SuperMarketMgr.Instance.mPrise = LTUtil.GetOrDefault(TestDictionary, "prise", 0);
            // Listeners are told about the new prise right after it is set, and the same is done
            // for energy just below.
            MarketNotifications.RaiseMarketPraise(SuperMarketMgr.Instance.mPrise);
            // Saved energy is kept within 0 and MarketConst.burstNeedEnergy; if that constant were
            // 100, a saved 130 would restore as 100 and a saved -5 as 0.
            SuperMarketMgr.Instance.mEnergy = Mathf.Clamp(LTUtil.GetOrDefault(TestDictionary, "energy", 0), 0, MarketConst.burstNeedEnergy);
            MarketNotifications.RaisePopularityChange(SuperMarketMgr.Instance.mEnergy);
            // The 0l and 0.0f defaults make these reads long and float, matching the time fields.
            SuperMarketMgr.Instance.mBurstEndTime = LTUtil.GetOrDefault(TestDictionary, "burstEndTime", 0l);
            SuperMarketMgr.Instance.mBurstRemainTime = LTUtil.GetOrDefault(TestDictionary, "burstRemainTime", 0.0f);
            SuperMarketMgr.Instance.mOfflineTime = LTUtil.GetOrDefault(TestDictionary, "offLineTime", 0l);
            SuperMarketMgr.Instance.mPauseTime = LTUtil.GetOrDefault(TestDictionary, "pauseTime", 0L);
            SuperMarketMgr.Instance.mGameTimes = LTUtil.GetOrDefault(TestDictionary, "gameTimes", 0);
            SuperMarketMgr.Instance.mTodayIncome = LTUtil.GetOrDefault(TestDictionary, "todayIncom", 0);
            MarketOfflineManager.Instance.inGameTime = LTUtil.GetOrDefault(TestDictionary, "inGameTime", 0.0f);
            // Without a saved value, the limit ends 6*3600 = 21600 seconds after the current Unix
            // time.
            SuperMarketMgr.Instance.LimitEndTime = LTUtil.GetOrDefault(TestDictionary, "limitEndTime", SVTime.CurrentUnix() + 6*3600);
            SuperMarketMgr.Instance.LimitStartTime = LTUtil.GetOrDefault(TestDictionary, "limitStartTime", 0);
            SuperMarketMgr.Instance.SkillAddStockCount = LTUtil.GetOrDefault(TestDictionary, "skillAddStockCount",0);
            SuperMarketMgr.Instance.RobotEndTime = LTUtil.GetOrDefault(TestDictionary, "robotEndTime", 0);
            SuperMarketMgr.Instance.DecorateCoins = LTUtil.GetOrDefault(TestDictionary, "decorateCoins", 0);
            SuperMarketMgr.Instance.DecorateCashs = LTUtil.GetOrDefault(TestDictionary, "decorateCashs", 0);
            SuperMarketMgr.Instance.SkillCoins = LTUtil.GetOrDefault(TestDictionary, "skillCoins", 0);
            SuperMarketMgr.Instance.SkillCashs = LTUtil.GetOrDefault(TestDictionary, "skillCashs", 0);
            SuperMarketMgr.Instance.ShopCoins = LTUtil.GetOrDefault(TestDictionary, "shopCoins", 0);
            SuperMarketMgr.Instance.ShopCashs = LTUtil.GetOrDefault(TestDictionary, "shopCashs", 0);
            SuperMarketMgr.Instance.HouseCoins = LTUtil.GetOrDefault(TestDictionary, "houseCoins", 0);
            SuperMarketMgr.Instance.HouseCashs = LTUtil.GetOrDefault(TestDictionary, "houseCashs", 0);
            SuperMarketMgr.Instance.StarCoins = LTUtil.GetOrDefault(TestDictionary, "starCoins", 0);
            SuperMarketMgr.Instance.StarCashs = LTUtil.GetOrDefault(TestDictionary, "starCashs", 0);
            SuperMarketMgr.Instance.Comment = LTUtil.GetOrDefault(TestDictionary, "comment", false);
            SuperMarketMgr.Instance.CashierType = LTUtil.GetOrDefault(TestDictionary, "cashiertype", 0);
            // Reverses the "coin-key" packing from GetBlobDataToSave; an absent key gives "0-0",
            // so both counts become 0.
            string[] carChangeStr = LTUtil.GetOrDefault(TestDictionary, "carCharge", "0-0").Split('-');
            // TryParse writes straight into the manager's fields and leaves 0 when a part is not a
            // number.
            long.TryParse(carChangeStr[0], out SuperMarketMgr.Instance.carChargeCoin);
            long.TryParse(carChangeStr[1], out SuperMarketMgr.Instance.carChargeKey);
            string[] carParkChangeStr = LTUtil.GetOrDefault(TestDictionary, "carParkCharge", "0-0").Split('-');
            long.TryParse(carParkChangeStr[0], out SuperMarketMgr.Instance.carParkChargeCoin);
            long.TryParse(carParkChangeStr[1], out SuperMarketMgr.Instance.carParkChargeKey);
            SuperMarketMgr.Instance.SpeedupByCash = LTUtil.GetOrDefault(TestDictionary, "speedupByCash", 0);
            SuperMarketMgr.Instance.HireRobot = LTUtil.GetOrDefault(TestDictionary, "hireRobot", 0);
            SuperMarketMgr.Instance.VideoNum = LTUtil.GetOrDefault(TestDictionary, "videoNum", 0);
            SuperMarketMgr.Instance.IsBlack = LTUtil.GetOrDefault(TestDictionary, "isBlack",0);
            // The income notification is raised only after every field in the section has been
            // set.
            MarketNotifications.RaiseMarketTodayIncomeChange(SuperMarketMgr.Instance.mTodayIncome);
        }


        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketShelfData");
        if (TestDictionary != null)
        {
            // The list is cleared before refilling so that entries are not doubled across repeated
            // restores; each value is loaded from its nested dictionary, and the section keys are
            // ignored.
            SuperMarketMgr.Instance.shelfDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.shelfDatas.Add(MarketShelfData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketShelfGoodData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.shelfGoodsDatas.Add(MarketShelfGoodData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketShelfSoldData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.soldUnitDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.soldUnitDatas.Add(MarketSoldUnit.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketNpcBuyerData");
        if (TestDictionary != null)
        {
            // Saved buyers are restored into SuperMarketMgr.npcBuyerUnitDatas, not into the
            // scene's buyersPool that they were read from.
            SuperMarketMgr.Instance.npcBuyerUnitDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.npcBuyerUnitDatas.Add(MarketNpcBuyerUnit.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketDecorateLoadData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.decorateLoadDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.decorateLoadDatas.Add(MarketDeoLoadData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketDecorateNumData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.decorateNumDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.decorateNumDatas.Add(MarketDeoNumData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketShelfDecorateNumData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.shelveNumDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                MarketShelveNumData tempData = MarketShelveNumData.Load(TestDictionary[key] as Dictionary<string, object>);
                // This collection is rebuilt keyed by each loaded entry's id, not by the section
                // key.
                SuperMarketMgr.Instance.shelveNumDatas.Add(tempData.id, tempData);
            }
        }

        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketLogData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.consumeLogDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.consumeLogDatas.Add(MarketConsumeLogData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketShopData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.shopDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.shopDatas.Add(MarketShopData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketHouseData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.houseDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.houseDatas.Add(MarketHouseData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketGoodsUpGradeData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.goodsUpGradeDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.goodsUpGradeDatas.Add(MarketGoodsUpGradeData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        TestDictionary = LTUtil.GetDictionary(dictionary, "Farm_MarketSkillData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.skillDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.skillDatas.Add(SkillData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        //下载后的处理
        if (SuperMarketMgr.Instance.soldUnitDatas != null && SuperMarketMgr.Instance.soldUnitDatas.Count>0)
        {
            // Sold units loaded from the blob are settled here.
            foreach (MarketSoldUnit tempUnit in SuperMarketMgr.Instance.soldUnitDatas)
            {
                // A unit with star 0 or above is handed to FallbackStarBuy and skipped; the others
                // look up their goods config and run GoodsPrice on its restock price.
                if (tempUnit.star >= 0)
                {
                    MarketStarNpcManager.instance.FallbackStarBuy(tempUnit);
                    continue;
                }
                MarketGoodConf tempGoods = MarketConfManager.instance.GetGoodDataById(tempUnit.sold_goods_Id);
                int tempKeys = SuperMarketMgr.Instance.GoodsPrice(tempGoods.restockPrice);
            }
            // The list is emptied after settling, so each unit is handled once, and the next save
            // writes an empty sold section.
            SuperMarketMgr.Instance.soldUnitDatas.Clear();
        }
    }

    /// <summary>
    /// Writes the friend's downloaded blob bytes to local storage as "FriendBlob", then reads that
    /// blob back through LoadFriendBlob.
    /// </summary>
    public void ReceiveFriendBlob()
    {
        SVBlobIO blobIO = new SVBlobIO("FriendBlob");
        blobIO.CompressedContents = FriendSystemManager.visitHomeBytes;

        blobIO.WriteContentsToLocalStorageImmediate();
        // The downloaded bytes are dropped and a collection is forced before the blob is parsed,
        // since the parse builds further large objects.
        FriendSystemManager.visitHomeBytes = null;
        System.GC.Collect();
        Instance.LoadFriendBlob("FriendBlob");

        // Work info is requested one second after the friend blob loads, for a visit that opened (a refused one has
        // left visit mode, and the friend's workers would land on the player's own shops).
        CoroutineHelper.StartYieldWaitSecondsCallback(1f, () =>
        {
            if (MarketHud.isVisitMode) CustomRequest.Instance.GetWorkInfo(ParkSystemManager.Instance.FriendUid.ToString(), DisposeGetWorkInfo);
        });
    }

    /// <summary>
    /// Handles the work-info reply. Both the request state and the JSON "status" must be 1,
    /// otherwise nothing changes. The friend's shop workers go to EmployeeManager, and only outside
    /// visit mode is the player's own work award read and passed on.
    /// </summary>
    public void DisposeGetWorkInfo(int state, string msg, string resultStr)
    {
        if (state == 1)
        {
            // The reply text is parsed again for each field read below.
            int status = (int)LitJson.JsonMapper.ToObject(resultStr)["status"];
            if (status != 1)
            {
                return;
            }
            LitJson.JsonData works = LitJson.JsonMapper.ToObject(resultStr)["data"]["works"];
            // A missing "works" array becomes "[]", so the list is empty and EmployeeInit still
            // runs.
            string shopInfoJson = works == null ? "[]" : works.ToJson();
            List<Work> shopWorkInfoList = LitJson.JsonMapper.ToObject<List<Work>>(shopInfoJson);
            List<ShopWorkInfo> shopWorkInfos = new List<ShopWorkInfo>();
            foreach (var shopInfo in shopWorkInfoList)
            {
                // EndTime is the milliseconds left, for example an endTime 90 seconds past server
                // time gives 90000. The numeric fields arrive as strings, and a non-numeric one
                // throws out of this method, because only the award block below is in a try.
                ShopWorkInfo shopWorkInfo = new ShopWorkInfo()
                {
                    EndTime = (shopInfo.endTime - SVTime.ServerTimeUnix()) * 1000,
                    CoinAddition = int.Parse(shopInfo.coinUp),
                    CoinAward = int.Parse(shopInfo.coin),
                    PointAddition = int.Parse(shopInfo.spUp),
                    PointAward = int.Parse(shopInfo.sp),
                    WorkerUid = long.Parse(shopInfo.uid),
                    WorkerName = shopInfo.name,
                    WorkerFace = shopInfo.face,
                    WorkerLevel = shopInfo.level,
                    WorkerBirthday = shopInfo.birthday,
                    ShopId = int.Parse(shopInfo.id),
                    WorkTime = int.Parse(shopInfo.time)
                };
                shopWorkInfos.Add(shopWorkInfo);
            }
            long friendId = long.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["friendId"]);
            // isConnect is set only after EmployeeInit has received the workers and the friend id.
            EmployeeManager.Instance.EmployeeInit(shopWorkInfos, friendId);
            EmployeeNetAssist.isConnect = true;
            // During a visit the reply is used only for the friend's workers.
            if (MarketHud.isVisitMode)
                return;
            SelfWorkInfo selfWorkInfo = new SelfWorkInfo();
            try
            {
                // Any missing or non-numeric award field jumps to the catch, which fills in
                // FriendId 0, ShopId 0 and EndTime -1.
                selfWorkInfo.FriendId = long.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["workAward"]["workFriends"]);
                selfWorkInfo.ShopId = int.Parse((string)LitJson.JsonMapper.ToObject(resultStr)["data"]["workAward"]["shopId"]);
                shopInfoJson = LitJson.JsonMapper.ToObject(resultStr)["data"]["workAward"]["workTime"].ToJson();
                long baseTime = long.Parse(shopInfoJson);
                // Milliseconds left until workTime, measured from seconds elapsed since the
                // converted 1970-01-01 00:00 reference.
                selfWorkInfo.EndTime = (long)(baseTime - (System.DateTime.Now - System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds) * 1000;
            }
            catch (System.Exception)
            {
                selfWorkInfo.FriendId = 0;
                selfWorkInfo.ShopId = 0;
                selfWorkInfo.EndTime = -1;
            }
            // UpdateAward is called in both cases, with the fallback values when parsing failed.
            EmployeeManager.Instance.UpdateAward(selfWorkInfo);
        }
    }

    /// <summary>
    /// Reads a stored blob and, if the friend's market has at least one shelf and one shelf good,
    /// switches into visit mode and opens the friend's market.
    /// </summary>
    public void LoadFriendBlob(string blobName = "")
    {
        SVBlobIO blobIO = new SVBlobIO(blobName);
        // The empty loop runs the read coroutine to the end in place, so Contents is filled before
        // the next line uses it.
        foreach (object o in blobIO.ReadContentsFromLocalStorageCoroutine(true))
        {
        }
        string strContents = blobIO.Contents;
        // The market data is reached through entities, then "static"[0], then members, then
        // "MarketDataManager", the key under which this component's saved blob sits.
        Dictionary<string, object> dictionary =(Dictionary<string, object>)LT.Zdk.ZMiniJSON.Json.Deserialize(strContents);
        Dictionary<string, object> entitiesDictionary = LTUtil.GetDictionary(dictionary, "entities");
        List<Dictionary<string, object>> entitityDictionaryList = LTUtil.GetList(entitiesDictionary, "static");
        Dictionary<string, object> MarketDictionary = entitityDictionaryList[0];
        Dictionary<string, object> membersDictionary = LTUtil.GetDictionary(MarketDictionary, "members");
        Dictionary<string, object> MarketBlob = LTUtil.GetDictionary(membersDictionary, "MarketDataManager");
        // A friend without a saved market gets a "MarketNotOpen" toast, and the method stops
        // before any visit state is touched.
        if (MarketBlob == null)
        {
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("MarketNotOpen"));
            UIRoot.yunDispear(true, 2.5f);
            return;
        }
        Dictionary<string, object> TestDictionary = LTUtil.GetDictionary(MarketBlob, "Farm_MarketData");
        // Only level, prise and energy are taken from the friend's main section, into static
        // fields on MarketHud.
        MarketHud.cur_level = (MarketLevel)LTUtil.GetOrDefault(TestDictionary, "marketLevel", 1);
        MarketHud.cur_Prise = LTUtil.GetOrDefault(TestDictionary, "prise", 0);
        MarketHud.cur_Energy = LTUtil.GetOrDefault(TestDictionary, "energy", 0);
        // The shop and house lists are cleared only when their sections exist; the shelf, goods
        // and decoration lists below are cleared in every case.
        TestDictionary = LTUtil.GetDictionary(MarketBlob, "Farm_MarketShopData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.someoneShopDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.someoneShopDatas.Add(MarketShopData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        TestDictionary = LTUtil.GetDictionary(MarketBlob, "Farm_MarketHouseData");
        if (TestDictionary != null)
        {
            SuperMarketMgr.Instance.someoneHouseDatas.Clear();
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.someoneHouseDatas.Add(MarketHouseData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        TestDictionary = LTUtil.GetDictionary(MarketBlob, "Farm_MarketShelfData");
        
        // The shelf lists are cleared first, so an empty section leaves them empty. The check
        // below then decides whether the visit can open.
        SuperMarketMgr.Instance.someoneShelfDatas.Clear();
        if (TestDictionary != null && TestDictionary.Count>0)
        {
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.someoneShelfDatas.Add(MarketShelfData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        TestDictionary = LTUtil.GetDictionary(MarketBlob, "Farm_MarketShelfGoodData");
        SuperMarketMgr.Instance.someoneShelfGoodsDatas.Clear();
        if (TestDictionary != null && TestDictionary.Count>0)
        {
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.someoneShelfGoodsDatas.Add(MarketShelfGoodData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }
        // Cleared before the read, so a friend without decorations shows none instead of the
        // previous friend's.
        SuperMarketMgr.Instance.someoneDecorateLoadDatas.Clear();
        TestDictionary = LTUtil.GetDictionary(MarketBlob, "Farm_MarketDecorateLoadData");
        if (TestDictionary != null && TestDictionary.Count > 0)
        {
            foreach (string key in TestDictionary.Keys)
            {
                SuperMarketMgr.Instance.someoneDecorateLoadDatas.Add(MarketDeoLoadData.Load(TestDictionary[key] as Dictionary<string, object>));
            }
        }

        // Both lists must be non-empty for the visit to open; otherwise the else branch reports
        // "MarketDataError".
        if (SuperMarketMgr.Instance.someoneShelfDatas.Count > 0 && SuperMarketMgr.Instance.someoneShelfGoodsDatas.Count > 0)
        {
            MarketHud.isVisitMode = true;
            //此设置需要确保必须位于IF里面 否则会影响回家后的界面
            MarketHud.backMarketPos = SuperMarket.Instance.transform.localPosition;
            MarketHud.backCamSize = SVUIManager.Instance.HudCamera.orthographicSize;
            MarketHud.Instance.OpenSuperMarket(MarketHud.cur_level);
            MarketHud.Instance.Init();
            UIRoot.yunDispear(false, 1.5f);
            // When the visit starts from the player's own market, that dialog is hidden by turning
            // off its scrim and moving its container 10000 units along x.
            if (MarketHud.AtHome)
            {
                SVDialog dialog = MarketHud.Instance.cur_Market.GetComponent<SVDialog>();
                dialog.dialogScrim.SetActive(false);
                dialog.dialogContainer.transform.localPosition += new Vector3(10000, 0, 0);
            }
            MarketHud.AtHome = false;
            MarketHud.showAllDoober = false;
            // Header info starts with the friend's uid, prise and level; the icon and name are
            // filled in below if the uid is known.
            UserInfo_VisitHud fInfo =new UserInfo_VisitHud(ParkSystemManager.Instance.FriendUid, 13,
            string.Empty, MarketHud.cur_Prise, (int)MarketHud.cur_level);
            OthersInfo othersInfo =MarketVisitOthersManager.Instance.GetOthersInfoByUid(ParkSystemManager.Instance.FriendUid);
            if (othersInfo != null)
            {
                fInfo.icon = othersInfo.iconId;
                fInfo.name = othersInfo.name;
            }
            // The visit dialog is opened the first time and reused afterwards, and Init is called
            // in both cases with the new friend's info.
            if (VisiteHudDialog.instance==null)
            {
                GameObject Dialog = SVUIManager.Instance.OpenDialog(SVAssetManager.Load<SVDialog>("supermarket/VisiteHUDDialog"));
                Dialog.GetComponent<VisiteHudDialog>().Init(fInfo);
            }
            else
            {
                VisiteHudDialog.instance.gameObject.GetComponent<VisiteHudDialog>().Init(fInfo);
            }
            MarketHudTween.RaiseTween(HUDTweenType.disperse);
        }
        else
        {
            // The toast and the dimming use the same message and timing pattern as the "not open"
            // branch above.
            MarketTools.ShowMarketToaster(LanguageConfManager.Instance.GetLanguageStrByKey("MarketDataError"));
            UIRoot.yunDispear(true, 2.5f);
            // The visit set the mode as it began (MarketVisitOthersManager.Visit); the player stays at home.
            MarketHud.isVisitMode = false;
            return;
        }
    }

    /// <summary>
    /// Resets level, prise, energy, the burst and offline timers, game count and the two shelf
    /// lists, raises the prise and energy notifications, and saves immediately. Sections not reset
    /// here, such as shops, houses, decorations and skills, keep their values. If the market HUD
    /// exists, its game state is popped and its dialog and HUD are closed.
    /// </summary>
    public static void ClearAll()
    {
        SuperMarketMgr.Instance.mMarketLevel = MarketLevel.Market_LV_1;

        SVInventory inventory = SVPlayer.Instance.GetInventory("currency");


        SuperMarketMgr.Instance.mPrise = 0;
        MarketNotifications.RaiseMarketPraise(0);
        SuperMarketMgr.Instance.mEnergy = 0;
        MarketNotifications.RaisePopularityChange(0);
        SuperMarketMgr.Instance.mBurstRemainTime = 0.0f;
        SuperMarketMgr.Instance.mBurstEndTime = 0l;
        SuperMarketMgr.Instance.mOfflineTime = 0l;
        SuperMarketMgr.Instance.mGameTimes = 0;
        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        // The reset is saved before the HUD is closed.
        SVGameManager.Instance.SaveUserBlob(true);
        if (MarketHud.Instance != null)
        {
            SVGameStateManager.Instance.PopGameState(MarketHudState.Instance);//当关闭市场时直接退出市场游戏状态栈
            MarketHud.isCreateNew = true;
            SVEngineNotifications.RaiseUIFrozen(false);
            SVUIManager.Instance.CloseDialog(MarketHud.Instance.cur_Market.gameObject);
            SVGameStateManager.Instance.RemoveStateFromStack(MarketHudState.Instance);
            SVUIManager.Instance.RemoveHud(MarketHudState.Instance.HudPrefab);
        }
        // The buyer count for the player's own market is reset whether or not the HUD was open.
        MarketTools.NpcBuyerNumber_SelfMarket = 0;
    }
    /// <summary>
    /// Runs ClearAll and then saves again.
    /// </summary>
    public static void Clear()
    {
        ClearAll();
        SVGameManager.Instance.SaveUserBlob(true);
    }
    //清空市场数据，进入新手引导
    public static void ClearQuest()
    {
        // The guide is reset after ClearAll, so the save that follows includes both resets.
        ClearAll();
        MarketGuideManager.ClearAll();
        SVGameManager.Instance.SaveUserBlob(true);
    }

    /// <summary>
    /// Reads the "MarketRecord" blob from local storage right away and sends its compressed bytes
    /// through FmRequest; the reader is then released and a collection is forced.
    /// </summary>
    public void SendData()
    {
        SVBlobIO blobIO = new SVBlobIO("MarketRecord", true);
        blobIO.ReadContentsFromLocalStorageImmediate();
        AlnoLor.FmRequest.Send(657202u, "a",blobIO.CompressedContents);
        blobIO = null;
        System.GC.Collect();

    }
    //发送玩家的统计数据
    public void DataStatistics()
    {
        // Each category adds up the coin and key cost of what the player now owns, working back
        // from config, and appends "category_coin-key" to Statistics. The whole body is in a try
        // with an empty catch, so any lookup or parse failure stops the work silently: nothing is
        // sent, and Statistics keeps whatever segments were built before the failure.
        try
        {
            //开始接了4个NPC（包含丁丁）的工钱
            int startBenefitCoin = 0;
            // Category 1 covers star NPCs: the unlock cost plus every upgrade step up to the
            // current level and the current partial progress.
            int startBenefitKey = 0;
            Dictionary<int, MarketStarNpcData> npcRecord = MarketStarNpcManager.NpcRecord;
            foreach (int key in npcRecord.Keys)
            {
                // Only unlocked NPCs count.
                if (npcRecord[key].unlock)
                {
                    MarketStarNpcConf conf = MarketConfManager.instance.marketStarNpcs[npcRecord[key].id];
                    //解锁消耗
                    if (conf.unlockNeedItemValue.itemID == "coin")
                    {
                        startBenefitCoin += conf.unlockNeedItemValue.count;
                    }
                    else if (conf.unlockNeedItemValue.itemID == "key")
                    {
                        startBenefitKey += conf.unlockNeedItemValue.count;
                    }
                    //升级消耗 要根据当前等级
                    for (int i = 0; i < npcRecord[key].level; i++)
                    {
                        string costStr = conf.upgradeNeedItemConfig[i];
                        // The number of upgrade actions per level is needed xp divided by the xp
                        // each action gives, for example 100 / 20 = 5 actions, each at the cost
                        // parsed below.
                        int _num = conf.upgradeNeedXpConfig[i] / conf.upgradeGiveXpConfig[i];
                        int tempCost = 0;
                        // The cost string is split on ',' and the second part is the amount; if it
                        // does not parse, tempCost stays 0 and that level adds nothing.
                        int.TryParse(costStr.Split(',')[1], out tempCost);
                        if (costStr.Contains("coin"))
                        {
                            startBenefitCoin += _num * tempCost;
                        }
                        else if (costStr.Contains("key"))
                        {
                            startBenefitKey += _num * tempCost;
                        }
                    }
                    // Integer division counts the actions already made inside the current level,
                    // for example xp 45 with 20 per action gives 2.
                    int curLevelNum = npcRecord[key].xp / conf.upgradeGiveXpConfig[npcRecord[key].level];
                    string curConsum = conf.upgradeNeedItemConfig[npcRecord[key].level];
                    int curCost = 0;
                    int.TryParse(curConsum.Split(',')[1], out curCost);
                    if (curConsum.Contains("coin"))
                    {
                        startBenefitCoin += curLevelNum * curCost;
                    }
                    else if (curConsum.Contains("key"))
                    {
                        startBenefitKey += curLevelNum * curCost;
                    }
                }
            }
            // Starts the string with segment 1, for example "1_500-3"; later segments are prefixed
            // with "|". The totals are reset before each new category.
            Statistics = string.Format("{0}_{1}-{2}", 1, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            startBenefitKey = 0;
            //技能研究
            foreach (MarketSkill skill in MarketSkillManager.Instance.MarketSkillList)
            {
                // Category 2 counts one research cost per skill level below the current one, and
                // only the first cost item of each is read.
                for (int i = 0; i < skill.level; i++)
                {
                    MarketSkillAddition data = MarketSkillManager.Instance.GetMarketSkillAddition((SkillEffectType)skill.id, i);
                    if (data.costItems[0].key == "coin")
                    {
                        startBenefitCoin += data.costItems[0].amount;
                    }
                    else if (data.costItems[0].key == "key")
                    {
                        startBenefitKey += data.costItems[0].amount;
                    }
                }
            }
            Statistics += string.Format("|{0}_{1}-{2}", 2, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            startBenefitKey = 0;
            //装饰花费
            foreach (MarketDeoLoadData tempData in SuperMarketMgr.Instance.decorateLoadDatas)
            {
                // Category 3 adds the cost of each placed decoration to that of the owned counts
                // below.
                MarketDecorateConf conf = MarketConfManager.GetDecoration(tempData.DecorateId);
                if(conf.cost.key== "coin")
                {
                    startBenefitCoin += conf.cost.amount;
                }
                else if (conf.cost.key == "key")
                {
                    startBenefitKey += conf.cost.amount;
                }
            }
            //装饰数量
            foreach (MarketDeoNumData tempData in SuperMarketMgr.Instance.decorateNumDatas)
            {
                MarketDecorateConf _decConf = MarketConfManager.GetDecoration(tempData.id);
                if (_decConf.cost.key == "coin")
                {
                    // Owned counts are multiplied by the unit cost, for example 4 owned at 50
                    // coins adds 200.
                    startBenefitCoin += _decConf.cost.amount*tempData.curNum;
                }
                else if (_decConf.cost.key == "key")
                {
                    startBenefitKey += _decConf.cost.amount * tempData.curNum;
                }
            }
            Statistics += string.Format("|{0}_{1}-{2}", 3, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            startBenefitKey = 0;
            //商店等级提升
            List<MarketShopControl> _shopListShop = MarketShopsManager.Instance.GetMarketShops();
            if (_shopListShop != null && _shopListShop.Count > 0)
            {
                for(int i=0;i< _shopListShop.Count; i++)
                {
                    // Category 4: a shop at level 3 adds the upgrade costs from its category's
                    // configs at levels 0, 1 and 2.
                    if(_shopListShop[i].ShopData.curLevel>=1)
                    {
                        for (int j = 0; j < _shopListShop[i].ShopData.curLevel; j++)
                        {
                            MarketShopConf tempShopConf = MarketConfManager.instance.GetMarketShopConf((ShopCategory)_shopListShop[i].ShopData.category, j);
                            if (tempShopConf.upgradeConsume.key == "coin")
                            {
                                startBenefitCoin += tempShopConf.upgradeConsume.amount;
                            }
                            else if (tempShopConf.upgradeConsume.key == "key")
                            {
                                startBenefitKey += tempShopConf.upgradeConsume.amount;
                            }
                        }
                    }
                }
            }
            Statistics += string.Format("|{0}_{1}-{2}", 4, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            startBenefitKey = 0;
            List<MarketHouseControl> tempHouseControlList =  MarketHousesManager.Instance.GetMarketHouses();
            if(tempHouseControlList != null && tempHouseControlList.Count>0)
            {
                for (int i = 0; i <tempHouseControlList.Count; i++)
                {
                    if (tempHouseControlList[i].HouseData.level >= 1)
                    {
                        for (int j = 0; j < tempHouseControlList[i].HouseData.level; j++)
                        {
                            // Category 5 looks up house upgrade costs by level alone, so every
                            // house at the same level adds the same amounts.
                            MarketHouseConf tempMarketHouseConf = MarketConfManager.instance.GetMarketHouseConf(j);
                            if (tempMarketHouseConf.upGradeCost.key == "coin")
                            {
                                startBenefitCoin += tempMarketHouseConf.upGradeCost.amount;
                            }
                            else if (tempMarketHouseConf.upGradeCost.key == "key")
                            {
                                startBenefitKey += tempMarketHouseConf.upGradeCost.amount;
                            }
                        }
                    }
                }
            }
            Statistics += string.Format("|{0}_{1}-{2}",5, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            startBenefitKey = 0;
            //货架装饰 的 升级
            foreach (int key in SuperMarketMgr.Instance.shelveNumDatas.Keys)
            {
                // Category 6 adds shelf decoration counts times their cost, and then the cost of
                // each scene shelf's offer type.
                MarketShelveNumData tempData = SuperMarketMgr.Instance.shelveNumDatas[key];
                Dictionary<int, MarketShelveDecorateConf> _tempdic = MarketConfManager.instance.marketshelveDecorateDic;
                MarketShelveDecorateConf conf = _tempdic[tempData.id];
                if (conf.cost.key.Contains("coin"))
                {
                    startBenefitCoin += conf.cost.amount*tempData.num;
                }
                else if (conf.cost.key.Contains("key"))
                {
                    startBenefitKey += conf.cost.amount * tempData.num;
                }
            }
            //货架装饰 的 出售
            foreach (MarketShelf tempShelf in SuperMarket.Instance.shelfList)
            {
                Dictionary<int, MarketShelveDecorateConf> _tempdic = MarketConfManager.instance.marketshelveDecorateDic;
                // Offer types that are not in the decoration config are skipped, not looked up.
                if (!_tempdic.ContainsKey(tempShelf.shelfOffer.type))
                    continue;
                MarketShelveDecorateConf conf_Shel = _tempdic[tempShelf.shelfOffer.type];
                if (conf_Shel.cost.key.Contains("coin"))
                {
                    startBenefitCoin += conf_Shel.cost.amount;
                }
                else if (conf_Shel.cost.key.Contains("key"))
                {
                    startBenefitKey += conf_Shel.cost.amount;
                }
            }
            // Segments 7 and 8 report the restored cart and parking charge counts directly.
            Statistics += string.Format("|{0}_{1}-{2}", 6, startBenefitCoin, startBenefitKey);
            //引导一次给的购物车
            Statistics += string.Format("|{0}_{1}-{2}",7
                , SuperMarketMgr.Instance.carChargeCoin, SuperMarketMgr.Instance.carChargeKey);
            //引导一次给的储物车
            Statistics += string.Format("|{0}_{1}-{2}",8
                , SuperMarketMgr.Instance.carParkChargeCoin, SuperMarketMgr.Instance.carParkChargeKey);
            //货架升级
            startBenefitCoin = 0;
            startBenefitKey = 0;
            foreach (MarketShelf shelf in SuperMarket.Instance.shelfList)
            {
                int curLevel = shelf.shelfConf.level;
                // Category 9 takes this shelf's level configs below its current level; a cost such
                // as "coin|200" adds 200, the second field after splitting on '|'.
                List<MarketShelfLevelConf> tempConfs = MarketConfManager.instance.marketShelfLevels.FindAll(v => v.id == shelf.shelfId && v.level < curLevel);
                for (int i = 0; i < tempConfs.Count; i++)
                {
                    if (tempConfs[i].upgradeCostItem.Contains("coin"))
                    {
                        startBenefitCoin += Convert.ToInt32(tempConfs[i].upgradeCostItem.Split('|')[1]);
                    }
                    else if (tempConfs[i].upgradeCostItem.Contains("key"))
                    {
                        startBenefitKey += Convert.ToInt32(tempConfs[i].upgradeCostItem.Split('|')[1]);

                    }
                }
            }
            Statistics += string.Format("|{0}_{1}-{2}", 9, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            // Category 10 reports SpeedupByCash in the key slot, with coin fixed at 0.
            startBenefitKey = SuperMarketMgr.Instance.SpeedupByCash;
            Statistics += string.Format("|{0}_{1}-{2}", 10, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            startBenefitKey = 0;
          
            //仓库升级 
            for (int i = 1; i <= StoreHouseManager.storageLevel; i++)
            {
                // Category 11 covers storage levels 1 through storageLevel inclusive, each
                // indexing marketStorageConfig directly.
                StoreHouseManager.StorageConfig conf = MarketConfManager.instance.marketStorageConfig[i];
                if (conf.unlockItem.Contains("coin"))
                {
                    startBenefitCoin += conf.unlockCount;
                }
                else if (conf.unlockItem.Contains("key"))
                {
                    startBenefitKey += conf.unlockCount;
                }
            }
            Statistics += string.Format("|{0}_{1}-{2}", 11, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            startBenefitKey = 0;
            //库存槽位升级
            for (int i = 1; i < StoreHouseManager.StockUnlockCount; i++)
            {
                // Category 12 runs from slot index 1 up to, but not including, StockUnlockCount,
                // and finds each slot config by its index field.
                StoreHouseManager.StockSlotConfig conf= MarketConfManager.instance.marketStockSlotConfig.Find(f => f.index == i);
                if (conf.unlockItem.Contains("coin"))
                {
                    startBenefitCoin += conf.unlockCount;
                }
                else if (conf.unlockItem.Contains("key"))
                {
                    startBenefitKey += conf.unlockCount;
                }
            }
            Statistics += string.Format("|{0}_{1}-{2}", 12, startBenefitCoin, startBenefitKey);
            startBenefitCoin = 0;
            // Category 13 reports HireRobot in the key slot, with coin fixed at 0.
            startBenefitKey = SuperMarketMgr.Instance.HireRobot;
            Statistics += string.Format("|{0}_{1}-{2}", 13, startBenefitCoin, startBenefitKey);
            LtLog.Info("game", Statistics);
            // The finished string is sent only after all thirteen categories were built without an
            // exception.
            AlnoLor.FmRequest.Send(723350u, "w", Statistics);
            // The current coin and key inventory counts follow in a separate request one second
            // later.
            CoroutineHelper.StartYieldWaitSecondsCallback(1f, () =>
            {
                AlnoLor.FmRequest.Send(657201u, "ii"
                , InventoryHelper.Currency.GetCount("coin"), InventoryHelper.Currency.GetCount("key"));
            });
            
        }
        catch (Exception)
        {
        }
    }
}
