/*
 * Exercises celebrity visits and their panel, the storehouse's stock orders, storage and
 * expansion, and the camera's pinch and drag, all in the Main scene. LoadMarket seeds one shelf
 * selling good 1001 with a chosen number of units and waits for the market and the celebrity
 * manager. The other helpers build on it to bring a celebrity in, open the celebrity panel or open
 * a stock order. The constructor clears the static celebrity and storehouse state and the
 * manager's shelves, praise and energy. Dispose resets the engine before disposing the test's own
 * server. Coins and keys are set by removing the whole balance and adding an exact amount, so
 * asserts can check prices to the unit.
 */
using static EngineFrames;
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class StarAndStorageJobsTests : IDisposable
{
    /// <summary>
    /// A save folder for each instance, deleted with everything in it by Dispose.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "star-tests-" + Guid.NewGuid().ToString("N"));
    // The login's socket goes to a server of the test's own, which holds no cloud save: the start uploads
    // its save, and the record the login then gets reloads the game in the middle of the test (the open
    // storehouse panel's orders are then no longer the manager's).
    OwnServer own;

    public StarAndStorageJobsTests()
    {
        Directory.CreateDirectory(dir);
        own = new OwnServer();
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        SuperMarketMgr mgr = SuperMarketMgr.Instance;
        mgr.shelfDatas.Clear();
        mgr.shelfGoodsDatas.Clear();
        mgr.mPrise = 0;
        mgr.mEnergy = 0;
        // The cooldown and the visit record are static, so they are cleared for each test.
        // coolDown2Time stays 0 until a visit ends, which the visit tests wait on.
        MarketStarNpcManager.coolDown2Time = 0;
        MarketStarNpcManager.NpcRecord.Clear();
        // The stock and storage lists are static, so they are emptied here; otherwise an order or
        // a unit from an earlier test would show up.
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


    static void LoadMarket(int cola)
    {
        // The shelf and its goods are added before the scene loads, so the market builds shelf 1
        // already on sale. The goods row gets cola as both its total and its remaining units, so 0
        // means the good is sold out.
        MarketShelfData shelf = new MarketShelfData(1, 1);
        shelf.cur_goodId = 1001;
        shelf.state = MarketShelfState.OnSell;
        SuperMarketMgr.Instance.shelfDatas.Add(shelf);
        SuperMarketMgr.Instance.shelfGoodsDatas.Add(new MarketShelfGoodData { id = 1001, shelfId = 1, authorize = true, totalNum = cola, remainNum = cola });
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null && MarketStarNpcManager.instance != null);
    }

    /// <summary>An unlocked celebrity whose countdown has run out walks in (its good on a shelf with cola units).</summary>
    static MarketStarNpcTaskItem CelebrityComes(int cola)
    {
        LoadMarket(cola);
        SuperMarketMgr.AddPrise(1000, true);
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState = ProtoQuestState.Complete;
        // Unlocking celebrity 1 puts a waiting task on its list. Setting leftSeconds to 0 ends the
        // countdown, and the buyer appears within a second.
        MarketStarNpcManager.instance.setNpcUnlock(1);
        Run(3f, () => MarketStarNpcManager.instance.taskList.taskList.Count > 0);
        MarketStarNpcTaskItem task = MarketStarNpcManager.instance.taskList.taskList[0];
        Assert.Equal(StarNpcTaskState.Wait, task.TaskState);
        task.leftSeconds = 0;
        Run(1f, () => MarketStarNpcBuyer.instance != null);
        Assert.NotNull(MarketStarNpcBuyer.instance);
        Run(1f);
        return task;
    }

    /// <summary>The line in the celebrity's speech bubble.</summary>
    static string StarSays()
    {
        return MarketStarNpcBuyer.instance.transform.Find("Bubble/Desc").GetComponent<UILabel>().text;
    }

    [Fact]
    public void AnUnlockedCelebrityVisitsWithFansBuysAndPays()
    {
        MarketStarNpcTaskItem task = CelebrityComes(10);
        // The celebrity brings as many fans as its conf's starFanCount, and they are all counted
        // as star NPCs.
        Assert.Equal(task.npcConfig.starFanCount, MarketStarNpcManager.instance.GetStarNpcs().Count);
        Assert.Equal("Great products today!", StarSays());
        int prise = SuperMarketMgr.Instance.mPrise;

        Run(60f, () => task.TaskState == StarNpcTaskState.DoneSuccess);
        Assert.Equal(StarNpcTaskState.DoneSuccess, task.TaskState);
        // Praise rises by at least the conf's addHeartValue; "at least" leaves room for other
        // praise gained while the visit ran.
        Assert.True(SuperMarketMgr.Instance.mPrise >= prise + task.npcConfig.addHeartValue);
        Assert.Equal("Lovely shop, I'll be back!", StarSays());
        // The visit is over once coolDown2Time is set. By then the buyer and the fans are gone and
        // the cooldown has begun.
        Run(60f, () => MarketStarNpcManager.coolDown2Time != 0);
        Assert.True(MarketStarNpcBuyer.instance == null);
        Assert.Empty(MarketStarNpcManager.instance.GetStarNpcs());
        Assert.True(MarketStarNpcManager.isCoolingDown);
    }

    [Fact]
    public void ACelebrityWhoseGoodIsSoldOutLeavesAndTheVisitFails()
    {
        // With 0 units on the shelf the celebrity finds nothing and says so at once.
        MarketStarNpcTaskItem task = CelebrityComes(0);
        int prise = SuperMarketMgr.Instance.mPrise;
        Assert.Equal("Nothing I wanted...", StarSays());

        Run(60f, () => MarketStarNpcManager.coolDown2Time != 0);
        // The failed visit adds no praise at all.
        Assert.Equal(StarNpcTaskState.DoneFail, task.TaskState);
        Assert.Equal(prise, SuperMarketMgr.Instance.mPrise);
        Assert.True(MarketStarNpcBuyer.instance == null);
    }

    static GameObject OpenStarPanel()
    {
        LoadMarket(10);
        Run(1f);   // the market's start has moved the HUD aside and back
        // From praise level 3 the HUD's button calls for a look until the panel has been opened.
        MarketTools.ViewStarNpc = false;
        // With the seen flag cleared and praise still below level 3, the alert is off.
        Assert.Null(GameObject.Find("StarNpc/Alert"));
        SuperMarketMgr.AddPrise(500, true);   // level 3, below the limited gift's level 4 (750), whose pop-up would bring the HUD back
        Assert.True(GameObject.Find("StarNpc/Alert") != null);
        // Opening the panel clears the alert, and the panel is returned to the caller.
        GameObject.Find("StarNpc").SendMessage("OnClick");
        Run(0.3f);
        Assert.Null(GameObject.Find("StarNpc/Alert"));
        return GameObject.Find("MarketStarNpcPanel");
    }

    [Fact]
    public void ACelebrityIsUnlockedThenUpgradedFromItsPanelCell()
    {
        GameObject panel = OpenStarPanel();
        Assert.NotNull(panel);
        InventoryHelper.Currency.Remove("coin", InventoryHelper.Currency.GetCount("coin"));
        InventoryHelper.Currency.Add("coin", 1500, "test");
        MarketStarNpcConf conf = MarketConfManager.instance.marketStarNpcs[1];

        // Unlocking costs 500 (1500 → 1000) and replaces the cell's unlock button with Upgrade.
        GameObject.Find("Cell(Clone)/Unlock").SendMessage("OnClick");
        Assert.True(MarketStarNpcManager.instance.isNpcUnlocked(1));
        Assert.Equal(1000, InventoryHelper.Currency.GetCount("coin"));
        Assert.True(GameObject.Find("Cell(Clone)/Upgrade").activeSelf);
        // The unlock notice is on screen over the panel, while the HUD's buttons are aside.
        Run(1f);
        // HudHome and HudAside mark the two positions: the unlock notice sits at home while the
        // celebrity button is moved aside.
        Assert.Equal(GameObject.Find("UI Root/HudHome").transform.position, GameObject.Find("UI Root/HUD/MarketHud/StarNpcUnlock").transform.position);
        Assert.Equal(GameObject.Find("UI Root/HudAside").transform.position, GameObject.Find("UI Root/HUD/MarketHud/StarNpc").transform.position);

        // Upgrading costs another 500 (1000 → 500) and gives the first xp amount in the conf's
        // upgrade list.
        GameObject.Find("Cell(Clone)/Upgrade").SendMessage("OnClick");
        Assert.Equal(500, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal(conf.upgradeGiveXpConfig[0], MarketStarNpcManager.instance.getNpcXp(1));
    }

    [Fact]
    public void FromPraiseLevelThreeTheCelebrityQuestsOpenThePanelThenUnlockACelebrity()
    {
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState = ProtoQuestState.Ready;
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc_1").runtimeState = ProtoQuestState.Ready;
        LoadMarket(10);
        Run(0.5f);
        Assert.False(FTUEManager.IsOnRails());
        // 1000 praise reaches level 3, which starts the first quest and the rails.
        SuperMarketMgr.AddPrise(1000, true);
        Run(0.3f);
        Assert.True(FTUEManager.IsOnRails());
        // Opening the panel completes the first quest and starts the second.
        GameObject.Find("StarNpc").SendMessage("OnClick");
        Run(0.3f);
        Assert.True(SVQuestManager.isQuestCompleted("QST_FTUE_SuperMarket_StarNpc"));
        Assert.Equal(ProtoQuestState.Start, SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc_1").runtimeState);

        // With no coins, the quest's unlock is free.
        InventoryHelper.Currency.Remove("coin", InventoryHelper.Currency.GetCount("coin"));
        GameObject.Find("Cell(Clone)/Unlock").SendMessage("OnClick");
        Run(0.3f);
        // The free unlock completes the second quest and ends the rails.
        Assert.True(SVQuestManager.isQuestCompleted("QST_FTUE_SuperMarket_StarNpc_1"));
        Assert.False(FTUEManager.IsOnRails());
    }

    [Fact]
    public void UnlockingACelebrityWithoutTheCoinsChangesNothing()
    {
        OpenStarPanel();
        InventoryHelper.Currency.Remove("coin", InventoryHelper.Currency.GetCount("coin"));
        // 499 is one short of the 500 unlock price that the unlock test charges.
        InventoryHelper.Currency.Add("coin", 499, "test");

        GameObject.Find("Cell(Clone)/Unlock").SendMessage("OnClick");
        Assert.False(MarketStarNpcManager.instance.isNpcUnlocked(1));
        Assert.Equal(499, InventoryHelper.Currency.GetCount("coin"));
    }

    static StoreHouseManager.StockProgress OpenStockOrder()
    {
        LoadMarket(10);
        // Orders good 1002 as a new stock order and opens the stock panel; that order is the first
        // and only entry in the stock list.
        StoreHouseManager.RaiseStockGoods(MarketConfManager.instance.GetGoodDataById(1002));
        StoreHouseManager.ShowStoreHouseStockPanel();
        Run(0.3f);
        return StoreHouseManager.StoreHouseStockList[0];
    }

    [Fact]
    public void KeysSpeedUpAStockOrderToItsEnd()
    {
        StoreHouseManager.StockProgress order = OpenStockOrder();
        InventoryHelper.Currency.Add("key", 100, "test");
        int keys = InventoryHelper.Currency.GetCount("key");
        StoreHousePanelCell_Stock cell = GameObject.FindObjectOfType<StoreHousePanelCell_Stock>();
        // The cell shows the speed-up's key price, which must be above 0 for the charge below to
        // be visible.
        int cost = int.Parse(cell.SpUpText.text);
        Assert.True(cost > 0);

        // The speed-up button opens a confirm dialog, and its second button confirms.
        cell.transform.Find("haveItem/anniu").SendMessage("OnClick");
        GameObject.FindObjectOfType<SVGenericMultifunctionDialog>().buttons[1].SendMessage("OnClick");
        // Exactly that price is taken and the order's time is up at once; after 0.5 s of frames
        // the order has left the stock list.
        Assert.Equal(keys - cost, InventoryHelper.Currency.GetCount("key"));
        Assert.True(order.StockEndLeftSec <= 0);
        Run(0.5f);
        Assert.Empty(StoreHouseManager.StoreHouseStockList);
        // The open panel's storage list shows the good that has just arrived.
        Assert.Contains(GameObject.FindObjectOfType<GridItemCreator_StoreHouseStorage>().itemList, c => c.m_param.GoodsId == 1002);
    }

    [Fact]
    public void AnOrderThatEndsWhileItsSpeedUpIsConfirmedCostsNothing()
    {
        StoreHouseManager.StockProgress order = OpenStockOrder();
        InventoryHelper.Currency.Add("key", 100, "test");
        int keys = InventoryHelper.Currency.GetCount("key");
        GameObject.FindObjectOfType<StoreHousePanelCell_Stock>().transform.Find("haveItem/anniu").SendMessage("OnClick");
        // The dialog is still open when the order's time runs out. The frames finish the order,
        // and confirming afterwards takes no keys.
        order.StockEndLeftSec = 0;
        Run(0.5f);
        Assert.Empty(StoreHouseManager.StoreHouseStockList);
        GameObject.FindObjectOfType<SVGenericMultifunctionDialog>().buttons[1].SendMessage("OnClick");
        Assert.Equal(keys, InventoryHelper.Currency.GetCount("key"));
    }

    [Fact]
    public void WithoutKeysOrAnAdShownAStockOrderKeepsItsTimeAlsoWhileALaterQuestWaits()
    {
        // At praise 350 the waiting celebrity quest is running while the order is open.
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState = ProtoQuestState.Ready;
        SuperMarketMgr.Instance.mPrise = 350;
        StoreHouseManager.StockProgress order = OpenStockOrder();
        Assert.True(MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_StarNpc"));
        InventoryHelper.Currency.Remove("key", InventoryHelper.Currency.GetCount("key"));
        long end = order.StockEndDateTime;
        StoreHousePanelCell_Stock cell = GameObject.FindObjectOfType<StoreHousePanelCell_Stock>();

        // Both the confirm and the video button are tried; neither moves the order's end time, and
        // it stays the only order.
        cell.transform.Find("haveItem/anniu").SendMessage("OnClick");
        GameObject.FindObjectOfType<SVGenericMultifunctionDialog>().buttons[1].SendMessage("OnClick");
        cell.transform.Find("haveItem/Video").SendMessage("OnClick");
        Run(0.5f);
        Assert.Equal(end, order.StockEndDateTime);
        Assert.Single(StoreHouseManager.StoreHouseStockList);
    }

    [Fact]
    public void AnOrderThatEndedWhileTheGameWasClosedArrivesAtTheStart()
    {
        // A new start (no market has opened yet); the order, its time over, is in the storehouse as the
        // save has just brought it.
        SuperMarket.Instance = null;
        EngineLoop.LoadScene("Main");
        Run(1f, () => SVEntityChunkManager.AllEntitiesLoaded);
        MarketGoodConf juice = MarketConfManager.instance.GetGoodDataById(1002);
        StoreHouseManager.RaiseStockGoods(juice);
        // -60 puts the order's end a minute in the past.
        StoreHouseManager.StoreHouseStockList[0].StockEndLeftSec = -60;
        // Standard error is captured during the wait and always restored in finally, so the log
        // can be searched for an exception text even if the wait throws.
        TextWriter err = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try { Run(1f, () => StoreHouseManager.HaveStorageCount(juice) > 0); }
        finally { Console.SetError(err); }
        // The whole order, StockCount units, arrives in storage.
        Assert.Equal(StoreHouseManager.StockCount, StoreHouseManager.HaveStorageCount(juice));
        Assert.DoesNotContain("exception", log.ToString());
    }

    [Fact]
    public void StoredUnitsAreBrowsedAndSomeDiscarded()
    {
        LoadMarket(10);
        // The test waits for the storage list to fill, then takes good 1001's entry.
        Run(1f, () => StoreHouseManager.StoreHouseStorageList.Count > 0);
        StoreHouseManager.StoreHouseGoods cola = StoreHouseManager.StoreHouseStorageList.Find(v => v.GoodsId == 1001);
        int units = cola.GoodsCount;
        int total = StoreHouseManager.TotalItemCount;
        // The panel opens on that good. Its menu cell shows the selection effect, and the count
        // label reads the total over the level's capacity.
        StoreHouseManager.ShowStoreHousePanel(cola.GetGoods());
        Run(0.3f);
        StoreHousePanelCell_Menu menu = StoreHousePanel.instance.StoreHouseMenuCreator.itemList.Find(c => c.cur_conf == cola.GetGoods());
        Assert.True(menu.SelectGuidEffect.activeSelf);
        Assert.Equal(total + "/" + StoreHouseManager.GetStorageCountForLevel(), StoreHousePanel.instance.StorageCountText.text);
        StoreHousePanel.instance.transform.Find("Container/Storage").SendMessage("OnClick");
        Run(0.3f);
        StoreHousePanelCell_Storage cell = Array.Find(GameObject.FindObjectsOfType<StoreHousePanelCell_Storage>(), c => c.m_param == cola);
        Assert.Equal("(" + units + ")", cell.CountText.text);

        // Discard opens the count selector on the stock panel's instance.
        cell.transform.Find("Discard").SendMessage("OnClick");
        StoreHouseCountSelector selector = StoreHouseStockPanel.instance.CountSelector;
        Assert.True(selector.gameObject.activeSelf);
        // One Desc press and then Confirm discard all but one unit: with units stored, units − 1
        // go. The total falls by the same amount, the cell reads "(1)" and the selector closes.
        selector.transform.Find("Desc").SendMessage("OnClick");
        selector.transform.Find("Confirm").SendMessage("OnClick");
        Assert.Equal(1, cola.GoodsCount);
        Assert.Equal(total - units + 1, StoreHouseManager.TotalItemCount);
        Assert.Equal("(1)", cell.CountText.text);
        Assert.False(selector.gameObject.activeSelf);
    }

    /// <summary>The storehouse as a new player's: first warehouse level, one stock slot.</summary>
    static void ResetStorehouse()
    {
        GameObject.FindObjectOfType<StoreHouseManager>().RestoreFromBlobData(new System.Collections.Generic.Dictionary<string, object>());
    }

    static void SetCoins(int coins)
    {
        InventoryHelper.Currency.Remove("coin", InventoryHelper.Currency.GetCount("coin"));
        InventoryHelper.Currency.Add("coin", coins, "test");
    }

    [Fact]
    public void TheWarehouseAndTheStockSlotsAreExpandedForTheirPrice()
    {
        LoadMarket(10);
        // The test starts from a new player's storehouse, so the first level's prices apply.
        ResetStorehouse();
        int level = StoreHouseManager.storageLevel;
        int slots = StoreHouseManager.StockUnlockCount;
        StoreHouseManager.StorageConfig price = StoreHouseManager.GetStorageConfigForLevel();
        // The slot price is the config entry whose index equals the number of slots unlocked so
        // far.
        StoreHouseManager.StockSlotConfig slotPrice = MarketConfManager.instance.marketStockSlotConfig.Find(v => v.index == slots);
        // The balance is exactly the sum of both prices, so each charge can be checked.
        SetCoins(price.unlockCount + slotPrice.unlockCount);
        StoreHouseManager.ShowStoreHouseExpandPanel();
        Run(0.3f);
        Assert.Equal(price.unlockCount.ToString(), GameObject.Find("Expand/Count").GetComponent<UILabel>().text);

        // Expanding takes the warehouse price and shows the success text from the language table.
        // It raises the level by one and the capacity above the old level's storage, leaving the
        // slot price in the balance.
        GameObject.Find("Expand/Button").SendMessage("OnClick");
        Run(0.3f);
        Assert.Equal(LanguageConfManager.Instance.GetLanguageStrByKey("StockExpandSuccess"), GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);
        Assert.Equal(level + 1, StoreHouseManager.storageLevel);
        Assert.True(StoreHouseManager.GetStorageCountForLevel() > price.storage);
        Assert.Equal(slotPrice.unlockCount, InventoryHelper.Currency.GetCount("coin"));

        StoreHouseManager.ShowStoreHouseStockPanel();
        Run(0.3f);
        // AddSlot takes the rest: one more slot, 0 coins, and one more item in the stock grid.
        GameObject.Find("AddSlot").SendMessage("OnClick");
        Assert.Equal(slots + 1, StoreHouseManager.StockUnlockCount);
        Assert.Equal(0, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal(slots + 1, GameObject.FindObjectOfType<GridItemCreator_StoreHouseStock>().itemList.Count);
        // storageLevel and the slot count are static, so the new player's storehouse is restored
        // for the tests that follow.
        ResetStorehouse();
    }

    [Fact]
    public void WithoutTheCoinsTheWarehouseIsNotExpanded()
    {
        LoadMarket(10);
        ResetStorehouse();
        int level = StoreHouseManager.storageLevel;
        // The balance is one coin short of the warehouse price.
        SetCoins(StoreHouseManager.GetStorageConfigForLevel().unlockCount - 1);
        StoreHouseManager.ShowStoreHouseExpandPanel();
        Run(0.3f);

        GameObject.Find("Expand/Button").SendMessage("OnClick");
        // Both the level and the balance are unchanged.
        Assert.Equal(level, StoreHouseManager.storageLevel);
        Assert.Equal(StoreHouseManager.GetStorageConfigForLevel().unlockCount - 1, InventoryHelper.Currency.GetCount("coin"));
    }

    [Fact]
    public void TheMarketIsZoomedByAPinchAndPannedByADrag()
    {
        LoadMarket(10);
        Camera hud = SVUIManager.Instance.HudCamera;
        // A pinch update with a negative distance delta zooms the HUD camera, whose orthographic
        // size must end above 1.1.
        SVTouchManager.Instance.SendGesture(new SVPinchEvent { Phase = GesturePhase.Update, CurrentDistance = 200, DistanceDelta = -40 });
        Run(0.5f);
        float size = hud.orthographicSize;
        Assert.True(size > 1.1f);

        Transform market = SuperMarket.Instance.transform;
        Vector3 before = market.localPosition;
        GameObject bg = GameObject.FindObjectOfType<MarketDragBg>().gameObject;
        // The drag gesture starts, and the current touch and the last hit are set by hand at the
        // screen centre before the background receives its press.
        SVTouchManager.Instance.SendGesture(new SVDragEvent { Phase = GesturePhase.Start });
        UICamera.currentTouch.pos = new Vector2(Screen.width / 2, Screen.height / 2);
        // The hit point lies 10 units along the ray from the UI camera through that pixel.
        UICamera.lastHit.point = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos).GetPoint(10);
        bg.SendMessage("OnPress", true);
        // The touch moves right by a twentieth of the screen width (96 px on a 1920-wide screen),
        // and the same delta goes with OnDrag; the market must move right with it.
        UICamera.currentTouch.pos += new Vector2(Screen.width / 20, 0);
        bg.SendMessage("OnDrag", new Vector2(Screen.width / 20, 0));
        Assert.True(market.localPosition.x > before.x);
    }
}
