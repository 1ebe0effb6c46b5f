using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs of the parking lots, friends' markets, helpers and building, through the game's own code
// against the server stand-in.
[Collection("engine")]
public class ParkAndBuildJobsTests : IDisposable
{
    /// <summary>
    /// A fresh folder per test, so one test's save never loads in another; Dispose deletes it with
    /// everything under it, including the friend's subfolder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "park-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// xUnit builds a new instance for each test, so each test also has a server of its own,
    /// stopped in Dispose.
    /// </summary>
    readonly GameServer.Server server = GameServer.Server.Start();

    public ParkAndBuildJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        // Only the web requests go to this server here; the socket addresses are changed in one
        // test alone, and put back in its finally.
        CustomRequest.ip = server.HttpUrl;
        // These managers outlive a test, so their lots, cars, garage size and friends' lots are
        // emptied for a clean start.
        ParkSystemManager.Instance.SelfParks.Clear();
        ParkSystemManager.Instance.SelfCars.Clear();
        ParkSystemManager.Instance.CarCountLimit = 0;
        ParkSystemManager.Instance.FriendParks.Clear();
        // Shelves are emptied too, so the stocked shelf a friend's save adds is the only one in
        // play.
        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        SuperMarketMgr.Instance.mPrise = 12750;   // praise level 8: the parking system is open
        // The player starts at home, not in a visit left over from an earlier test.
        MarketHud.isVisitMode = false;
        MarketHud.AtHome = true;
    }

    public void Dispose()
    {
        server.Stop();
        EngineLoop.Reset();
        // Praise goes back to 0, so the next test does not inherit level 8 from this constructor.
        SuperMarketMgr.Instance.mPrise = 0;
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Unlike EngineFrames.Run, until is tested before each frame, so no frame runs when it already
    /// holds. Run(10f, ...) gives at most about 100 frames of 0.1 s. Each frame also sleeps 40 ms
    /// of real time, so the server's answers can arrive between frames.
    /// </summary>
    static void Run(float seconds, Func<bool> until)
    {
        for (float t = 0; t < seconds && !until(); t += 0.1f)
        {
            EngineLoop.Frame(0.1f);
            System.Threading.Thread.Sleep(40);
        }
    }

    /// <summary>
    /// The path is relative to go, as in "Lock" or "Tabs/Storage"; a missing child fails the test
    /// at once with a null reference.
    /// </summary>
    static void Tap(GameObject go, string path)
    {
        go.transform.Find(path).gameObject.SendMessage("OnClick");
    }

    /// <summary>
    /// Null until the lots manager has built that lot, which lets the wait conditions below poll
    /// Lot(1) != null.
    /// </summary>
    static MarketParkControl Lot(int id)
    {
        return MarketParksManager.Instance.GetComponentsInChildren<MarketParkControl>().FirstOrDefault(v => v.ParkId == id);
    }

    /// <summary>
    /// Clearing the static instances first means the wait conditions can only be met by the objects
    /// of this load, not by a previous scene's.
    /// </summary>
    static void StartMarket()
    {
        MarketParksManager.Instance = null;
        MarketHud.Instance = null;
        VisiteHudDialog.instance = null;
        EngineLoop.LoadScene("Main");
        Run(10f, () => MarketParksManager.Instance != null && MarketParksManager.Instance.GetComponentsInChildren<MarketParkControl>().Length > 0);
    }

    [Fact]
    public void AnOwnLotIsUnlockedThenUpgradedForItsPrice()
    {
        StartMarket();
        MarketParkControl lot = Lot(1);
        Assert.True(lot.Lock.activeSelf);
        // Worked prices: 2700 coins, less 500 to unlock, gives 2200. The first upgrade costs 500
        // and leaves 1700, and the second costs 1500 and leaves 200.
        InventoryHelper.Currency.Set("coin", 2700);

        Tap(lot.gameObject, "Lock");
        Tap(lot.GetComponentInChildren<MarketParkUnlockPanel>().gameObject, "Unlock");
        Run(10f, () => ParkSystemManager.Instance.GetParkById(1).isUnlock);

        Assert.True(lot.Idle.activeSelf);
        Assert.Equal(2200, InventoryHelper.Currency.GetCount("coin"));

        Tap(lot.gameObject, "Idle");
        MarketParkUpGradePanel upgrade = MarketParkUpGradePanel.Instance;
        Tap(upgrade.gameObject, "BtnUpGrade");
        Run(10f, () => ParkSystemManager.Instance.GetParkById(1).level == 2);
        Assert.Equal(1700, InventoryHelper.Currency.GetCount("coin"));
        // Again, past the first rows of the lot's table: the panel shows the next level up to 10.
        Tap(upgrade.gameObject, "BtnUpGrade");
        Run(10f, () => ParkSystemManager.Instance.GetParkById(1).level == 3);

        Assert.Equal(3, ParkSystemManager.Instance.GetParkById(1).level);
        Assert.Equal("Lv.4", upgrade.NextMsg.lblLevel.text);
        Assert.Equal("30%", lot.lblAdd.text);
        Assert.Equal(200, InventoryHelper.Currency.GetCount("coin"));
        // The server's record of lot 1 agrees with the client's level.
        lock (server.world) Assert.Equal(3, server.world.Players.Values.Single().Lots[1].Level);
    }

    [Fact]
    public void BelowPraiseLevel8TheLotsShowTheTipAndOpenAtLevel8()
    {
        SuperMarketMgr.Instance.mPrise = 6350;   // praise level 7
        MarketParksManager.Instance = null;
        EngineLoop.LoadScene("Main");
        Run(10f, () => MarketParksManager.Instance != null && MarketParksManager.Instance.ParkTips != null);
        Assert.Empty(MarketParksManager.Instance.GetComponentsInChildren<MarketParkControl>());
        MarketParksManager.Instance.ParkTips.SendMessage("OnClick");
        Assert.Equal("Unlocks at level 8", GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);

        // 6350 + 6400 = 12750, the same total the constructor sets for level 8, so the lots appear
        // and the tip goes.
        SuperMarketMgr.AddPrise(6400, true);
        Run(10f, () => Lot(1) != null);

        Assert.True(Lot(1).Lock.activeSelf);
        Assert.True(MarketParksManager.Instance.ParkTips == null);
    }

    [Fact]
    public void ADragFromTheParkingTipPansTheMarketBelowLevel8AndAtAFriendsWithNoLots()
    {
        // The friend saves at level 7 as well, so its market also shows the tip and no lots.
        ulong friend = FriendSavesAMarket(6350);
        SuperMarketMgr.Instance.mPrise = 6350;   // praise level 7: the player's and the friend's lots show the tip
        MarketParksManager.Instance = null;
        EngineLoop.LoadScene("Main");
        Run(10f, () => MarketParksManager.Instance != null && MarketParksManager.Instance.ParkTips != null);
        foreach (bool visit in new[] { false, true })
        {
            if (visit)
            {
                MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
                Run(10f, () => MarketHud.Instance.friend_Market != null && MarketParksManager.Instance.ParkTips != null);
                Run(2f, () => false);   // the visit's view has come to the lots
            }
            Transform market = visit ? MarketHud.Instance.friend_Market.transform : SuperMarket.Instance.transform;
            float before = market.localPosition.y;
            // The drag moves 10 pixels a frame over five frames, 50 pixels in all, and the market
            // must follow by more than 20.
            EngineFrames.Drag(MarketParksManager.Instance.ParkTips, 10);
            Assert.True(Math.Abs(market.localPosition.y - before) > 20, visit ? "friend's" : "own");
        }
    }

    /// <summary>
    /// Presses the second button of whichever generic dialog is open; with no dialog open the test
    /// fails on the null.
    /// </summary>
    static void Confirm()
    {
        SVGenericMultifunctionDialog dialog = GameObject.FindObjectOfType(typeof(SVGenericMultifunctionDialog)) as SVGenericMultifunctionDialog;
        dialog.buttons[1].SendMessage("OnClick");
    }

    [Fact]
    public void ACarIsBoughtSoldAndTheGarageExpanded()
    {
        StartMarket();
        // 1500 coins less the car's 1000 leaves 500; selling it back gives 100, for 600. The 60
        // keys are all spent by the three expansions.
        InventoryHelper.Currency.Set("coin", 1500);
        InventoryHelper.Currency.Set("key", 60);
        MarketHud.Instance.OpenCarDialog();
        EngineLoop.Frame(0.1f);
        MarketCarsPanel panel = MarketCarsPanel.Instance;
        Tap(panel.gameObject, "Tabs/Storage");
        // The garage's "0/2" comes from the server's answer, after the constructor cleared the
        // limit to 0.
        Run(10f, () => panel.lblCarNum.text == "0/2");
        Tap(panel.gameObject, "Tabs/Store");
        EngineLoop.Frame(0.1f);

        Tap(panel.Grid.GetComponentInChildren<MarketCarItem>().gameObject, "Lock/Buy");
        Confirm();
        Run(10f, () => InventoryHelper.Currency.GetCount("coin") < 1500);
        Assert.Equal(500, InventoryHelper.Currency.GetCount("coin"));
        // The panel's counters show the coins as they change and the keys it opened with.
        Assert.Equal("500", panel.transform.Find("Coin").GetComponent<UILabel>().text);
        Assert.Equal("60", panel.transform.Find("Key").GetComponent<UILabel>().text);

        Tap(panel.gameObject, "Tabs/Storage");
        Run(10f, () => ParkSystemManager.Instance.SelfCars.Count == 1 && panel.Grid.transform.childCount == 1);
        Assert.Equal("1/2", panel.lblCarNum.text);
        Tap(panel.Grid.GetComponentInChildren<MarketCarItem>().gameObject, "Idle/Sell");
        Confirm();
        Run(10f, () => ParkSystemManager.Instance.SelfCars.Count == 0);
        Assert.Equal(600, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal("600", GameObject.Find("UI Root/HUD/MarketHud/Coin").GetComponent<UILabel>().text);

        // Expanded three times, each for the price of the garage's size then (up to 10).
        for (int size = 3; size <= 5; size++)
        {
            Tap(panel.gameObject, "Capacity/Expand");
            // If no expand panel opened, null is passed and Tap fails.
            Tap(GameObject.FindObjectOfType(typeof(MarketCarportExpandPanel)) is MarketCarportExpandPanel expand ? expand.gameObject : null, "Expand");
            Run(10f, () => ParkSystemManager.Instance.CarCountLimit == size);
        }
        Assert.Equal("0/5", panel.lblCarNum.text);
        Assert.Equal(0, InventoryHelper.Currency.GetCount("key"));
        lock (server.world) Assert.Empty(server.world.Players.Values.Single().Cars);
    }

    /// <summary>A friend plays first on a phone of its own and saves a market to the server, stocked unless told, at the level given; gives its uid.</summary>
    ulong FriendSavesAMarket(int prise = 12750, bool stocked = true, MarketLevel level = MarketLevel.Market_LV_1)
    {
        // The friend plays in a subfolder, so it starts as a player apart from the test's own. The
        // callers' next StartMarket, back in dir, gets another uid (checked by the visit test).
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        Directory.CreateDirectory(EngineLoop.PersistentDataPath);
        StartMarket();
        Run(1f, () => false);   // the saved game is loaded on the second frame; a save before that is skipped
        SuperMarketMgr.Instance.shelfDatas.Add(new MarketShelfData(9, 1) { cur_goodId = 1001, state = MarketShelfState.OnSell });
        if (stocked) SuperMarketMgr.Instance.shelfGoodsDatas.Add(new MarketShelfGoodData { id = 1001, shelfId = 9, authorize = true, totalNum = 10, remainNum = 10 });
        // The uid is read after the start, once the friend's own player exists.
        ulong uid = GameCenter.Instance.joyId;
        SuperMarketMgr.Instance.mPrise = prise;
        SuperMarketMgr.Instance.mMarketLevel = level;
        foreach (MarketShopData shop in SuperMarketMgr.Instance.shopDatas) shop.state = 1;
        bool unlocked = false;
        // Lot 1 is unlocked on the server, so a visitor's car has a free lot to park in.
        CustomRequest.Instance.UnlockParkLot("1", (state, msg, text) => unlocked = true);
        Run(10f, () => unlocked);
        SVGameManager.Instance.SaveUserBlob(true);
        // The test waits until the server has stored the save, since the visits below read it from
        // there.
        Run(10f, () => { lock (server.world) return server.world.Find(uid)?.Memory != null; });
        lock (server.world) Assert.NotNull(server.world.Find(uid)?.Memory);
        // The friend's shelves, goods and market level are cleared so the player under test does
        // not start with them; the path goes back to the test's folder.
        EngineLoop.Reset();
        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        SuperMarketMgr.Instance.mMarketLevel = MarketLevel.Market_LV_1;
        EngineLoop.PersistentDataPath = dir;
        return uid;
    }

    [Fact]
    public void AFriendsMarketIsVisitedAndLeft()
    {
        // The friend has already expanded to the second market, the same level the player will
        // build next.
        ulong friend = FriendSavesAMarket(level: MarketLevel.Market_LV_2);
        StartMarket();
        Assert.NotEqual(friend, GameCenter.Instance.joyId);
        Assert.Equal(2, GameRegister.NextConstructMarketLevel);   // the player's own first market is built

        MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
        Run(10f, () => MarketHud.Instance.friend_Market != null && VisiteHudDialog.instance != null);

        Assert.True(MarketHud.isVisitMode);
        Assert.NotNull(MarketHud.Instance.friend_Market);
        // The visited market's goods land in the someone* lists, apart from the player's own.
        Assert.Equal(1001, SuperMarketMgr.Instance.someoneShelfGoodsDatas[0].id);
        // The friend's expanded market, the player's next to build, leaves the player's construction alone.
        Assert.Equal(MarketLevel.Market_LV_2, MarketHud.Instance.friend_Market.marketLevel);
        Assert.Equal(2, GameRegister.NextConstructMarketLevel);
        Transform hud = MarketHud.Instance.transform.Find("Store");
        Run(2f, () => false);
        // -1000 is the HUD's moved-aside position; 0 is its place when shown.
        Assert.Equal(-1000f, hud.localPosition.y, 1);   // moved aside for the visit's own HUD
        Tap(VisiteHudDialog.instance.gameObject, "Home");
        Run(1f, () => false);
        Assert.False(MarketHud.isVisitMode);
        Assert.Null(MarketHud.Instance.friend_Market);
        Assert.Equal(0f, hud.localPosition.y, 1);
    }

    [Fact]
    public void AVisitToAMarketWithNoGoodsIsRefusedAndThePlayerStaysAtHome()
    {
        ulong friend = FriendSavesAMarket(stocked: false);
        StartMarket();
        // A market visited before left its shelves and goods; this one's empty sections replace them.
        SuperMarketMgr.Instance.someoneShelfDatas.Add(new MarketShelfData(1, 1));
        SuperMarketMgr.Instance.someoneShelfGoodsDatas.Add(new MarketShelfGoodData());

        MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
        Run(10f, () => GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label") != null);
        Assert.Equal("Market data error", GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);
        Run(2f, () => false);   // the work info asked for as the visit began has come
        Assert.False(MarketHud.isVisitMode);
        Assert.Null(MarketHud.Instance.friend_Market);
        // The refused visit leaves nothing logged as an error.
        Assert.Equal(0, EngineLoop.ErrorCount);
    }

    [Fact]
    public void ACarParksInAFriendsLotAndCollectsItsEarnings()
    {
        // The friend saves at praise 20000.
        ulong friend = FriendSavesAMarket(20000);
        StartMarket();
        bool bought = false;
        // The car is bought over the web while the visit loads; the wait needs both.
        CustomRequest.Instance.BuyCar("1", (state, msg, text) => bought = true);
        MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
        Run(10f, () => bought && MarketHud.Instance.friend_Market != null && MarketParksManager.Instance.GetComponentsInChildren<MarketParkControl>().Length > 0);

        Tap(Lot(1).gameObject, "Idle");
        Run(10f, () => GameObject.FindObjectOfType(typeof(MarketCarIdleItem)) != null);
        ((MarketCarIdleItem)GameObject.FindObjectOfType(typeof(MarketCarIdleItem))).SendMessage("OnClick");
        // The car counts as parked once a car of the player's is in use, and the server shows it
        // in the friend's lot 1.
        Run(10f, () => ParkSystemManager.Instance.SelfCars.Exists(v => v.isUse));
        lock (server.world) Assert.NotNull(server.world.Find(friend).Lots[1].Car);

        lock (server.world) server.world.Find(friend).Lots[1].Car.ParkTime -= 3600;   // an hour goes by
        Tap(VisiteHudDialog.instance.gameObject, "Home");
        Run(1f, () => false);
        int coins = InventoryHelper.Currency.GetCount("coin");
        MarketHud.Instance.OpenCarDialog();
        EngineLoop.Frame(0.1f);
        Tap(MarketCarsPanel.Instance.gameObject, "Tabs/Storage");
        Run(10f, () => MarketCarsPanel.Instance.lblCarNum.text == "1/2");
        EngineLoop.Frame(0.1f);
        MarketCarItem item = MarketCarsPanel.Instance.Grid.GetComponentInChildren<MarketCarItem>();
        Assert.True(item.CarPark.activeSelf);
        Run(2f, () => item.btnEndPark.activeSelf);
        Tap(item.gameObject, "Park/End");
        Run(10f, () => InventoryHelper.Currency.GetCount("coin") > coins);

        lock (server.world) Assert.Null(server.world.Find(friend).Lots[1].Car);
        Car car = ParkSystemManager.Instance.SelfCars[0];
        // The expected coins use the car's earnings for its full parking time times 1.1, truncated
        // by the int cast.
        Assert.Equal(coins + (int)(car.GetCarEarn(car.parkTimeMax) * 1.1f), InventoryHelper.Currency.GetCount("coin"));
    }

    [Fact]
    public void ACarParkedInYourLotShowsWithItsOwnerAndEarnings()
    {
        // Roles turn here: the saved market's player owns the lot, and the player started next
        // buys a car and parks it there.
        ulong owner = FriendSavesAMarket();
        StartMarket();
        LitJson.JsonData cars = null;
        CustomRequest.Instance.BuyCar("1", (state, msg, text) => cars = LitJson.JsonMapper.ToObject(text)["data"]["cars"]);
        Run(10f, () => cars != null);
        bool parked = false;
        CustomRequest.Instance.ParkCar(owner.ToString(), "1", cars[0]["buyTime"].ToString(), "1", (state, msg, text) => parked = state == 1);
        Run(10f, () => parked);

        // The test then starts again as the owner, from the friend's folder, so the parked car
        // belongs to someone else.
        EngineLoop.Reset();
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        StartMarket();
        Run(10f, () => Lot(1).Work.activeSelf);
        MarketCarParking car = Lot(1).GetComponentInChildren<MarketCarParking>();
        Assert.NotNull(car);
        Assert.Equal(owner, GameCenter.Instance.joyId);
        // The car's uid is the parker's, not the owner whose lot it is in.
        Assert.NotEqual((long)owner, car.parkData.carUid);
        Assert.NotNull(car.GetComponentInChildren<MarketCarOwnerDetails>());

        car.SendMessage("OnClick");
        Assert.NotNull(GameObject.FindObjectOfType(typeof(MarketCarInParkDetails)));
    }

    [Fact]
    public void ACarParkedByAnotherPlayerShowsInYourLotsWithoutAFetch()
    {
        // As above, the owner's lot gets a car from another player, but here it arrives while the
        // owner is playing.
        ulong owner = FriendSavesAMarket();
        StartMarket();
        ulong other = GameCenter.Instance.joyId;
        LitJson.JsonData cars = null;
        CustomRequest.Instance.BuyCar("1", (state, msg, text) => cars = LitJson.JsonMapper.ToObject(text)["data"]["cars"]);
        Run(10f, () => cars != null);

        EngineLoop.Reset();
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        string addr = SocketManager.ESB_SERVER_ADDR, abroad = SocketManager.ESB_SERVER_ADDR_ABROAD;
        // The socket points at this server only for this start, so the login is online and the
        // park can reach the owner without a fetch.
        SocketManager.ESB_SERVER_ADDR = SocketManager.ESB_SERVER_ADDR_ABROAD = "127.0.0.1:" + server.SocketPort;
        try
        {
            StartMarket();
            // Online, the login brings the saved market back, and the market opens again on it.
            Run(10f, () => PlayerPrefs.GetString("LtName", "") != "" && Lot(1)?.Idle.activeSelf == true && SocketManager.IsOnline());
            Assert.True(SocketManager.IsOnline());
            // The other player parks from a phone of its own: the web route alone, no fetch by this one.
            using (var web = new System.Net.Http.HttpClient())
                web.Send(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, server.HttpUrl + "/dreammarket/parkCar?guid=" + other
                    + "&target_uid=" + owner + "&buyTime=" + cars[0]["buyTime"] + "&pos=1")).EnsureSuccessStatusCode();
            Run(10f, () => Lot(1).Work.activeSelf);
        }
        finally
        {
            // The addresses go back even if a wait or the request fails, because they are static
            // and other tests use them.
            SocketManager.ESB_SERVER_ADDR = addr;
            SocketManager.ESB_SERVER_ADDR_ABROAD = abroad;
        }
        MarketCarParking car = Lot(1).GetComponentInChildren<MarketCarParking>();
        Assert.NotNull(car);
        // The parked car carries the other player's uid as sent in the web request.
        Assert.Equal((long)other, car.parkData.carUid);
    }

    [Fact]
    public void AShiftIsStartedAtAFriendsShop()
    {
        // The player visits the friend's market and opens a shop's employee button there.
        ulong friend = FriendSavesAMarket();
        StartMarket();
        MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
        Run(10f, () => MarketHud.Instance.friend_Market != null && MarketShopsManager.VisitInstance != null
            && MarketShopsManager.VisitInstance.GetComponentInChildren<EmployeeBtn>() != null);

        MarketShopsManager.VisitInstance.GetComponentInChildren<EmployeeBtn>().SendMessage("OnClick");
        Employee hud = (Employee)GameObject.FindObjectOfType(typeof(Employee));
        hud.Btn_Work.SendMessage("OnClick");
        // Starting work records a shift on the server, with the visitor as worker and the friend
        // as owner.
        Run(10f, () => { lock (server.world) return server.world.Shifts.Count > 0; });

        lock (server.world) Assert.Equal(GameCenter.Instance.joyId, server.world.Shifts.Single().Worker);
        lock (server.world) Assert.Equal(friend, server.world.Shifts.Single().Owner);
    }

    [Fact]
    public void AHelpWantedAdGoesToWorldChat()
    {
        // Here the saved market's player is the one under test: the start below uses the friend's
        // folder, so the player plays as me.
        ulong me = FriendSavesAMarket();
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        StartMarket();
        Run(10f, () => MarketShopsManager.Instance.GetComponentInChildren<EmployeeBtn>() != null);

        MarketShopsManager.Instance.GetComponentInChildren<EmployeeBtn>().SendMessage("OnClick");
        ((Employee)GameObject.FindObjectOfType(typeof(Employee))).Btn_ApplyHelp.SendMessage("OnClick");
        // A cooling-off above 0 shows that the ad went out.
        Run(10f, () => EmployeeManager.Instance.coolingOff.Value > 0);

        // The cooling-off starts at 600.
        Assert.Equal(600, EmployeeManager.Instance.coolingOff.Value, 0);
        // The ad reaches world chat as a message carrying "SendWorkApply|" and the sender's uid;
        // the single chat list must hold it.
        lock (server.world) Assert.Contains("SendWorkApply|" + me + "|", server.world.Chats.Values.SelectMany(v => v).Single()["msg"].ToString());
    }
}
