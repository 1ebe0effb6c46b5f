/*
 * Taps the shelf, storehouse, hot-sale, upgrade and factory views by their GameObject paths, then
 * checks the market state and the toasts that follow. The constructor empties the static market
 * and storehouse state. StartMarket loads Main and restores an empty storehouse record, so every
 * test begins with a level-one market and cola in storage. Tap fails with the path when the object
 * is missing or inactive, then runs 0.2 s so the click takes effect before the next assert.
 * SetCoins sets exact balances. Timers are ended by writing past end times rather than by waiting.
 */
using static EngineFrames;
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Ordering stock, hot sales, shelf upgrades, daily-work restocks, the factory and discarding
// stored units, tapped through their views as a player does in the host.
[Collection("engine")]
public class ShelfStoreJobsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "shelfstore-tests-" + Guid.NewGuid().ToString("N"));
    // The login's socket goes to a server of the test's own, which holds no cloud save: the start's upload,
    // sent back as the login's record, would reload the game in the middle of a test.
    OwnServer own;

    /// <summary>
    /// Shelf buttons sit under Shelf&lt;n&gt;/Pos/. Menu is a storehouse cell path: a good's name
    /// and button are appended to it, as in cola/btn_JinHuo_cola.
    /// </summary>
    const string Shelves = "UI Root/Dialogs/Market_LV_1/Shelves/";
    const string Menu = "UI Root/Dialogs/StoreHousePanel/Container/Menu/Grid/StoreHouseMenuCell(Clone)";

    public ShelfStoreJobsTests()
    {
        Directory.CreateDirectory(dir);
        own = new OwnServer();
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        // Clears the market singleton's shelves, goods and praise, leaves visit mode and empties
        // the storehouse's static order and storage lists, so no goods or orders from an earlier
        // test remain.
        SuperMarketMgr mgr = SuperMarketMgr.Instance;
        mgr.mMarketLevel = MarketLevel.Market_LV_1;
        mgr.shelfDatas.Clear();
        mgr.shelfGoodsDatas.Clear();
        mgr.mPrise = 0;
        MarketHud.isVisitMode = false;
        StoreHouseManager.StoreHouseStockList.Clear();
        StoreHouseManager.StoreHouseStorageList.Clear();
    }

    public void Dispose()
    {
        TutorialDone.Apply();
        EngineLoop.Reset();
        own.Dispose();
        Directory.Delete(dir, true);
    }


    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active " + path);
        go.SendMessage("OnClick");
        Run(0.2f);
    }

    static void StartMarket()
    {
        EngineLoop.LoadScene("Main");
        // The storehouse's totals are static: a new player's start from an empty record.
        GameObject.FindObjectOfType<StoreHouseManager>().RestoreFromBlobData(new System.Collections.Generic.Dictionary<string, object>());
        // The start counts as done once the market exists and good 1001 (cola) is in storage,
        // within 3 s.
        Run(3f, () => SuperMarket.Instance != null && StoreHouseManager.IsHaveStorage(MarketConfManager.instance.GetGoodDataById(1001)));
    }

    static void SetCoins(int coins)
    {
        // Removing the whole current balance first makes the result exact, whatever coins the
        // start gave.
        InventoryHelper.Currency.Remove("coin", InventoryHelper.Currency.GetCount("coin"));
        InventoryHelper.Currency.Add("coin", coins, "test");
    }

    static void TapShelf(int shelf, string button)
    {
        Tap(Shelves + "Shelf" + shelf);
        Tap(Shelves + "Shelf" + shelf + "/Pos/MarketShelfOpreration(Clone)/" + button);
    }

    static string Toast()
    {
        GameObject toast = GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label");
        // Returns null when no toast is showing. Tests also use this to wait for a toast to go.
        return toast == null ? null : toast.GetComponent<UILabel>().text;
    }

    [Fact]
    public void AnOrderIsConfirmedForItsPriceAndArrivesInTheStorehouseAfterItsTimeAndOnePastItsRoomIsRefused()
    {
        // The celebrity quest waits through the test.
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState = ProtoQuestState.Ready;
        SuperMarketMgr.Instance.mPrise = 350;
        StartMarket();
        MarketGoodConf cola = MarketConfManager.instance.GetGoodDataById(1001);
        // One order costs StockCount units at cola's restockPrice, rounded by Convert.ToInt32.
        int price = Convert.ToInt32(StoreHouseManager.StockCount * cola.restockPrice);
        TapShelf(1, "Restock");
        Tap("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)cola/btn_TiHuo_cola");
        StoreHouseManager.ShowStoreHousePanel(cola);
        Run(0.3f);
        // One coin short, Confirm does nothing: no order starts and the balance stays at price -
        // 1.
        SetCoins(price - 1);
        Tap(Menu + "cola/btn_JinHuo_cola");
        Assert.Equal(price.ToString(), StockConfirmDialog.instance.CostCount.text);
        Tap("UI Root/Dialogs/StockConfirmDialog/Container/Confirm");
        Assert.Empty(StoreHouseManager.StoreHouseStockList);
        Assert.Equal(price - 1, InventoryHelper.Currency.GetCount("coin"));

        // With exactly the price, the dialog closes, coins fall to 0 and one order runs for cola's
        // timeConsuming seconds, less up to 2 for time already passed.
        SetCoins(price);
        Tap(Menu + "cola/btn_JinHuo_cola");
        Tap("UI Root/Dialogs/StockConfirmDialog/Container/Confirm");
        Assert.Null(GameObject.Find("UI Root/Dialogs/StockConfirmDialog"));
        Assert.Equal(0, InventoryHelper.Currency.GetCount("coin"));
        StoreHouseManager.StockProgress order = Assert.Single(StoreHouseManager.StoreHouseStockList);
        Assert.InRange(order.StockEndLeftSec, cola.timeConsuming - 2, cola.timeConsuming);
        int stored = StoreHouseManager.HaveStorageCount(cola);

        // Zeroing the remaining time makes the next frames deliver the order: the list empties and
        // storage grows by StockCount.
        order.StockEndLeftSec = 0;
        Run(0.3f);
        Assert.Empty(StoreHouseManager.StoreHouseStockList);
        Assert.Equal(stored + StoreHouseManager.StockCount, StoreHouseManager.HaveStorageCount(cola));

        Assert.True(MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_StarNpc"));
        Run(3f, () => Toast() == null);   // the quest's text goes
        // Storage is now full. One more order is refused with the toast and the expand dialog, and
        // no order starts.
        Tap(Menu + "cola/btn_JinHuo_cola");
        Assert.Equal("The storehouse is full", Toast());
        Assert.NotNull(GameObject.Find("UI Root/Dialogs/StoreHouseExpand"));
        Assert.Empty(StoreHouseManager.StoreHouseStockList);
    }

    [Fact]
    public void TheStorehouseGuideRunsFromStorageFirstOpenedEmptyToTheFirstOrdersArrival()
    {
        // Clearing the guide and marking quest 04 Complete lets the storehouse guide start.
        // Emptying cola's storage is its trigger, which the restock tap then meets and which puts
        // the game on rails.
        MarketGuideManager.ClearAll();
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_04").runtimeState = ProtoQuestState.Complete;
        StartMarket();
        MarketGoodConf cola = MarketConfManager.instance.GetGoodDataById(1001);
        StoreHouseManager.removeFromStorage(cola, StoreHouseManager.HaveStorageCount(cola));
        Assert.False(FTUEManager.IsOnRails());
        TapShelf(1, "Restock");
        Tap("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)cola");
        Assert.True(FTUEManager.IsOnRails());
        Assert.Equal("Storage is empty: order stock in the storehouse", Toast());

        // The guide's order is free.
        SetCoins(0);
        // This order succeeds with 0 coins. It completes StorageHouse_1 and starts StorageHouse_2.
        Tap(Menu + "cola/btn_JinHuo_Guide");
        Tap("UI Root/Dialogs/StockConfirmDialog/Container/Confirm");
        Assert.True(MarketGuideManager.IsQuestCompleted("QST_FTUE_StorageHouse_1"));
        Assert.Equal(ProtoQuestState.Start, SVQuestManager.Instance.GetQuest("QST_FTUE_StorageHouse_2").runtimeState);
        // Its speed-up is free.
        Tap("UI Root/Dialogs/StoreHousePanel/Container/Storage");
        // Tapping the stocked cell's anniu button finishes the order at once. Storage reaches
        // StockCount, StorageHouse_2 completes and the rails end.
        Tap("UI Root/Dialogs/StoreHouseStockPanel/Container/Slots/Grid/Cell(Clone)/haveItem/anniu");
        Run(0.3f);
        Assert.Equal(StoreHouseManager.StockCount, StoreHouseManager.HaveStorageCount(cola));
        Assert.True(MarketGuideManager.IsQuestCompleted("QST_FTUE_StorageHouse_2"));
        Assert.False(FTUEManager.IsOnRails());
    }

    [Fact]
    public void ALicenceBoughtInTheStorehouseOverTheRestockPanelGivesItsUnitsOnce()
    {
        StartMarket();
        MarketGoodConf juice = MarketConfManager.instance.GetGoodDataById(1002);
        // Praise is set to unlockPrise and coins to exactly authorizeCoin. The licence must spend
        // every coin and store FistAuthGoodsCount units once, not twice, even with the restock
        // panel also open.
        SuperMarketMgr.Instance.mPrise = juice.unlockPrise;
        SetCoins(juice.authorizeCoin);
        TapShelf(1, "Restock");
        StoreHouseManager.ShowStoreHousePanel(juice);
        Run(0.3f);
        Tap(Menu + "juice/btn_ShouQuan_juice");
        Assert.Equal(0, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal(GlobalConfigSingleton.config.FistAuthGoodsCount, StoreHouseManager.HaveStorageCount(juice));
    }

    [Fact]
    public void TheHotSaleMarkerShowsAndTheSaleEndsByItselfSoAnotherShelfMaySell()
    {
        StartMarket();
        TapShelf(1, "Restock");
        Tap("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)cola/btn_TiHuo_cola");
        TapShelf(2, "Restock");
        Tap("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)icecream/btn_TiHuo_icecream");
        // Reads the daily-work count for the hot sale before the sale. Reopening the panel while
        // the sale runs must leave it at +1.
        int work = EverydayWorkManager.instance.getTaskDoneTimes((int)EverydayWorkManager.EverydayWorkType.设置热卖);
        TapShelf(1, "HotSell");
        Tap(Shelves + "Shelf1/Pos/MarketHotSellItem(Clone)");
        Run(1.5f);
        Assert.NotNull(GameObject.Find(Shelves + "Shelf1/Pos/HotsellQipao(Clone)"));
        Assert.NotNull(GameObject.Find(Shelves + "Shelf1/HotsellEffect(Clone)"));
        TapShelf(1, "HotSell");   // its panel again, on sale: the daily work counted the sale once
        Assert.Equal(work + 1, EverydayWorkManager.instance.getTaskDoneTimes((int)EverydayWorkManager.EverydayWorkType.设置热卖));
        TapShelf(2, "HotSell");
        // Opening shelf 2's popup closes shelf 1's.
        Assert.Null(GameObject.Find(Shelves + "Shelf1/Pos/MarketShelfOpreration(Clone)"));   // one popup at a time
        Tap(Shelves + "Shelf2/Pos/MarketHotSellItem(Clone)");
        Assert.Equal("Only one shelf can be on hot sale at a time", Toast());

        MarketShelfData shelf1 = SuperMarketMgr.Instance.shelfDatas.Find(v => v.id == 1);
        // An end time one second in the past expires the sale on the next frames. Shelf 1 returns
        // to OnSell, its marker goes, and shelf 2 may then start a sale.
        shelf1.hotSellEndTime = SVTime.CurrentUnix() - 1;
        Run(0.2f);
        Assert.Equal(MarketShelfState.OnSell, shelf1.state);
        Assert.Null(GameObject.Find(Shelves + "Shelf1/Pos/HotsellQipao(Clone)"));
        Tap(Shelves + "Shelf2/Pos/MarketHotSellItem(Clone)");
        Assert.Equal(MarketShelfState.HotSell, SuperMarketMgr.Instance.shelfDatas.Find(v => v.id == 2).state);
    }

    [Fact]
    public void AnUpgradeRunsItsTimeWithAReminderThenAShelfAtItsLastLevelIsRefused()
    {
        StartMarket();
        MarketShelf shelf = SuperMarket.Instance.shelfList.Find(v => v.shelfId == 1);
        // Reads the upgrade time before tapping. The balance later drops from 1000 to 800, so the
        // upgrade costs 200.
        int time = shelf.shelfConf.upgradeTime;
        SetCoins(1000);
        TapShelf(1, "Upgrade");
        Assert.Equal("Drinks shelf", GameObject.Find("UI Root/Dialogs/MarketUpgradepanel/Right/MarketUpgradeItem(Clone)/ShelfName").GetComponent<UILabel>().text);
        Tap("UI Root/Dialogs/MarketUpgradepanel/Confirm");
        Assert.Equal(MarketShelfLevel.LEVEL1, shelf.shelfOffer.level);
        // The end time must lie within 2 s of upgradeTime from now. The level stays LEVEL1 while
        // the upgrade runs.
        Assert.InRange(shelf.shelfOffer.upgradeEndTime - SVTime.CurrentUnix(), time - 2, time);
        TapShelf(1, "Upgrade");
        Assert.Null(GameObject.Find("UI Root/Dialogs/MarketUpgradepanel"));
        Assert.StartsWith("The shelf is upgrading", Toast());
        Assert.Equal(800, InventoryHelper.Currency.GetCount("coin"));

        // Clearing the list means any reminder found comes from this PushNotifyMsg. Its time must
        // be later than now + upgradeTime - 5.
        LT.Zdk.LTLocalNotifications.scheduled.Clear();
        MarketNotifyManager.instance.PushNotifyMsg();
        Assert.Contains(LT.Zdk.LTLocalNotifications.scheduled, n => n.message == "A shelf upgrade is done!" && n.time > DateTime.Now.AddSeconds(time - 5));

        // Expiring the end time completes the upgrade: the level becomes LEVEL2 and upgradeEndTime
        // resets to 0. After 2 s, a further upgrade is refused at the top level.
        shelf.shelfOffer.upgradeEndTime = SVTime.CurrentUnix() - 1;
        Run(0.2f);
        Assert.Equal(MarketShelfLevel.LEVEL2, shelf.shelfOffer.level);
        Assert.Equal(0, shelf.shelfOffer.upgradeEndTime);
        Run(2f);
        TapShelf(1, "Upgrade");
        Assert.Null(GameObject.Find("UI Root/Dialogs/MarketUpgradepanel"));
        Assert.Equal("This shelf is at its top level", Toast());
    }

    [Fact]
    public void RestockingAShelfFromTheStorehouseCountsForDailyWork()
    {
        StartMarket();
        // Reads that work type's done count from tasksDone and gives 0 when the key is absent, so
        // the first restock does not throw.
        int done() => EverydayWorkManager.instance.taskData.tasksDone.TryGetValue((int)EverydayWorkManager.EverydayWorkType.超市上货, out int n) ? n : 0;
        int before = done();
        TapShelf(1, "Restock");
        Tap("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)cola/btn_TiHuo_cola");
        TapShelf(2, "Restock");
        Tap("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)icecream/btn_TiHuo_icecream");
        // Each restock from storage adds one, so two shelves give +2.
        Assert.Equal(before + 2, done());
    }

    [Fact]
    public void TheFactoryRefusesBelowPraiseLevelSevenThenStartsThePickedGoodsUpgrade()
    {
        StartMarket();
        MarketGoodConf icecream = MarketConfManager.instance.GetGoodDataById(2001);
        Tap("UI Root/Dialogs/Market_LV_1/Factory");
        Assert.Null(GameObject.Find("UI Root/Dialogs/GoodsUpGradeDialog"));
        Assert.Equal("Unlocks at level 7", Toast());

        // 6400 praise passes the level-7 check named in the first toast. Coins set to exactly
        // upgradeCost leave the balance at 0 afterwards.
        SuperMarketMgr.Instance.mPrise = 6400;
        SetCoins(icecream.upgradeCost.amount);
        Tap("UI Root/Dialogs/Market_LV_1/Factory");
        Tap("UI Root/Dialogs/GoodsUpGradeDialog/Container/Goods/icecream");
        Assert.Equal(icecream.upgradeCost.amount.ToString(), GameObject.Find("UI Root/Dialogs/GoodsUpGradeDialog/Container/Cost").GetComponent<UILabel>().text);
        // The picked good's cost and time show before the upgrade. Starting it raises icecream to
        // level 1, closes the dialog and records id 2001 with upGradeState 2.
        Assert.Equal("10m", GameObject.Find("UI Root/Dialogs/GoodsUpGradeDialog/Container/Time").GetComponent<UILabel>().text);
        Tap("UI Root/Dialogs/GoodsUpGradeDialog/Container/UpGrade");
        Assert.Equal(1, icecream.level);
        Assert.Equal(0, InventoryHelper.Currency.GetCount("coin"));
        Assert.Null(GameObject.Find("UI Root/Dialogs/GoodsUpGradeDialog"));
        Assert.Contains(SuperMarketMgr.Instance.goodsUpGradeDatas, v => v.id == 2001 && v.upGradeState == 2);
    }

    [Fact]
    public void StoredUnitsAreDiscardedFromTheMenuAndTheStockPageCloses()
    {
        StartMarket();
        MarketGoodConf cola = MarketConfManager.instance.GetGoodDataById(1001);
        // More than one cola must be stored, so that discarding can leave exactly one.
        Assert.True(StoreHouseManager.HaveStorageCount(cola) > 1);
        StoreHouseManager.ShowStoreHousePanel(cola);
        Run(0.3f);
        Tap(Menu + "cola/DeleteEnable");
        StoreHouseCountSelector selector = StoreHousePanel.instance.CountSelector;
        Assert.True(selector.gameObject.activeSelf);
        // With Desc tapped once and then Confirm, exactly one cola remains in storage.
        Tap("UI Root/Dialogs/StoreHousePanel/Container/CountSelector/Desc");
        Tap("UI Root/Dialogs/StoreHousePanel/Container/CountSelector/Confirm");
        Assert.Equal(1, StoreHouseManager.HaveStorageCount(cola));

        Tap("UI Root/Dialogs/StoreHousePanel/Container/Storage");
        Assert.NotNull(StoreHouseStockPanel.instance);
        Tap("UI Root/Dialogs/StoreHouseStockPanel/Container/Close");
        // After Close, 0.5 s of frames must remove the stock page.
        Run(0.5f);
        Assert.Null(GameObject.Find("UI Root/Dialogs/StoreHouseStockPanel"));
    }
}
