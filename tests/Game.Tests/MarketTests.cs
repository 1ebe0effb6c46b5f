/*
 * Drives the market simulation in the Main scene on the engine's frame loop. It checks shoppers
 * buying and paying, sales made offline and in the background, the energy rush, stock orders,
 * saving to the user blob, daily work and achievements, shelf upgrades, restocks and licences, hot
 * sells, expansion, and house praise. The constructor points the engine at a fresh temp directory,
 * resets it, and zeroes every SuperMarketMgr field and static list the tests read, because those
 * outlive a single test. Tests seed shelves with StockShelf before loading the scene, advance
 * frames with Run or RunReal, and click scene objects by path through SendMessage("OnClick").
 */
using static EngineFrames;
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class MarketTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "market-tests-" + Guid.NewGuid().ToString("N"));

    public MarketTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        // Each value cleared here is one that some test compares against. A leftover shelf, income
        // or praise from an earlier test in the collection would throw those counts off.
        SuperMarketMgr mgr = SuperMarketMgr.Instance;
        mgr.mMarketLevel = MarketLevel.Market_LV_1;
        mgr.shelfDatas.Clear();
        mgr.shelfGoodsDatas.Clear();
        mgr.soldUnitDatas.Clear();
        mgr.mPrise = 0;
        mgr.mEnergy = 0;
        mgr.mTodayIncome = 0;
        mgr.mBurstEndTime = 0;
        mgr.mBurstRemainTime = 0;
        mgr.mOfflineTime = 0;
        mgr.mPauseTime = 0;
        // These are statics, not fields of the manager, so they are reset one by one, like the
        // storehouse lists below.
        MarketTools.NpcBuyerNumber_SelfMarket = 0;
        MarketHud.isVisitMode = false;
        StoreHouseManager.StoreHouseStockList.Clear();
        StoreHouseManager.StoreHouseStorageList.Clear();
    }

    public void Dispose()
    {
        // TutorialDone.Apply runs on every teardown, whatever quest state a test changed, and
        // before the engine is reset.
        TutorialDone.Apply();
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>A saved shelf holding count units of a good, as the save blob restores it.</summary>
    static void StockShelf(int shelfId, int kind, int goodId, int count)
    {
        // The shelf and its goods record are linked by shelfId and goodId. Setting authorize to
        // true marks the good as licensed, and equal totalNum and remainNum mean nothing has sold
        // yet; GetGoodData2ShelfData(goodId, shelfId) looks the record up later.
        MarketShelfData shelf = new MarketShelfData(shelfId, kind);
        shelf.cur_goodId = goodId;
        shelf.state = MarketShelfState.OnSell;
        SuperMarketMgr.Instance.shelfDatas.Add(shelf);
        MarketShelfGoodData goods = new MarketShelfGoodData { id = goodId, shelfId = shelfId, authorize = true, totalNum = count, remainNum = count };
        SuperMarketMgr.Instance.shelfGoodsDatas.Add(goods);
    }


    /// <summary>Frames that also give the server stand-in's answers time to arrive.</summary>
    static void RunReal(float seconds, Func<bool> until)
    {
        // The loop stops as soon as until() holds. Each 0.1 s frame also sleeps 10 ms of wall
        // time, so replies handled off the frame loop can arrive between frames. With seconds 10
        // that is at most 100 frames and about one second of sleeping.
        for (float t = 0; t < seconds && !until(); t += 0.1f)
        {
            EngineLoop.Frame(0.1f);
            System.Threading.Thread.Sleep(10);
        }
    }

    [Fact]
    public void ShoppersTakeGoodsFromAShelfAndPayAtTheCashier()
    {
        StockShelf(1, 1, 1001, 10);
        EngineLoop.LoadScene("Main");
        Run(1f, () => SuperMarket.Instance != null);
        Assert.NotNull(SuperMarket.Instance);
        Assert.NotEmpty(MarketConfManager.instance.markeGoods);
        // Coins are read after the scene has loaded, so the comparison below counts only sales
        // made from here on.
        int coins = InventoryHelper.Currency.GetCount("coin");

        // Up to 60 s of frames, stopping early once today's income reaches 20.
        Run(60f, () => SuperMarketMgr.Instance.mTodayIncome >= 20);

        Assert.NotEmpty(SuperMarket.Instance.buyersPool);
        Assert.True(SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum < 10);
        MarketGoodConf conf = MarketConfManager.instance.GetGoodDataById(1001);
        // The income covers at least two units of 1001 at its sell price.
        Assert.True(SuperMarketMgr.Instance.mTodayIncome >= 2 * conf.sellPrice);
        // Every coin of today's income reached the inventory, so the count rises by exactly
        // mTodayIncome.
        Assert.Equal(coins + SuperMarketMgr.Instance.mTodayIncome, InventoryHelper.Currency.GetCount("coin"));
        // Paid sales also raise mPrise.
        Assert.True(SuperMarketMgr.Instance.mPrise > 0);
        // Each unit paid counts toward the achievement of its goods' kind (kind 1: mission 3).
        Assert.Equal(SuperMarketMgr.Instance.mTodayIncome / conf.sellPrice, MarketMissionManager.instance.GetMissionById(3).missonCompleteNum);
        // The sales' coins are held for analytics; a pause sends them.
        int events = com.games.gp.sdks.applog.AppLog.Events.Count, paid = SuperMarketMgr.Instance.mTodayIncome;
        // A pause followed at once by a resume is enough to send the held coins.
        EngineLoop.Pause(true);
        EngineLoop.Pause(false);
        // The range covers only the entries after the mark; one of them must be a "gain" event
        // whose value holds the paid total as a quoted string.
        Assert.Contains(com.games.gp.sdks.applog.AppLog.Events.GetRange(events, com.games.gp.sdks.applog.AppLog.Events.Count - events),
            e => e.Key == "gain" && e.Value.Contains("\"coin\":\"" + paid + "\""));
    }

    [Fact]
    public void SalesMadeWhileAwayArePaidOnReturn()
    {
        StockShelf(1, 1, 1001, 10);
        // The market is marked as left an hour ago. Loading the scene settles that hour and sets
        // mOfflineTime back to 0, which the Run waits for.
        SuperMarketMgr.Instance.mOfflineTime = SVTime.CurrentUnix() - 3600;
        EngineLoop.LoadScene("Main");
        Run(3f, () => SuperMarketMgr.Instance.mOfflineTime == 0);

        Assert.Equal(0, SuperMarketMgr.Instance.mOfflineTime);
        // Units sold are counted from what is left of the 10 seeded.
        int sold = 10 - SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum;
        Assert.True(sold > 0);
        int price = MarketConfManager.instance.GetGoodDataById(1001).sellPrice;
        // The check is "at least" because shoppers in the running scene can add income on top; for
        // example, 3 units sold at price 5 require 15 or more.
        Assert.True(SuperMarketMgr.Instance.mTodayIncome >= sold * price);
        // MarketOfflineManager's AllCoin must also cover the value of the units sold while away.
        Assert.True(MarketOfflineManager.Instance.AllCoin >= sold * price);
    }

    [Fact]
    public void AFullEnergyBarStartsATimedRushThatEndsInACooldown()
    {
        StockShelf(1, 1, 1001, 10);
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null && MarketHud.Instance != null);
        // One more second lets the HUD finish starting before it is used.
        Run(1f);
        // With an empty energy bar, OnBurst leaves the market in Normal mode.
        MarketHud.Instance.OnBurst();
        Assert.Equal(MarketMode.Normal, SuperMarket.Instance.mode);

        // Filling the bar to burstNeedEnergy turns on the display's collider, and the click on
        // that collider starts the rush.
        SuperMarketMgr.AddEnergy(MarketConst.burstNeedEnergy, true);
        HudEnergyDisplay display = MarketHud.Instance.normalEnergyProgress.GetComponent<HudEnergyDisplay>();
        Assert.True(display.boxCollider.activeSelf);
        display.boxCollider.SendMessage("OnClick");

        Assert.Equal(MarketMode.Burst, SuperMarket.Instance.mode);
        // Starting the rush uses up all the energy.
        Assert.Equal(0, SuperMarketMgr.Instance.mEnergy);
        // Runs for arrBurstAheadTime[0] seconds plus 2 s of margin, stopping once the mode is
        // Normal again.
        Run(MarketConst.arrBurstAheadTime[0] + 2, () => SuperMarket.Instance.mode == MarketMode.Normal);
        Assert.Equal(MarketMode.Normal, SuperMarket.Instance.mode);
        // Once the rush is over, CanAddEnergy is false, which is the cooldown.
        Assert.False(SuperMarket.CanAddEnergy());
    }

    [Fact]
    public void AStockOrderFillsTheStorehouseWhenItEnds()
    {
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        Run(1f);
        MarketGoodConf juice = MarketConfManager.instance.GetGoodDataById(1002);
        // A Func rather than a stored reference: each call searches the list again, so it returns
        // null once the finished order is removed.
        Func<StoreHouseManager.StockProgress> order = () => StoreHouseManager.StoreHouseStockList.Find(v => v.GoodsId == 1002);
        int before = StoreHouseManager.TotalItemCount;
        StoreHouseManager.RaiseStockGoods(juice);
        Assert.NotNull(order());
        // A second later the order is still running, and none of the good is in storage yet.
        Run(1f);
        Assert.NotNull(order());
        Assert.False(StoreHouseManager.IsHaveStorage(juice));

        // Setting the seconds left to 0 makes the next frames finish the order without waiting out
        // its full time.
        order().StockEndLeftSec = 0;
        Run(0.5f);
        Assert.Null(order());
        // The storehouse total rises by exactly StockCount, the size of one order.
        Assert.Equal(before + StoreHouseManager.StockCount, StoreHouseManager.TotalItemCount);
        Assert.True(StoreHouseManager.IsHaveStorage(juice));
    }

    [Fact]
    public void TheMarketIsSavedAndComesBackFromTheUserBlob()
    {
        StockShelf(1, 1, 1001, 10);
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        // A praise of 7 that the restore must bring back.
        SuperMarketMgr.AddPrise(7, true);
        // Turning the save into JSON text captures it before the clears below, which a reference
        // to the live objects would not do.
        string saved = SVBlobIO.ToJson(MarketDataManager.Instance.GetBlobDataToSave());

        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        SuperMarketMgr.Instance.mPrise = 0;
        // Parsed back into a dictionary, the form RestoreFromBlobData takes.
        MarketDataManager.Instance.RestoreFromBlobData((System.Collections.Generic.Dictionary<string, object>)SVBlobIO.ParseJson(saved));

        MarketShelfGoodData goods = SuperMarketMgr.GetGoodData2ShelfData(1001, 1);
        Assert.NotNull(goods);
        Assert.True(goods.authorize);
        Assert.Equal(7, SuperMarketMgr.Instance.mPrise);
        Assert.Equal(1001, SuperMarketMgr.Instance.shelfDatas.Find(v => v.id == 1).cur_goodId);
    }

    [Fact]
    public void DailyWorkPointsUnlockARewardThatIsClaimedOnce()
    {
        // Cleared before the scene loads, so the day's task counts and claimed rewards start
        // empty.
        EverydayWorkManager.instance.taskData.tasksDone.Clear();
        EverydayWorkManager.instance.taskData.tasksRwdGet.Clear();
        EngineLoop.LoadScene("Main");
        // The login task counts once the game has loaded (SocialNet).
        Run(1f, () => EverydayWorkManager.instance != null && EverydayWorkManager.instance.getTaskDoneTimes((int)EverydayWorkManager.EverydayWorkType.登录游戏) == 1);
        EverydayWorkManager work = EverydayWorkManager.instance;
        // Points are read after the login has already counted, so any change comes only from the
        // two reports below.
        int points = work.getPoint();

        work.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.超市上货);
        // A second login report in the same day adds nothing: its count stays at 1 and the only
        // gain is the 10 points checked below.
        work.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.登录游戏);

        Assert.Equal(1, work.getTaskDoneTimes((int)EverydayWorkManager.EverydayWorkType.登录游戏));
        Assert.Equal(points + 10, work.getPoint());
        // Reward 1 can be claimed once: after SetWrokRewardGet(1), isCanRewardGet turns false.
        Assert.True(work.isCanRewardGet());
        work.SetWrokRewardGet(1);
        Assert.True(work.isWorkRewardGet(1));
        Assert.False(work.isCanRewardGet());
    }

    [Fact]
    public void AnAchievementTierIsClaimedOnceWhenReached()
    {
        EngineLoop.LoadScene("Main");
        Run(1f, () => MarketConfManager.instance != null && MarketConfManager.instance.marketMisssionList.Count > 0);
        MarketMission mission = MarketMissionManager.instance.GetMissionById(Missions2Def.LR_GetMarketItem);
        // The coin count before the claim, compared after Earn.
        int keys = InventoryHelper.Currency.GetCount("coin");

        // Progress arrives in steps: one short of the first target leaves the tier unclaimable,
        // and one more reaches it. With a target of 10, for example, that is 9 and then 1.
        MarketMissionManager.instance.OnMissionProcessChanged(Missions2Def.LR_GetMarketItem, mission.targets[0] - 1);
        Assert.False(mission.ableEarn());
        MarketMissionManager.instance.OnMissionProcessChanged(Missions2Def.LR_GetMarketItem, 1);
        Assert.True(mission.ableEarn());

        // Earn marks tier 0 as collected, so ableEarn turns false again.
        mission.Earn();
        Assert.True(mission.isCollect0);
        Assert.False(mission.ableEarn());
        Assert.Equal(keys + mission.rewards[0].amount, InventoryHelper.Currency.GetCount("coin"));
    }

    [Fact]
    public void AShelfUpgradeCostsItsLevelPriceAndRaisesItsCapacity()
    {
        // While a later quest runs (the celebrity quest) the panel is as outside quests.
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState = ProtoQuestState.Start;
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        MarketShelf shelf = SuperMarket.Instance.shelfList.Find(v => v.shelfId == 1);
        int capacity = shelf.shelfConf.restockNum;
        // Coins go to zero, so the first confirm cannot pay.
        InventoryHelper.Currency.Remove("coin", InventoryHelper.Currency.GetCount("coin"));
        const string shelfPath = "UI Root/Dialogs/Market_LV_1/Shelves/Shelf1";
        const string confirm = "UI Root/Dialogs/MarketUpgradepanel/Confirm";
        GameObject.Find(shelfPath).SendMessage("OnClick");
        GameObject.Find(shelfPath + "/Pos/MarketShelfOpreration(Clone)/Upgrade").SendMessage("OnClick");
        Run(0.1f);
        // After a frame the upgrade dialog is up and accepting clicks.
        Assert.True(GameObject.Find("UI Root/Dialogs/MarketUpgradepanel/Cancel").GetComponent<Collider>().enabled);
        // With no coins, confirming leaves the shelf at level 1 and the dialog open.
        GameObject.Find(confirm).SendMessage("OnClick");
        Assert.Equal(MarketShelfLevel.LEVEL1, shelf.shelfOffer.level);
        Assert.NotNull(GameObject.Find(confirm));

        // 250 coins, of which 50 are left at the end, so the level-1 upgrade takes 200.
        InventoryHelper.Currency.Add("coin", 250, "test");
        GameObject.Find(confirm).SendMessage("OnClick");
        // Paying starts a timed upgrade, and the level stays at 1 until upgradeEndTime has passed.
        Run(0.1f);
        Assert.Equal(MarketShelfLevel.LEVEL1, shelf.shelfOffer.level);
        // Moving the end time a second into the past lets the next frames complete the upgrade.
        shelf.shelfOffer.upgradeEndTime = SVTime.CurrentUnix() - 1;
        Run(0.1f);
        Assert.Equal(MarketShelfLevel.LEVEL2, shelf.shelfOffer.level);
        Assert.Equal(50, InventoryHelper.Currency.GetCount("coin"));
        Assert.True(shelf.shelfConf.restockNum > capacity);
        Assert.Null(GameObject.Find(confirm));
        // At level 2 the shelf can no longer be upgraded.
        Assert.False(shelf.CanUpGrade());
    }

    [Fact]
    public void AHouseMakesPraiseThatItsBubbleCollects()
    {
        // Only this test needs the HTTP server: CustomRequest.ip is pointed at it, and the finally
        // block stops the server even when an assert fails.
        GameServer.Server server = GameServer.Server.Start();
        CustomRequest.ip = server.HttpUrl;
        try
        {
            HouseOutput();
        }
        finally
        {
            server.Stop();
        }
    }

    void HouseOutput()
    {
        EngineLoop.LoadScene("Main");
        Run(2f, () => MarketHousesManager.Instance != null && MarketHousesManager.Instance.GetMarketHouses()[0].HouseData != null);
        MarketHouseControl house = MarketHousesManager.Instance.GetMarketHouses()[0];
        house.HouseData.level = 1;
        house.HouseData.state = 1;
        // Production started two full ProduceTime periods plus one second ago, so two outputs are
        // ready; with a ProduceTime of 60 the start lies 121 s back.
        house.HouseData.produceStartTime = SVTime.ServerTimeUnix() - 2 * house.HouseData.CurHouseConf.ProduceTime - 1;
        // RunReal is used because the house depends on the server's replies, which need wall time
        // to arrive.
        RunReal(10f, () => house.GetComponentInChildren<MarketHouseBubble>() != null);
        MarketHouseBubble bubble = house.GetComponentInChildren<MarketHouseBubble>();
        Assert.NotNull(bubble);
        int prise = SuperMarketMgr.Instance.mPrise;

        bubble.SendMessage("OnClick");
        RunReal(10f, () => SuperMarketMgr.Instance.mPrise > prise);

        // Two outputs of haoping each: a haoping of 3 would add 6 to the praise.
        Assert.Equal(prise + 2 * house.HouseData.CurHouseConf.haoping, SuperMarketMgr.Instance.mPrise);
        // bubbleReward turns false once there is nothing left to collect.
        Assert.False(house.bubbleReward);
    }

    [Fact]
    public void AHiredRobotRestocksAnEmptyShelfFromTheStorehouse()
    {
        EngineLoop.LoadScene("Main");
        // Waits until the market exists and some of good 1001 is in storage.
        Run(3f, () => SuperMarket.Instance != null && StoreHouseManager.IsHaveStorage(MarketConfManager.instance.GetGoodDataById(1001)));
        MarketGoodConf cola = MarketConfManager.instance.GetGoodDataById(1001);
        Assert.True(StoreHouseManager.IsHaveStorage(cola));
        // No robot exists before it is hired.
        Assert.Null(GameObject.FindObjectOfType(typeof(MarketNpcRobot)));

        // A hire lasting a day from now; raising the buy notification is what spawns the robot.
        SuperMarketMgr.Instance.RobotEndTime = SVTime.CurrentUnix() + 86400;
        MarketNotifications.RaiseBuyRobot();
        Assert.NotNull(GameObject.FindObjectOfType(typeof(MarketNpcRobot)));
        // Up to 30 s of frames for the robot to put the good on some shelf.
        Run(30f, () => SuperMarketMgr.Instance.shelfDatas.Exists(v => v.cur_goodId == cola.id));

        MarketShelfData shelf = SuperMarketMgr.Instance.shelfDatas.Find(v => v.cur_goodId == cola.id);
        Assert.NotNull(shelf);
        Assert.Equal(MarketShelfState.OnSell, shelf.state);
        Assert.True(SuperMarketMgr.GetGoodData2ShelfData(cola.id, shelf.id).remainNum > 0);
    }

    [Fact]
    public void AShelfIsRestockedFromStorageAndANewGoodIsLicensedInTheRestockPanel()
    {
        EngineLoop.LoadScene("Main");
        Run(3f, () => SuperMarket.Instance != null && StoreHouseManager.IsHaveStorage(MarketConfManager.instance.GetGoodDataById(1001)));
        SuperMarketMgr.Instance.mPrise = 50;
        const string shelfPath = "UI Root/Dialogs/Market_LV_1/Shelves/Shelf1";
        GameObject.Find(shelfPath).SendMessage("OnClick");
        GameObject.Find(shelfPath + "/Pos/MarketShelfOpreration(Clone)/Restock").SendMessage("OnClick");
        Run(0.2f);
        Assert.NotNull(MarketRestockPanel.Instance);

        // Cola's restock button moves everything stored of 1001 onto shelf 1, so 10 units arrive
        // and the storage is left empty.
        GameObject.Find("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)cola/btn_TiHuo_cola").SendMessage("OnClick");
        MarketShelfData shelf = SuperMarketMgr.Instance.shelfDatas.Find(v => v.id == 1);
        Assert.Equal(1001, shelf.cur_goodId);
        Assert.Equal(MarketShelfState.OnSell, shelf.state);
        Assert.Equal(10, SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum);
        Assert.False(StoreHouseManager.IsHaveStorage(MarketConfManager.instance.GetGoodDataById(1001)));

        GameObject.Find(shelfPath).SendMessage("OnClick");
        GameObject.Find(shelfPath + "/Pos/MarketShelfOpreration(Clone)/Restock").SendMessage("OnClick");
        Run(0.2f);
        MarketGoodConf juice = MarketConfManager.instance.GetGoodDataById(1002);
        // Tops the coins up to exactly authorizeCoin + 5, whatever was held. For example, holding
        // 37 with a price of 100 adds 68 to reach 105, so 5 remain after the licence is bought.
        InventoryHelper.Currency.Add("coin", juice.authorizeCoin - InventoryHelper.Currency.GetCount("coin") + 5, "test");
        GameObject.Find("UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)juice/btn_ShouQuan_juice").SendMessage("OnClick");

        Assert.Equal(5, InventoryHelper.Currency.GetCount("coin"));
        Assert.True(SuperMarketMgr.Instance.isGoodsAuthorize(1002));
        // Licensing the good also puts some juice into storage.
        Assert.True(StoreHouseManager.IsHaveStorage(juice));
    }

    [Fact]
    public void AHotSellRunsForTheShelfLevelsTimeAndCallsTheShoppersToIt()
    {
        StockShelf(1, 1, 1001, 10);
        EngineLoop.LoadScene("Main");
        // Waits until shoppers exist, then gives them half a second to settle before the hot sell
        // starts.
        Run(3f, () => SuperMarket.Instance != null && SuperMarket.Instance.buyersPool.Count > 0);
        Run(0.5f);
        StockShelf(2, 2, 2001, 10);
        const string shelfPath = "UI Root/Dialogs/Market_LV_1/Shelves/Shelf1";
        GameObject.Find(shelfPath).SendMessage("OnClick");
        GameObject.Find(shelfPath + "/Pos/MarketShelfOpreration(Clone)/HotSell").SendMessage("OnClick");
        MarketHotSellItem item = (MarketHotSellItem)GameObject.FindObjectOfType(typeof(MarketHotSellItem));
        Assert.NotNull(item);

        item.SendMessage("OnClick");
        MarketShelf shelf = SuperMarket.Instance.shelfList.Find(v => v.shelfId == 1);
        Assert.Equal(MarketShelfState.HotSell, shelf.ShelfState());
        Assert.True(shelf.shelfOffer.hotSellEndTime > SVTime.CurrentUnix());
        // Starting the hot sell sends at least one shopper toward this shelf.
        Assert.Contains(SuperMarket.Instance.buyersPool, b => b.targetShelf == shelf);

        // ShelfState compares hotSellEndTime with the current time, so once that time has passed
        // the shelf reads OnSell without running a frame.
        shelf.shelfOffer.hotSellEndTime = SVTime.CurrentUnix() - 1;
        Assert.Equal(MarketShelfState.OnSell, shelf.ShelfState());
    }

    [Fact]
    public void AnExpansionReplacesTheMarketWithTheNextLevel()
    {
        StockShelf(1, 1, 1001, 10);
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        Assert.Equal(MarketLevel.Market_LV_1, SuperMarket.Instance.marketLevel);

        // Raising the level-up for the current level replaces the level-1 market with level 2
        // within the two seconds of frames.
        MarketNotifications.RaiseMarketLevelUp(SuperMarket.Instance.marketLevel);
        Run(2f);

        Assert.Equal(MarketLevel.Market_LV_2, SuperMarket.Instance.marketLevel);
        Assert.Equal(MarketLevel.Market_LV_2, SuperMarketMgr.Instance.mMarketLevel);
        // The level-1 dialog is gone, but shelf 1 keeps good 1001 through the swap.
        Assert.Null(GameObject.Find("UI Root/Dialogs/Market_LV_1"));
        Assert.Equal(1001, SuperMarket.Instance.shelfList.Find(v => v.shelfId == 1).shelfOffer.cur_goodId);
    }

    [Fact]
    public void SalesMadeWhileInTheBackgroundArePaidOnResume()
    {
        StockShelf(1, 1, 1001, 10);
        EngineLoop.LoadScene("Main");
        Run(3f, () => SuperMarket.Instance != null);
        // Income is zeroed after loading, so only sales made in the background count.
        SuperMarketMgr.Instance.mTodayIncome = 0;
        int left = SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum;

        EngineLoop.Pause(true);
        // Pausing records mPauseTime; pushing it an hour back makes the resume settle an hour of
        // sales.
        Assert.True(SuperMarketMgr.Instance.mPauseTime > 0);
        SuperMarketMgr.Instance.mPauseTime -= 3600;
        EngineLoop.Pause(false);

        // The resume settles the sales and sets mPauseTime back to 0.
        Assert.Equal(0, SuperMarketMgr.Instance.mPauseTime);
        int sold = left - SuperMarketMgr.GetGoodData2ShelfData(1001, 1).remainNum;
        Assert.True(sold > 0);
        Assert.True(SuperMarketMgr.Instance.mTodayIncome >= sold * MarketConfManager.instance.GetGoodDataById(1001).sellPrice);
    }
}
