/*
 * Keeps the market's restock orders and stored goods in static lists, and one scene instance
 * drives them: Update finishes any order whose end time has passed and moves StockCount units of
 * its goods into storage. RaiseStockGoods starts orders within the unlocked slot count. Storage
 * entries change through AddCount, which keeps storageTotalCount and the change event in step.
 * Running orders count toward capacity through TotalItemCount, which RaiseClearGoods checks
 * against the current storage level's size. The instance registers for the user save in Awake, and
 * the save and restore methods write and rebuild both lists, the slot count and the storage level.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class StoreHouseManager : MonoBehaviour, IUserBlobCallbacks2
{
    private static string StockConfirmDialogPrefabPath = "uiprefabfolder/StockConfirmDialog";
    private static string StoreHousePanelPrefabPath = "uiprefabfolder/StoreHousePanel";
    private static string StoreHouseExpandPrefabPath = "uiprefabfolder/StoreHouseExpand";
    private static string StoreHouseStockPanelPrefabPath = "uiprefabfolder/StoreHouseStockPanel";
    private static string StoreHouseStockExpandPanelPrefabPath = "uiprefabfolder/StoreHouseStockSlotExpandPanel";
    /// <summary>
    /// Slots open before any purchase; this is also the fallback when the save holds no slot count.
    /// </summary>
    public const int DefaultStockUnlockCount = 1;

    /// <summary>
    /// Raised with each new order right after it is added to StoreHouseStockList.
    /// </summary>
    public static event System.Action<StockProgress> OnStoreHouseStockGoods;

    /// <summary>
    /// Raised after a finished order's goods have already reached storage.
    /// </summary>
    public static event System.Action<StockProgress> OnStoreHouseStockEnds;

    /// <summary>
    /// Receives the zero-based index of the slot just unlocked.
    /// </summary>
    public static event System.Action<int> OnStoreHouseStockSlotUnlock;

    /// <summary>
    /// Number of open order slots; ShowStoreHouseStockExpandPanel also uses it as the index of the
    /// next slot to buy.
    /// </summary>
    public static int StockUnlockCount = DefaultStockUnlockCount;
    /// <summary>
    /// Units held by running orders, StockCount per order, kept in step by RaiseStockGoods,
    /// UpdateStockState and the restore.
    /// </summary>
    public static int stockTotalCount { get; private set; }

    public static int StockMaxCount
    {
        get
        {
            return MarketConfManager.instance.marketStockSlotConfig.Count;
        }
    }

    public static int StockCount
    {
        get
        {
            // Units that each order delivers to storage when it finishes.
            return GlobalConfigSingleton.config.StockItemAmount;
        }
    }

    //货架   
    public static List<StockProgress> StoreHouseStockList = new List<StockProgress>();

    //库存
    public static List<StoreHouseGoods> StoreHouseStorageList = new List<StoreHouseGoods>();

    //接口注册
    public void Awake()
    {
        registerUserBlob();
    }

    public void Update()
    {
        UpdateStockState();
    }

    /// <summary>
    /// 货物类
    /// </summary>
    public class StockProgress
    {
        public int GoodsId;
        private MarketGoodConf _GoodConfig;
        /// <summary>
        /// End time in Unix seconds; StockEndLeftSec reads and writes through it.
        /// </summary>
        public long StockEndDateTime;
        public float StockCostTimeSec;
        public int slotIndex = -1;//index
        public float finishBySpeedUp = 1f;

        public StockProgress(MarketGoodConf item)
        {
            GoodsId = item.id;
            _GoodConfig = item;
            int speedUpRate = MarketSkillManager.Instance.GetRate(SkillEffectType.JinhuoShijian);
            // Setting the remaining seconds stores an end time, e.g. 600 seconds at a 25 percent
            // rate ends 450 seconds from now.
            StockEndLeftSec = Convert.ToInt32(_GoodConfig.timeConsuming * (1f - speedUpRate / 100f));
            StockCostTimeSec = this.StockEndLeftSec;
        }

        /// <summary>
        /// Restore path: the end time comes from the save, so the timer keeps running while the
        /// game is closed; so does the order's whole time, which the cell's progress bar divides by.
        /// The config lookup yields null if the goods id no longer exists, and GetGoods callers
        /// would then fail.
        /// </summary>
        public StockProgress(Dictionary<string, object> item)
        {
            GoodsId = item.GetOrDefault("GoodsId", 0);
            slotIndex = item.GetOrDefault("slotIndex", -1);
            StockEndDateTime = item.GetOrDefault("StockEndDateTime", (long)0);
            StockCostTimeSec = item.GetOrDefault("StockCostTimeSec", 0f);
            _GoodConfig = MarketConfManager.instance.markeGoods.Find((MarketGoodConf v) => { return v.id == GoodsId; });
        }

        public float  StockEndLeftSec
        {
            // Goes negative once the end has passed; UpdateStockState treats 0 or below as
            // finished.
            get { return StockEndDateTime - SVTime.CurrentUnix(); }
            set { StockEndDateTime = SVTime.CurrentUnix() + (long)value; }
        }

        public BlobSaveDictionary SerializeUserBlob()
        {
            var blobDict = new BlobSaveDictionary();
            blobDict.Add("GoodsId", GoodsId);
            blobDict.Add("slotIndex", slotIndex);
            blobDict.Add("StockEndDateTime", StockEndDateTime);
            blobDict.Add("StockCostTimeSec", StockCostTimeSec);

            return blobDict;
        }
        public MarketGoodConf GetGoods() { return _GoodConfig; }
        public override string ToString()
        {
            return GoodsId+"_"+_GoodConfig.NameForCureentLanguage()+"_"+this.StockEndLeftSec;
        }
    }
    /// <summary>
    /// 库存类
    /// </summary>
    public class StoreHouseGoods
    {
        public int GoodsId;
        private MarketGoodConf _GoodConfig;
        public int GoodsCount { get; private set; }

        public StoreHouseGoods(MarketGoodConf item)
        {
            GoodsId = item.id;
            _GoodConfig = item;
            GoodsCount = 0;
        }

        public StoreHouseGoods(Dictionary<string, object> item)
        {
            this.GoodsId = item.GetOrDefault("GoodsId", 0);
            this.GoodsCount = item.GetOrDefault("GoodsCount", 0);
            _GoodConfig = MarketConfManager.instance.markeGoods.Find((MarketGoodConf v) => { return v.id == GoodsId; });
        }

        public void AddCount(int count)
        {
            // Removal is capped at what is held, e.g. 3 held and -5 asked moves -3, so the count,
            // the storage total and the event delta all agree.
            int realCount = Mathf.Max(-this.GoodsCount, count);
            GoodsCount += realCount;
            GoodsCount = Mathf.Max(0, GoodsCount);
            storageTotalCount += realCount;
            storageTotalCount = Mathf.Max(0, storageTotalCount);

            // The event also fires for a zero change.
            RaiseStorageGoodsChanged(this, realCount);
        }

        public BlobSaveDictionary SerializeUserBlob()
        {
            var blobDict = new BlobSaveDictionary();
            blobDict.Add("GoodsId", this.GoodsId);
            blobDict.Add("GoodsCount", this.GoodsCount);

            return blobDict;
        }
        public MarketGoodConf GetGoods() { return _GoodConfig; }

        public override string ToString()
        {
            return GoodsId + "_" + _GoodConfig.NameForCureentLanguage() + "_" + GoodsCount;
        }
    }
    #region//货架解锁配置
    public class StockSlotConfig
    {
        public int index;
        public string unlockItem;
        public int unlockCount;

        /// <summary>
        /// No price to unlock when unlockCount is zero or less.
        /// </summary>
        public bool isFree { get { return unlockCount <= 0; } }
        public bool isUnlocked { get { return unlockCount > index; } }

        static internal StockSlotConfig Load(XMLNode node)
        {
            StockSlotConfig cfg = new StockSlotConfig();
            // Convert.ToInt32 throws FormatException when an attribute's text is not a number.
            cfg.index = Convert.ToInt32(node.GetValue("@index"));
            cfg.unlockItem = node.GetValue("@unlockItem");
            cfg.unlockCount = Convert.ToInt32(node.GetValue("@unlockCount"));

            return cfg;
        }
    }

    public static void ShowStoreHousePanel(MarketGoodConf cur_conf = null)
    {
        GameObject go = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(StoreHousePanelPrefabPath));
        // The HUD camera is switched only when the restock panel is not already open.
        if (MarketRestockPanel.Instance == null)
        {
            MarketHud.SetCurHudCamera(go.GetComponent<SVDialog>());
        }
        if (cur_conf != null)
        {
            StoreHousePanel.instance.SelectItem(cur_conf);
        }
    }

    public static void ShowStockConfirmDialog(MarketGoodConf good, System.Action conformCallback, int number)
    {
        GameObject go = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(StockConfirmDialogPrefabPath));
        StockConfirmDialog.instance.SetUp(good, number, conformCallback);
    }

    public static void ShowStoreHouseStockPanel()
    {
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(StoreHouseStockPanelPrefabPath));
    }
    public static void ShowStoreHouseStockExpandPanel()
    {
        // Slots 0 to StockUnlockCount-1 are open, so the config whose index equals the count is
        // the next slot, e.g. count 1 looks up index 1; if there is no match, no dialog opens.
        StockSlotConfig config = MarketConfManager.instance.marketStockSlotConfig.Find((StockSlotConfig f) => { return f.index == StockUnlockCount; });
        if (config == null) { return; }

        string item = string.Empty;
        SVGenericMultifunctionDialog dialog = null;
        if (GameCenter.Instance.GameLanguage == SystemLanguage.Chinese)
        {
            // Any unlock item other than "coin" is named as cash.
            item = config.unlockItem == "coin" ? "金币" : "现金";
            dialog = SVGenericMultifunctionDialog.Open(LanguageConfManager.Instance.GetLanguageStrByKey("StoreHouseSlotExpand_Title"), string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("StoreHouseSlotExpand"), config.unlockCount, item), new string[] { "取消", "确认" });
        }
        else
        {
            item = config.unlockItem == "coin" ? "gold" : "cash";
            dialog = SVGenericMultifunctionDialog.Open(LanguageConfManager.Instance.GetLanguageStrByKey("StoreHouseSlotExpand_Title"), string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("StoreHouseSlotExpand"), config.unlockCount, item), new string[] { "Cancel", "OK" });
        }

        System.Action conformCallback = () =>
        {
            SVUIManager.Instance.CloseDialog(dialog.gameObject);
            if (InventoryHelper.Currency.GetCount(config.unlockItem) <  config.unlockCount)
            {
                SVEngineNotifications.RaiseNeedMorePremiumCurrency("AddStockSlot", "AddStockSlot", config.unlockCount, null, isBenefit: false, item: config.unlockItem);
            }
            else
            {
                InventoryHelper.Currency.Remove(config.unlockItem, config.unlockCount);
                AddStockSlot();
            }
        };
        System.Action CancelCallback = () => { SVUIManager.Instance.CloseDialog(dialog.gameObject); };

        // The dialog does not close itself; both callbacks close it, and confirm does so before
        // checking funds.
        dialog.DismissOnAnyButton = false;
        dialog.DismissOnFocusOutside = false;
        // The order matches the button labels: cancel first, confirm second.
        System.Action[] buttonCallbackArray = new System.Action[2] { CancelCallback, conformCallback};
        dialog.SetButtonCallbacks(buttonCallbackArray);
        
        
        if (CancelCallback != null)
        {
            dialog.SetOutOfBoundsCallback(CancelCallback);
        }
    }



   
    public static void AddStockSlot()
    {
        StockUnlockCount++;

        if (OnStoreHouseStockSlotUnlock != null)
        {
            // Passes the index of the newly opened slot, e.g. 2 after growing from 2 to 3 slots.
            OnStoreHouseStockSlotUnlock(StockUnlockCount - 1);
        }
        SVGameManager.Instance.SaveUserBlob();
        SocialNet.SendUserInfo();
    }
    #endregion//货架解锁配置

    #region//货架配置
    void UpdateStockState()
    {
        // The index advances only when nothing was removed, because Remove shifts the next order
        // into position i.
        for (int i = 0; i < StoreHouseStockList.Count;)
        {
            StockProgress progress = StoreHouseStockList[i];
            if (progress.StockEndLeftSec <= 0)
            {
                StoreHouseStockList.Remove(progress);
                stockTotalCount -= StockCount;
                // Goods reach storage before the end event fires, so its listeners see the new
                // counts.
                RaiseAddStoreGoods(progress);
                if (OnStoreHouseStockEnds != null) OnStoreHouseStockEnds(progress);
                    MarketTools.ShowMarketToaster(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("StoreHouseStockEndTip"), progress.GetGoods().NameForCureentLanguage()), 1.5f);
                // Saves once for each finished order, not once per frame.
                SVGameManager.Instance.SaveUserBlob();
                SocialNet.SendUserInfo();
            }
            else
            {
                ++i;
            }
        }
    }

    public static void RaiseStockGoods(MarketGoodConf m_item)
    {
        // While the guided tutorial is on rails, the slot limit is skipped.
        if(FTUEManager.IsOnRails())
        {
            //新手引导期间不受货架数量限制
        }
        else
        {
            if (StoreHouseStockList.Count >= StockUnlockCount)
            {
                return;
            }
        }
        
        // The break means at most one order is added per call, and none when StockUnlockCount is
        // 0; the save below runs either way.
        for (int i = 0; i < StockUnlockCount; i++)
        {
            StockProgress progress = new StockProgress(m_item);
            StoreHouseStockList.Add(progress);
            stockTotalCount += StockCount;

            if (OnStoreHouseStockGoods != null) OnStoreHouseStockGoods(progress);
            break;
        }
        SVGameManager.Instance.SaveUserBlob();
        SocialNet.SendUserInfo();
    }
    #endregion//货架配置

    #region//库存配置
    public class StorageConfig
    {
        public int level;
        public int storage;
        public string unlockItem;
        public int unlockCount;

        public bool isFree { get { return unlockCount <= 0; } }

        static internal StorageConfig Load(XMLNode node)
        {
            StorageConfig cfg = new StorageConfig();
            cfg.level = Convert.ToInt32(node.GetValue("@level"));
            cfg.unlockItem = node.GetValue("@unlockItem");
            cfg.storage = Convert.ToInt32(node.GetValue("@storage"));
            cfg.unlockCount = Convert.ToInt32(node.GetValue("@unlockCount"));

            return cfg;
        }
    }

    public static event System.Action<StoreHouseGoods, int> OnStoreHouseStorageCountChange;
    public static event System.Action OnStoreHouseExpand;
    public static int storageTotalCount { get; private set; }
    public static int storageLevel { get; private set; }

    /// <summary>
    /// True once storageLevel reaches the last config index, e.g. 3 configs and level 2.
    /// </summary>
    public static bool isMaxLevel { get { return MarketConfManager.instance.marketStorageConfig.Count - 1 <= storageLevel; } }

    public static void ShowStoreHouseExpandPanel()
    {
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>(StoreHouseExpandPrefabPath));
    }

    //扩充库存
    public static void StorageLevelAdd()
    {
        // There is no upper bound here; GetStorageConfigForLevel clamps any level past the last
        // config.
        storageLevel++;
        if (OnStoreHouseExpand != null)
        {
            OnStoreHouseExpand();
        }

        SVGameManager.Instance.SaveUserBlob();
    }
    //库存等级
    public static StorageConfig GetStorageConfigForLevel(int level = -1)
    {
        if (level == -1)
            level = storageLevel;

        // Levels past the end use the last config, e.g. 3 configs and level 5 give index 2; an
        // empty list or any other negative level returns null.
        var maxLevel = Mathf.Min(MarketConfManager.instance.marketStorageConfig.Count - 1, level);
        if (maxLevel < 0)
        {
            return null;
        }

        return MarketConfManager.instance.marketStorageConfig[maxLevel];
    }

    public static int GetStorageCountForLevel(int level = -1)
    {
        var cfg = GetStorageConfigForLevel(level);
        if (cfg == null)
        {
            // No config means zero capacity, so RaiseClearGoods then refuses any goods.
            return 0;
        }
        else
        {
            return cfg.storage;
        }
    }
    #endregion//库存配置

    //加入库存
    private void RaiseAddStoreGoods(StockProgress progress)
    {
        var item = StoreHouseStorageList.Find((StoreHouseGoods m) => { return m.GoodsId == progress.GoodsId; });
        if (item == null)
        {
            item = new StoreHouseGoods(progress.GetGoods());
            StoreHouseStorageList.Add(item);
        }

        // Every finished order adds the same StockCount units, whatever its goods.
        item.AddCount(StockCount);
        if (StockCount > 0)
        {
            MarketMissionManager.instance.OnMissionProcessChanged(Missions2Def.LR_GetMarketItem, StockCount);
            EpicGiftManager.instance.RecordTask(Missions2Def.Day_FinishXMarketOrder, 0);
            var mainTaskData = MainTaskManager.instance.GetCurMainTaskByKind(2);
            if (mainTaskData != null)
            {
                // The kind 2 main task holds a goods id as its task name; Convert.ToInt32 throws
                // if that text is not a number.
                if (Convert.ToInt32(mainTaskData.taskName) == item.GoodsId)
                {
                    MainTaskManager.instance.setTaskGoodsJinhuo(item.GoodsId, 1);
                }
            }
            var missionData = RandomMissionManager.instance.dailyMissionDatas.Find(v => v.missionType == RandomMission.RandomMissionType.MARKET_FINISF_ORDER);
            if (missionData != null)
            {
                // Daily mission progress counts units, not orders.
                missionData.completeNum += StockCount;
            }
        }

    }

    private static void RaiseStorageGoodsChanged(StoreHouseGoods item, int delta)
    {
        if (OnStoreHouseStorageCountChange != null)
        {
            OnStoreHouseStorageCountChange(item, delta);
        }
    }

    internal static bool IsHaveStorage(MarketGoodConf cur_conf)
    {
        var item = StoreHouseStorageList.Find((StoreHouseGoods m) => { return m.GoodsId == cur_conf.id; });

        return item != null && item.GoodsCount > 0;
    }

    internal static int HaveStorageCount(MarketGoodConf cur_conf)
    {
        var item = StoreHouseStorageList.Find((StoreHouseGoods m) => { return m.GoodsId == cur_conf.id; });

        if (item != null)
        {
            return item.GoodsCount;
        }
        return 0;
    }

    internal static bool HaveStorageCountByKind(int id)
    {
        var items = StoreHouseStorageList.FindAll((StoreHouseGoods m) => { return m.GetGoods().kind == id; });
        var havage = false;
        for (var i = 0; i < items.Count; i++)
        {
            if (items[i].GoodsCount > 0)
            {
                havage = true;
            }
        }
        // True when at least one entry of that kind still holds goods; entries at zero do not
        // count.
        return items.Count > 0 && havage;
    }

    internal static int removeFromStorage(MarketGoodConf cur_conf, int maxCount = 1)
    {
        var item = StoreHouseStorageList.Find((StoreHouseGoods m) => { return m.GoodsId == cur_conf.id; });

        // Returns what was actually taken, e.g. 2 held and a maxCount of 5 removes 2; an entry for
        // cur_conf must exist, as item is used without a null check.
        var removeCount = Mathf.Min(maxCount, item.GoodsCount);
        item.AddCount(-removeCount);

        return removeCount;
    }

    internal static void addToStorage(MarketGoodConf cur_conf, int addCount)
    {
        var item = StoreHouseStorageList.Find((StoreHouseGoods m) => { return m.GoodsId == cur_conf.id; });
        if(item != null)
        {
            item.AddCount(addCount);
        }
        else
        {
            StoreHouseGoods newitem = new StoreHouseGoods(cur_conf);
            // The new entry starts at zero, so AddCount raises the change event before the entry
            // is in the list.
            newitem.AddCount(addCount);
            StoreHouseStorageList.Add(newitem);
        }
    }

    public static int TotalItemCount
    {
        get
        {
            // Running orders take up space before they finish, e.g. 80 stored plus two orders of
            // 10 units gives 100.
            return storageTotalCount + stockTotalCount;
        }
    }



    public static bool RaiseClearGoods(MarketShelf shelf, MarketGoodConf cur_GoodsConf, MarketShelfGoodData cur_GoodsOffer)
    {
        // All or nothing: e.g. a capacity of 100, a total of 95 and 6 left on the shelf returns
        // false and moves nothing. The shelf itself is not changed here.
        if (TotalItemCount + cur_GoodsOffer.remainNum > GetStorageCountForLevel())
        {
            return false;
        }

        var item = StoreHouseStorageList.Find((StoreHouseGoods m) => { return m.GoodsId == cur_GoodsConf.id; });
        if (item == null)
        {
            item = new StoreHouseGoods(cur_GoodsConf);
            StoreHouseStorageList.Add(item);
        }
        item.AddCount(cur_GoodsOffer.remainNum);

        return true;
    }

    static bool isFreeItemGet
    {
        get
        {
            // Kept in PlayerPrefs rather than the user save, so it holds per device and is not
            // reset by a restore.
            return PlayerPrefs.GetInt("isFreeItemGet", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("isFreeItemGet", value ? 1 : 0);
        }
    }

    //初始化接口
    private void registerUserBlob()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }
    /// <summary>
    ///  保存数据
    /// </summary>
    /// <returns></returns>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary blobDict = new BlobSaveDictionary();

        //货架数据
        BlobSaveList itemsStockList = new BlobSaveList();
        // These keys must match the ones read in RestoreFromBlobData.
        blobDict.Add("StockUnlockCount", StockUnlockCount);
        blobDict.Add("StockItemList", itemsStockList);
        foreach (var m_stockData in StoreHouseStockList)
        {
            itemsStockList.Add(m_stockData.SerializeUserBlob());
        }

        //库存数据
        BlobSaveList itemsStorageList = new BlobSaveList();
        blobDict.Add("StoreHouseGoodsList", itemsStorageList);
        foreach (var m_stockData in StoreHouseStorageList)
        {
            itemsStorageList.Add(m_stockData.SerializeUserBlob());
        }
        blobDict.Add("storageLevel", storageLevel);

        return blobDict;
    }
    /// <summary>
    ///  恢复数据
    /// </summary>
    /// <param name="membersAndValues"></param>
     public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
     {
        // The saved record replaces what is held now (the record is loaded again after login).
        StoreHouseStockList.Clear();
        StoreHouseStorageList.Clear();
        stockTotalCount = 0;
        storageTotalCount = 0;
        StockUnlockCount = membersAndValues.GetOrDefault("StockUnlockCount", DefaultStockUnlockCount);

        List<Dictionary<string, object>> itemsStockList = membersAndValues.GetList("StockItemList");
        if (itemsStockList != null)
        {
            foreach (var item in itemsStockList)
            {
                StoreHouseStockList.Add(new StockProgress(item));
                // Order totals are rebuilt from the number of orders with the current StockCount,
                // not from saved data.
                stockTotalCount += StockCount;
            }
        }

        List<Dictionary<string, object>> itemsStorageList = membersAndValues.GetList("StoreHouseGoodsList");
        if (itemsStorageList != null)
        {
            foreach (var item in itemsStorageList)
            {
                // Restored counts bypass AddCount, so no change events fire and the total is
                // summed here instead.
                var kk = new StoreHouseGoods(item);
                StoreHouseStorageList.Add(kk);
                storageTotalCount += kk.GoodsCount;
            }
        }

        storageLevel = membersAndValues.GetOrDefault("storageLevel", 0);
     }

    public static void freeItem()
    {
        // Runs once per device; goods already in storage keep their count and get nothing extra.
        if (!isFreeItemGet)
        {
            isFreeItemGet = true;
            
            var all_goods = MarketConfManager.instance.markeGoods;
            foreach (var item in all_goods)
            {
                if (!item.needAuthorize)
                {
                    var storeData = StoreHouseStorageList.Find(p => p.GoodsId == item.id);
                    if (storeData == null)
                    {
                        StoreHouseGoods info = new StoreHouseGoods(item);
                        // AddCount also raises the change event and adds to storageTotalCount.
                        info.AddCount(GlobalConfigSingleton.config.DefaultAuthGoodsCount);
                        StoreHouseStorageList.Add(info);
                    }
                }
            }
            SVGameManager.Instance.SaveUserBlob();
        }
    }
}
