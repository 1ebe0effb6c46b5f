/*
 * Plays the shop, house and market-expansion features through their panels, with a local game
 * server answering requests, and checks levels, coins, quest states and rails after each step.
 * Each test starts with a fresh save directory, an emptied SuperMarketMgr at praise 6350, no
 * coins, and CustomRequest pointed at the server. Dispose stops the server and clears the static
 * flags. OpenMarket loads the Main scene and returns the first shop once the shops manager has
 * built it. Tap here only sends OnClick, so a test runs frames itself before looking at anything
 * the click starts later. Checks made straight after a Tap see only what the click did at once.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ShopJobsTests : IDisposable
{
    /// <summary>
    /// A save folder for each instance, removed with everything in it by Dispose.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "shop-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Started in the constructor and stopped in Dispose, so every request a test makes goes to its
    /// own server.
    /// </summary>
    readonly GameServer.Server server;
    const string Panel = "UI Root/Dialogs/MarketJzUpGradePanel";
    const string ShopRow = Panel + "/Scroll/Grid/MarketShopUpGradeItem(Clone)";

    public ShopJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        SuperMarketMgr mgr = SuperMarketMgr.Instance;
        mgr.mMarketLevel = MarketLevel.Market_LV_1;
        // Shelf, shop and house data are cleared, so every shop starts locked and every house
        // unbuilt.
        mgr.shelfDatas.Clear();
        mgr.shelfGoodsDatas.Clear();
        mgr.shopDatas.Clear();
        mgr.houseDatas.Clear();
        mgr.mPrise = 6350; // prise level 7: shops and houses open
        MarketHud.isVisitMode = false;
        MarketHud.upgrade = false;
        server = GameServer.Server.Start();
        // Sends the game's requests to the local server's address.
        CustomRequest.ip = server.HttpUrl;
        // The whole balance is removed, so each test adds exactly what it means to spend and can
        // then assert 0.
        InventoryHelper.Currency.Remove("coin", InventoryHelper.Currency.GetCount("coin"));
    }

    public void Dispose()
    {
        TutorialDone.Apply();
        server.Stop();
        EngineLoop.Reset();
        SuperMarketMgr.Instance.mMarketLevel = MarketLevel.Market_LV_1;
        SuperMarketMgr.Instance.mPrise = 0;
        MarketHud.upgrade = false;
        // A test below quits; a new process starts with it clear.
        MarketHudTween.isQuitting = false;
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Advances the engine in fixed 0.1 s frames, about seconds × 10 of them. After each frame it
    /// sleeps 5 ms of real time, so work outside the frame loop, such as the server's replies, has
    /// time to land. It returns early once until holds, checked after every frame. A wait that
    /// never comes true simply runs out, and the test's next assert reports it.
    /// </summary>
    static void Run(float seconds, Func<bool> until = null)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            EngineLoop.Frame(0.1f);
            System.Threading.Thread.Sleep(5);
            if (until != null && until()) return;
        }
    }

    /// <summary>
    /// No frames run here, unlike in an on-screen click; any effect that takes time shows only
    /// after a Run.
    /// </summary>
    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.NotNull(go);
        go.SendMessage("OnClick");
    }

    static int Coins { get { return InventoryHelper.Currency.GetCount("coin"); } }

    static MarketShopControl OpenMarket()
    {
        EngineLoop.LoadScene("Main");
        // This wait ends as soon as the shops manager exists and has shops; the extra 0.5 s lets
        // the scene settle before the first shop is returned.
        Run(2f, () => MarketShopsManager.Instance != null && MarketShopsManager.Instance.MarketShops.Length > 0);
        Run(0.5f);
        return MarketShopsManager.Instance.MarketShops[0];
    }

    [Fact]
    public void AShopIsUnlockedFromItsPanelAndItsBubbleCollectsItsOutput()
    {
        MarketShopControl shop = OpenMarket();
        // Tapping a shop opens the building panel with a row for that shop.
        Tap("UI Root/Dialogs/Market_LV_1/Shops/Shop1");
        Run(0.2f);
        // Coins added while the panel is open show in its Coin label, so the label follows the
        // balance.
        InventoryHelper.Currency.Add("coin", 300, "test");
        Assert.Equal("300", GameObject.Find(Panel + "/Coin").GetComponent<UILabel>().text);
        // The unlock takes all 300 coins. Its result arrives over frames, so the test waits for
        // state 1.
        Tap(ShopRow + "/unlock_Breakfast");
        Run(5f, () => shop.ShopData.state == 1);
        Assert.Equal(1, shop.ShopData.curLevel);
        Assert.Equal(1, shop.ShopData.state);
        Assert.Equal(0, Coins);

        // Moving the output start back by one output period makes the output due now, which raises
        // the bubble.
        shop.ShopData.outputStartTime = SVTime.ServerTimeUnix() - shop.ShopData.CurShopConf.outputTime;
        Run(10f, () => shop.GetComponentInChildren<MarketShopBubble>() != null);
        MarketShopBubble bubble = shop.GetComponentInChildren<MarketShopBubble>();
        Assert.NotNull(bubble);
        // Collecting pays the shop conf's currency into the empty balance and clears both the
        // bubble and bubbleReward.
        bubble.SendMessage("OnClick");
        Run(10f, () => Coins > 0);

        Assert.Equal(shop.ShopData.CurShopConf.currency, Coins);
        Assert.False(shop.bubbleReward);
        Assert.Null(shop.GetComponentInChildren<MarketShopBubble>());
    }

    [Fact]
    public void TheShopsQuestWaitsOffRailsForPraiseLevelSevenThenItsShopUnlocksFree()
    {
        // The quest is Ready, but at praise 0 it doesn't start.
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_Shops").runtimeState = ProtoQuestState.Ready;
        SuperMarketMgr.Instance.mPrise = 0;
        MarketShopControl shop = OpenMarket();
        Assert.False(FTUEManager.IsOnRails());
        // Raising praise to 6350 starts the quest within the next frames, puts the player on rails
        // and shows its toaster.
        SuperMarketMgr.Instance.mPrise = 6350;
        Run(0.3f);
        Assert.True(FTUEManager.IsOnRails());
        Assert.Equal("Unlock a shop: shops earn coins", GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);
        Tap("UI Root/Dialogs/Market_LV_1/Shops/Shop1");
        Run(0.2f);
        // While the quest runs the unlock costs nothing, which is why it succeeds with the zero
        // balance the constructor left.
        Assert.Equal("Free unlock", GameObject.Find(ShopRow + "/Cost").GetComponent<UILabel>().text);
        Tap(ShopRow + "/unlock_Breakfast");
        Run(5f, () => shop.ShopData.state == 1);
        Assert.Equal(1, shop.ShopData.curLevel);
        // Unlocking completes the quest and takes the player off the rails.
        Assert.True(MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_Shops"));
        Assert.False(FTUEManager.IsOnRails());
    }

    [Fact]
    public void ResearchCollectedAtPraiseLevelSevenRunsTheFactoryQuestUntilTheFactoryOpens()
    {
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_Factory_01").runtimeState = ProtoQuestState.Ready;
        MarketShopControl shop = OpenMarket();
        // The shop is set unlocked by hand rather than through its panel.
        shop.ShopData.curLevel = 1;
        shop.ShopData.state = 1;
        // Two hours' output: research points all but surely among it.
        shop.ShopData.outputStartTime = 0;
        Run(10f, () => shop.GetComponentInChildren<MarketShopBubble>() != null);
        Assert.False(FTUEManager.IsOnRails());
        // Collecting the bubble starts the factory quest; tapping the factory then completes it.
        shop.GetComponentInChildren<MarketShopBubble>().SendMessage("OnClick");
        Run(0.2f);
        Assert.True(FTUEManager.IsOnRails());
        Tap("UI Root/Dialogs/Market_LV_1/Factory");
        Run(0.2f);
        Assert.True(MarketGuideManager.IsFactoryComplete());
        Assert.False(FTUEManager.IsOnRails());
    }

    [Fact]
    public void ResearchPointsCollectedFromAShopAreLoggedWithThePlayersResearchTotal()
    {
        MarketShopControl shop = OpenMarket();
        shop.ShopData.curLevel = 1;
        shop.ShopData.state = 1;
        // Two hours of output: research points all but surely among it.
        shop.ShopData.outputStartTime = SVTime.ServerTimeUnix() - 7200;
        // YJ_A is set to exactly 7, so the total the log should carry is known.
        InventoryHelper.Currency.Remove("YJ_A", InventoryHelper.Currency.GetCount("YJ_A"));
        InventoryHelper.Currency.Add("YJ_A", 7, "test");
        Run(10f, () => shop.GetComponentInChildren<MarketShopBubble>() != null);
        // The event count before the collect, so that only events logged after it are searched.
        int events = com.games.gp.sdks.applog.AppLog.Events.Count;

        shop.GetComponentInChildren<MarketShopBubble>().SendMessage("OnClick");
        Run(10f, () => shop.GetComponentInChildren<MarketShopBubble>() == null);
        // GetRange takes the events from that index to the end; one of them must be a "gain" whose
        // value carries researchTotal as "7".
        Assert.Contains(com.games.gp.sdks.applog.AppLog.Events.GetRange(events, com.games.gp.sdks.applog.AppLog.Events.Count - events),
            e => e.Key == "gain" && e.Value.Contains("\"researchTotal\":\"7\""));
    }

    [Fact]
    public void AShopUpgradeThenAStarUpEachCostTheirLevelsPriceAlsoWhileALaterQuestWaits()
    {
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState = ProtoQuestState.Ready;
        MarketShopControl shop = OpenMarket();
        // The quest runs throughout, and every paid step below must still charge its price.
        Assert.True(MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_StarNpc"));
        shop.ShopData.curLevel = 1;
        Tap("UI Root/Dialogs/Market_LV_1/Shops/Shop1");
        Run(0.2f);
        // With no coins the upgrade is refused at once, and the level stays 1.
        Tap(ShopRow + "/upGrade_Breakfast");
        Assert.Equal(1, shop.ShopData.curLevel);

        InventoryHelper.Currency.Add("coin", 800, "test");
        // 800 coins buy level 2, which has no further upgrade button.
        Tap(ShopRow + "/upGrade_Breakfast");
        Assert.Equal(2, shop.ShopData.curLevel);
        Assert.Null(GameObject.Find(ShopRow + "/upGrade_Breakfast"));

        InventoryHelper.Currency.Add("coin", 2000, "test");
        // The star-up takes the 2000 coins and rebuilds the panel, so the test waits for the row
        // to exist again. The result is level 3, star 2, 0 coins and the second building model
        // shown.
        Tap(ShopRow + "/improve_Breakfast");
        Run(5f, () => GameObject.Find(ShopRow) != null);
        Assert.Equal(3, shop.ShopData.curLevel);
        Assert.Equal(2, shop.ShopData.CurShopConf.star);
        Assert.Equal(0, Coins);
        Assert.True(shop.build_lv_2.activeSelf);
    }

    [Fact]
    public void AHouseIsBuiltFromTheBuildingPanelForItsPrice()
    {
        OpenMarket();
        MarketHouseControl house = MarketHousesManager.Instance.GetMarketHouses()[0];
        Tap("UI Root/Dialogs/Market_LV_1/Houses/House1");
        Run(0.2f);
        const string row = Panel + "/Scroll/Grid/MarketHouseUpGradeItem(Clone)/UpGrade";
        // With no coins the build is refused, and the level stays 0.
        Tap(row);
        Assert.Equal(0, house.HouseData.level);

        InventoryHelper.Currency.Add("coin", 200, "test");
        // 200 coins build the house, leaving level 1, state 1 and nothing in the balance.
        Tap(row);
        Assert.Equal(1, house.HouseData.level);
        Assert.Equal(0, Coins);
        Assert.Equal(1, house.HouseData.state);
    }

    [Fact]
    public void TheFirstHouseTapRunsTheHouseQuestAcrossARestartUntilTheHouseIsBuilt()
    {
        const string quest = "QST_FTUE_SuperMarket_House";
        SVQuestManager.Instance.GetQuest(quest).runtimeState = ProtoQuestState.Ready;
        OpenMarket();
        Assert.False(FTUEManager.IsOnRails());
        // The first tap on the house starts the quest and the rails.
        Tap("UI Root/Dialogs/Market_LV_1/Houses/House1");
        Run(0.2f);
        Assert.True(FTUEManager.IsOnRails());

        // A new start knows the running quest from the save only.
        EngineLoop.Quit();
        EngineLoop.Reset();
        // The in-memory state goes back to Ready, so only the saved quest can tell the new start
        // that it is running.
        SVQuestManager.Instance.GetQuest(quest).runtimeState = ProtoQuestState.Ready;
        OpenMarket();
        // After the restart the quest reads Start again, the rails are back and its text is shown.
        Assert.Equal(ProtoQuestState.Start, SVQuestManager.Instance.GetQuest(quest).runtimeState);
        Assert.True(FTUEManager.IsOnRails());
        Assert.Equal("Build the house: houses earn coins too", GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);
        Tap("UI Root/Dialogs/Market_LV_1/Houses/House1");
        Run(0.2f);
        // The running quest is not started again (by the tap, then by the panel's House tab): its text shows once.
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(InfoToaster)));
        // Shoppers come while it waits.
        Run(5f, () => SuperMarket.Instance.buyersPool.Count > 0);
        Assert.NotEmpty(SuperMarket.Instance.buyersPool);
        // The quest's build is free.
        int coins = Coins;
        // Coins may rise from the shoppers' purchases but must not fall.
        Tap(Panel + "/Scroll/Grid/MarketHouseUpGradeItem(Clone)/UpGrade");
        Run(0.2f);
        Assert.True(Coins >= coins);
        Assert.True(MarketGuideManager.IsQuestCompleted(quest));
        Assert.False(FTUEManager.IsOnRails());
    }

    [Fact]
    public void TheMarketIsExpandedFromTheBuildPanelAndTheGiftBuildsItsNewShelf()
    {
        SuperMarketMgr.Instance.mPrise = 350;
        OpenMarket();
        const string expand = "UI Root/Dialogs/MarketBuildPanel/Expand/Scroll/Grid/MarketExpandItem(Clone)/Unlocked/Expand";
        Tap("UI Root/HUD/MarketHud/Build");
        Run(0.2f);
        Tap("UI Root/Dialogs/MarketBuildPanel/Titles/Expand");
        Run(0.2f);
        // With no coins the expansion is refused, and the market stays on its first level.
        Tap(expand);
        Assert.Equal(MarketLevel.Market_LV_1, SuperMarket.Instance.marketLevel);

        InventoryHelper.Currency.Add("coin", 5000, "test");
        Tap(expand);
        // The expansion reloads the market; the null check covers frames in which no SuperMarket
        // instance exists.
        Run(2f, () => SuperMarket.Instance != null && SuperMarket.Instance.marketLevel == MarketLevel.Market_LV_2);
        Assert.Equal(MarketLevel.Market_LV_2, SuperMarketMgr.Instance.mMarketLevel);
        // The expansion costs the whole 5000 and closes the build panel; the new level's third
        // shelf isn't built yet.
        Assert.Equal(0, Coins);
        Assert.Null(GameObject.Find("UI Root/Dialogs/MarketBuildPanel"));
        Assert.Null(GameObject.Find("UI Root/Dialogs/Market_LV_2/Shelves/Shelf3"));

        // Tapping the level's third gift builds shelf 3 and adds it to the market's shelf list.
        Tap("UI Root/Dialogs/Market_LV_2/Liyi/Gift3");
        Run(1f, () => GameObject.Find("UI Root/Dialogs/Market_LV_2/Shelves/Shelf3") != null);
        Assert.NotNull(GameObject.Find("UI Root/Dialogs/Market_LV_2/Shelves/Shelf3"));
        Assert.Contains(SuperMarket.Instance.shelfList, v => v.shelfId == 3);
    }
}
