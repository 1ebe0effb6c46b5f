/*
 * Checks that market state survives a quit and restart, and what a login bringing the server's
 * save does to it. Each test has its own data folder and GameServer.Server, and uses the
 * EngineFrames helpers imported statically. NewProcess clears the statics and the SuperMarketMgr
 * singleton, so a restart rebuilds from the save and not from memory. Restart quits, which saves,
 * moves the local blob's offLineTime back to fake time away, writes it and starts Main again.
 * Tests that need the login point the socket address at the server, and Dispose restores it.
 */
using static EngineFrames;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game as a player finds it again: each test plays, quits (the blob is saved at quit), and starts
// the main view again on the same data folder, so the market opens from the loaded save.
[Collection("engine")]
public class RestoreTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "restore-tests-" + Guid.NewGuid().ToString("N"));
    readonly GameServer.Server server = GameServer.Server.Start();
    /// <summary>
    /// Captured before any test changes it; Dispose writes it back.
    /// </summary>
    readonly string socketAddr = SocketManager.ESB_SERVER_ADDR_ABROAD;

    public RestoreTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        CustomRequest.ip = server.HttpUrl;
        // Cleared at the start too, so no market state from an earlier test class carries into the
        // first Start.
        NewProcess();
    }

    public void Dispose()
    {
        SocketManager.ESB_SERVER_ADDR_ABROAD = socketAddr;
        server.Stop();
        TutorialDone.Apply();
        EngineLoop.Reset();
        // Dispose also ends with cleared statics, so later tests don't start with this class's
        // market.
        NewProcess();
        Directory.Delete(dir, true);
    }

    /// <summary>What a new process starts with: no market state in memory.</summary>
    static void NewProcess()
    {
        // The singleton's private static instance field is nulled by reflection, so the old
        // manager and its data are no longer reached through the type.
        typeof(DalsaVan.Singleton<SuperMarketMgr>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        StoreHouseManager.StoreHouseStorageList.Clear();
        MarketHud.isVisitMode = false;
        MarketHud.AtHome = true;
        MarketHud.Instance = null;
        VisiteHudDialog.instance = null;
        MarketHudTween.isQuitting = false;
    }

    static void Start()
    {
        EngineLoop.LoadScene("Main");
        // Pump waits until the market and its shops exist, then ten 0.1 s frames let their
        // start-up finish.
        Assert.True(Pump(() => SuperMarket.Instance != null && MarketShopsManager.Instance != null));
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.1f);
    }

    /// <summary>Quits, then starts again on the same data folder, as the save's quit time says, awaySeconds later.</summary>
    static void Restart(long awaySeconds = 0)
    {
        // Quitting saves the blob; an error logged along the way fails the test here, before
        // anything restarts.
        EngineLoop.Quit();
        Assert.Equal(0, EngineLoop.ErrorCount);
        EngineLoop.Reset();
        NewProcess();
        SVBlobIO blob = new SVBlobIO(SVGameManager.UserBlobName, true);
        blob.ReadContentsFromLocalStorageImmediate();
        var root = (Dictionary<string, object>)SVBlobIO.ParseJson(blob.Contents);
        // In the blob, offLineTime lives at
        // entities.static[0].members.MarketDataManager.Farm_MarketData.
        var members = LTUtil.GetDictionary(LTUtil.GetList(LTUtil.GetDictionary(root, "entities"), "static")[0], "members");
        var market = LTUtil.GetDictionary(LTUtil.GetDictionary(members, "MarketDataManager"), "Farm_MarketData");
        // Moving offLineTime back by awaySeconds makes the quit look that much earlier; 3600 makes
        // the save say the player left an hour ago.
        market["offLineTime"] = Convert.ToInt64(market["offLineTime"]) - awaySeconds;
        blob.Contents = SVBlobIO.ToJson(root);
        blob.WriteContentsToLocalStorageImmediate();
        Start();
    }

    /// <summary>Restocks a shelf of the market now open from the storehouse.</summary>
    static void Restock(string shelf, string good)
    {
        string path = "UI Root/Dialogs/Market_LV_1/Shelves/" + shelf;
        // The shelf tap opens its operation menu under Pos, and Restock there opens the restock
        // panel; the good's cell and button are named after the good.
        Tap(path);
        Tap(path + "/Pos/MarketShelfOpreration(Clone)/Restock");
        Tap("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)" + good + "/btn_TiHuo_" + good);
    }

    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        // GameObject.Find skips inactive objects, so a hidden object fails here with its path in
        // the message.
        Assert.True(go != null, "no active " + path);
        go.SendMessage("OnClick");
        // Three frames let the click's dialogs open before the next tap.
        for (int i = 0; i < 3; i++) EngineLoop.Frame(0.1f);
    }

    [Fact]
    public void AnOpenShopAndABuiltHouseComeBackAtTheirLevelsAndKeepWhatIsBoughtAfter()
    {
        Start();
        MarketShopControl shop = MarketShopsManager.Instance.MarketShops[0];
        // The shop is opened and set to level 2, and the house to level 1, directly on their data;
        // the restart saves and reloads them.
        shop.ShopData.state = 1;
        shop.ShopData.curLevel = 2;
        MarketHousesManager.Instance.GetMarketHouses()[0].HouseData.level = 1;

        Restart();
        shop = MarketShopsManager.Instance.MarketShops[0];
        MarketHouseControl house = MarketHousesManager.Instance.GetMarketHouses()[0];
        Assert.Equal(2, shop.ShopData.curLevel);
        // Shop 1 has no Lock and house 1 shows a star, so the restored states reached the scene.
        Assert.Null(GameObject.Find("Dialogs/Market_LV_1/Shops/Shop1/Lock"));
        Assert.NotNull(GameObject.Find("Dialogs/Market_LV_1/Houses/House1/Star1"));
        // The controls hold the saved entries, so what is bought now is what is saved.
        Assert.Same(SuperMarketMgr.Instance.shopDatas.Single(v => v.id == shop.ShopID), shop.ShopData);
        Assert.Same(SuperMarketMgr.Instance.houseDatas.Single(v => v.id == house.HouseID), house.HouseData);
        // Changed after the restart: the next quit saves it only if the control still holds the
        // manager's own entry.
        shop.ShopData.curLevel = 3;

        Restart();
        Assert.Equal(3, MarketShopsManager.Instance.MarketShops[0].ShopData.curLevel);
    }

    [Fact]
    public void ADeletedLocalSaveComesBackFromTheServerIntoTheMarketAlreadyOpen()
    {
        Start();
        Restock("Shelf1", "cola");
        MarketShopsManager.Instance.MarketShops[0].ShopData.state = 1;
        MarketShopsManager.Instance.MarketShops[0].ShopData.curLevel = 1;
        EngineLoop.Quit();
        // The player's uid from PlayerPrefs, or 0 when none is stored.
        ulong uid = ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"));
        Func<System.Text.Json.Nodes.JsonNode> market = () => server.world.Find(uid)?.Memory?["entities"]["static"][0]["members"]["MarketDataManager"];
        // Waits until the server's copy of the save shows shop 1 at level 1.
        Assert.True(Pump(() => { lock (server.world) return (int?)market()?["Farm_MarketShopData"]["1"]["curLevel"] == 1; }));
        // The quit uploads the save twice at once (SaveUserBlob(true), then SendUserInfo): the edits go on the last.
        System.Threading.Thread.Sleep(1000);
        lock (server.world)
        {
            // On the server's save, the quit moves an hour earlier and two reminders are marked as
            // counted.
            market()["Farm_MarketData"]["offLineTime"] = (long)market()["Farm_MarketData"]["offLineTime"] - 3600;
            server.world.Find(uid).Memory["entities"]["static"][0]["members"]["MarketNotifyManager"]["lastConditionCount"] = 2;
        }

        // The sign-in stays, the local save goes: the market opens empty, then the login brings the server's save.
        File.Delete(Path.Combine(dir, "user_MarketRecord.blob"));
        // Pointing the socket at the server lets the restart log in and fetch the save.
        SocketManager.ESB_SERVER_ADDR_ABROAD = "127.0.0.1:" + server.SocketPort;
        EngineLoop.Reset();
        NewProcess();
        Start();
        // The name is kept from the first start, so the wait is for the server's save in the open market.
        Assert.True(Pump(() => MarketShopsManager.Instance != null && MarketShopsManager.Instance.MarketShops.Length > 0 && MarketShopsManager.Instance.MarketShops[0].ShopData.curLevel == 1));
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.1f);
        MarketShopControl shop = MarketShopsManager.Instance.MarketShops[0];
        Assert.Same(SuperMarketMgr.Instance.shopDatas.Single(v => v.id == shop.ShopID), shop.ShopData);
        Assert.Null(GameObject.Find("Dialogs/Market_LV_1/Shops/Shop1/Lock"));
        // Today's two reminders that the server's save counted stay counted.
        Assert.Equal(2, typeof(MarketNotifyManager).GetField("lastConditionCount", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MarketNotifyManager.instance));
        // The hour away that the server's save holds is sold and paid.
        Assert.True(SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum < 10 && MarketOfflineManager.Instance.AllCoin > 0);
    }

    [Fact]
    public void ARunningQuestsTextShowsOnceThoughTheLoginsRecordReopensTheMarket()
    {
        // The socket points at the server before the first start, so that run logs in and uploads.
        SocketManager.ESB_SERVER_ADDR_ABROAD = "127.0.0.1:" + server.SocketPort;
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_04").runtimeState = ProtoQuestState.Ready;
        Start();
        EngineLoop.Quit();
        ulong uid = ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"));
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(uid)?.Memory != null; }));

        // A new process knows the running quest from the save only; the login's record then reopens the market.
        EngineLoop.Reset();
        NewProcess();
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_04").runtimeState = ProtoQuestState.Ready;
        Assert.True(StartThroughLoginRecord(Start));
        Run(0.5f);
        // The quest has moved to Start, and only one toaster exists though the market opened
        // twice.
        Assert.Equal(ProtoQuestState.Start, SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_04").runtimeState);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(InfoToaster)));
    }

    [Fact]
    public void ADaysLoginCountsOnTheSaveThatTheLoginBringsFromTheServer()
    {
        SocketManager.ESB_SERVER_ADDR_ABROAD = "127.0.0.1:" + server.SocketPort;
        // Mission 18's completion count, which counts days logged in.
        Func<int> logins = () => MarketMissionManager.instance.GetMissionById(18).missonCompleteNum;
        Start();
        // The first day is counted once locally, then on the server's save as num 1.
        Assert.True(Pump(() => logins() == 1));
        EngineLoop.Quit();
        ulong uid = ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"));
        Assert.True(Pump(() => { lock (server.world) return (int?)server.world.Find(uid)?.Memory?["entities"]["static"][0]["members"]["MarketMissionManager"]["Farm_marketAchievementMissionData"]["18"]["num"] == 1; }));

        // The next day: the local save loads first, then the login's record replaces it.
        EngineLoop.Reset();
        NewProcess();
        // The previous login date is rolled back to yesterday, so this start counts a new day.
        PlayerPrefs.SetString("Prev_Log_In_Game_Date", DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
        Assert.True(StartThroughLoginRecord(Start));
        // Two: the new day on top of the one the server's save already held.
        Assert.Equal(2, logins());
    }

    [Fact]
    public void TheDaysRemindersAreSetOnceAndItsIncomeStartsAtZeroThoughTheLoginsRecordLoadsAfterThem()
    {
        SocketManager.ESB_SERVER_ADDR_ABROAD = "127.0.0.1:" + server.SocketPort;
        Start();
        EngineLoop.Quit();
        ulong uid = ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"));
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(uid)?.Memory != null; }));
        System.Threading.Thread.Sleep(500);

        // The next day: the local save and the server's were made yesterday.
        string yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
        EngineLoop.Reset();
        NewProcess();
        lock (server.world)
        {
            var members = server.world.Find(uid).Memory["entities"]["static"][0]["members"];
            members["MarketNotifyManager"]["lastTime"] = yesterday;
            members["MarketDataManager"]["Farm_MarketData"]["todayIncom"] = 500;
        }
        SVBlobIO blob = new SVBlobIO(SVGameManager.UserBlobName, true);
        blob.ReadContentsFromLocalStorageImmediate();
        // The same edits go onto the local blob by plain text replacement. Replace changes nothing
        // if the stored JSON is written differently, such as with a space after the colon.
        blob.Contents = blob.Contents.Replace("\"lastTime\":\"" + DateTime.Today.ToString("yyyy-MM-dd"), "\"lastTime\":\"" + yesterday)
            .Replace("\"todayIncom\":0", "\"todayIncom\":500");
        blob.WriteContentsToLocalStorageImmediate();
        // The login date and the income date are both rolled back to yesterday.
        PlayerPrefs.SetString("Prev_Log_In_Game_Date", DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
        PlayerPrefs.SetString("incomeDate", yesterday);
        // The notification id counter before the start; each scheduled reminder takes the next id.
        int before = PlayerPrefs.GetInt("LTLocalNotifications_LastId");
        Start();
        // The login's record has been loaded once the day's login is counted on it.
        Assert.True(Pump(() => MarketMissionManager.instance.PrevLoginGameDate == DateTime.Now.ToString("yyyyMMdd")));
        // The phone was asked for two reminders (each gets the next id).
        Assert.Equal(before + 2, PlayerPrefs.GetInt("LTLocalNotifications_LastId"));
        // Yesterday's income stays behind.
        Assert.Equal(0, SuperMarketMgr.Instance.mTodayIncome);
    }

    [Fact]
    public void ShoppersInTheMarketAreCountedOnceWhenALaterLoadReopensIt()
    {
        Start();
        Restock("Shelf1", "cola");
        // A hundred 0.1 s frames give shoppers 10 s to come in for the restocked cola.
        for (int i = 0; i < 100; i++) EngineLoop.Frame(0.1f);
        Assert.Contains(SuperMarket.Instance.buyersPool, b => b.gameObject.activeSelf);

        // The login's record loads the game again: the market reopens with the shoppers saved in it.
        SVBootstrap.StartLoadGlobal();
        for (int i = 0; i < 20; i++) EngineLoop.Frame(0.1f);

        // The number of active shoppers equals the market's shopper number, not twice it.
        Assert.Equal(SuperMarket.Instance.buyersPool.Count(b => b.gameObject.activeSelf), MarketTools.NpcBuyerNumber_SelfMarket);
    }

    [Fact]
    public void AnOrderHalfDoneBeforeARestartShowsHalfItsBarAfter()
    {
        Start();
        // A single stock order for good 1002.
        StoreHouseManager.RaiseStockGoods(MarketConfManager.instance.GetGoodDataById(1002));
        StoreHouseManager.StockProgress order = Assert.Single(StoreHouseManager.StoreHouseStockList);
        // Half its cost time left, e.g. 300 s of a 600 s order; the end time is read after the
        // change.
        order.StockEndLeftSec = order.StockCostTimeSec / 2;
        long end = order.StockEndDateTime;

        Restart();
        // The restored order keeps its end time, and its bar shows about half.
        Assert.Equal(end, Assert.Single(StoreHouseManager.StoreHouseStockList).StockEndDateTime);
        StoreHouseManager.ShowStoreHouseStockPanel();
        for (int i = 0; i < 3; i++) EngineLoop.Frame(0.1f);
        // The 0.4–0.6 range allows for the frames played before the check.
        Assert.InRange(GameObject.FindObjectOfType<StoreHousePanelCell_Stock>().Progress.fillAmount, 0.4f, 0.6f);
    }

    [Fact]
    public void AGoodsUpgradeRunsAcrossARestartAndRaisesThePriceWhenItsTimeHasPassed()
    {
        InventoryHelper.Currency.Set("coin", 1000);
        Start();
        SuperMarketMgr.Instance.mPrise = 6400;
        const string factory = "UI Root/Dialogs/Market_LV_1/Factory", dialog = "UI Root/Dialogs/GoodsUpGradeDialog/Container/";
        Tap(factory);
        Tap(dialog + "Goods/icecream");
        Tap(dialog + "UpGrade");
        // The upgrade has started, but the level stays 1 until its time ends.
        Assert.Equal(1, MarketConfManager.instance.GetGoodDataById(2001).level);
        long end = SuperMarketMgr.Instance.goodsUpGradeDatas.Single(v => v.id == 2001).upGradeEndTime;

        Restart();
        Tap(factory);
        Tap(dialog + "Goods/icecream");
        // Running: no upgrade button, and its end time came back with the save.
        Assert.Null(GameObject.Find(dialog + "UpGrade"));
        MarketGoodsUpGradeData running = SuperMarketMgr.Instance.goodsUpGradeDatas.Single(v => v.id == 2001);
        Assert.Equal(end, running.upGradeEndTime);
        MarketGoodConf icecream = MarketConfManager.instance.GetGoodDataById(2001);
        Assert.Equal(1, icecream.level);

        // Its time passes.
        running.upGradeEndTime -= icecream.upgradeTime;
        Tap(dialog + "Close");
        Assert.Equal(2, icecream.level);
        // Level 2 raises the ice cream's sell price to 24.
        Assert.Equal(24, icecream.sellPrice);
    }

    [Fact]
    public void BoughtFloorsAreOnTheirSlotsAfterARestart()
    {
        InventoryHelper.Currency.Set("coin", 1000);
        Start();
        const string build = "UI Root/Dialogs/MarketBuildPanel/";
        Tap("UI Root/HUD/MarketHud/Build");
        Tap(build + "Titles/Decorate");
        // Buys the first decoration, places it on all floor slots with the tool's All button and
        // confirms.
        Tap(build + "Decorate/Scroll/Grid/MarketBuildItem(Clone)/Buy");
        Tap("UI Root/Dialogs/Market_LV_1/Decorations/EditorFloor/EditorTools_Floor/All");
        Tap("UI Root/Dialogs/DecorationConfirmDialog/Confirm");

        Restart();
        // All four slots, 0 to 3, hold decoration 1001 after the restart.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(1001,
            GameObject.Find("Dialogs/Market_LV_1/Decorations/Floor/" + i).GetComponentInChildren<DecorateItem>().decorateConf.id));
    }

    [Fact]
    public void AnExpandedMarketReopensAtItsLevelWithItsNewShelf()
    {
        // Praise and coins are set before the market starts.
        SuperMarketMgr.Instance.mPrise = 350;
        InventoryHelper.Currency.Set("coin", 5000);
        Start();
        Tap("UI Root/HUD/MarketHud/Build");
        Tap("UI Root/Dialogs/MarketBuildPanel/Titles/Expand");
        Tap("UI Root/Dialogs/MarketBuildPanel/Expand/Scroll/Grid/MarketExpandItem(Clone)/Unlocked/Expand");
        // The expansion replaces Market_LV_1 with Market_LV_2, where Gift3 appears once it is
        // built.
        Assert.True(Pump(() => GameObject.Find("UI Root/Dialogs/Market_LV_2/Liyi/Gift3") != null));
        Tap("UI Root/Dialogs/Market_LV_2/Liyi/Gift3");

        Restart();
        Assert.Equal(MarketLevel.Market_LV_2, SuperMarket.Instance.marketLevel);
        Assert.Null(GameObject.Find("UI Root/Dialogs/Market_LV_1"));
        // Shelves 1, 2 and 3, sorted, come back with the expanded market.
        Assert.Equal(new[] { 1, 2, 3 }, SuperMarket.Instance.shelfList.Select(v => v.shelfId).OrderBy(v => v));
    }

    [Fact]
    public void StockedShelvesAreSoldDownForAnHourAwayAndTheIncomePaid()
    {
        Start();
        Restock("Shelf1", "cola");
        Restock("Shelf2", "icecream");
        // Stock left before leaving, compared after the restart.
        int cola = SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum;
        int iceCream = SuperMarketMgr.GetGoodData2ShelfData(2001, 2).remainNum;
        int coins = InventoryHelper.Currency.GetCount("coin");

        Restart(3600);
        // The hour away is used up once the offline sale is settled.
        Assert.Equal(0, SuperMarketMgr.Instance.mOfflineTime);
        // Sold = before − after for each good.
        cola -= SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum;
        iceCream -= SuperMarketMgr.GetGoodData2ShelfData(2001, 2).remainNum;
        Assert.True(cola > 0 && iceCream > 0);
        Func<int, int> price = id => MarketConfManager.instance.GetGoodDataById(id).sellPrice;
        // The offline pay covers at least the goods sold times their sell prices.
        Assert.True(MarketOfflineManager.Instance.AllCoin >= cola * price(1001) + iceCream * price(2001));
        // The pay has been added to the player's coins.
        Assert.True(InventoryHelper.Currency.GetCount("coin") >= coins + MarketOfflineManager.Instance.AllCoin);
    }

    [Fact]
    public void QuittingWithTheCelebrityPanelOpenLogsNoException()
    {
        Start();
        Tap("UI Root/HUD/MarketHud/StarNpc");
        Assert.NotNull(GameObject.Find("UI Root/Dialogs/MarketStarNpcPanel"));
        // Quitting with the panel still open must log nothing.
        EngineLoop.Quit();
        Assert.Equal(0, EngineLoop.ErrorCount);
    }

    [Fact]
    public void QuittingWhileVisitingAFriendLogsNoException()
    {
        // The first run uses the friend's folder, making this player the friend.
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        Start();
        Func<ulong> uid = () => ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"));
        // Waits until the server knows the player's Role, then takes the uid from PlayerPrefs.
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(uid())?.Role != null; }));
        ulong friend = uid();
        Restock("Shelf1", "cola");   // a market with no goods on its shelves is not shown to visitors
        // Forced save, so the server holds the stocked market before the switch.
        SVGameManager.Instance.SaveUserBlob(true);
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(friend)?.Memory != null; }));
        EngineLoop.Reset();
        NewProcess();
        // Back to the main folder, where a new player visits the saved friend.
        EngineLoop.PersistentDataPath = dir;

        Start();
        MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
        Assert.True(Pump(() => MarketHud.Instance.friend_Market != null && VisiteHudDialog.instance != null));
        // Quitting mid-visit must log nothing.
        EngineLoop.Quit();
        Assert.Equal(0, EngineLoop.ErrorCount);
    }
}
