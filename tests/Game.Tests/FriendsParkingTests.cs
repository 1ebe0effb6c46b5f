/*
 * Tests parking, visits, the NPC friend, shop shifts, their mails and friend invites by playing
 * the game's own scenes against a server. The server is owned by OwnServer and reached either
 * through the client or through direct HTTP calls made in Other as other uids. Each test instance
 * gets its own temporary data folder. FriendSavesAMarket first plays in a "friend" subfolder to
 * upload a stocked market, then resets the engine and returns to the main folder. Tests pointing
 * PersistentDataPath back at that subfolder play as the player who saved it; tests that stay on
 * the main folder play as a different player. Singleton lists and flags that outlive an engine
 * reset are cleared in the constructor.
 */
using static EngineFrames;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// Friends, the NPC friend, parking in friends' lots, shifts and their mails, through the game's own
// code; the other player is requests sent to the server stand-in, or a market saved before.
[Collection("engine")]
public class FriendsParkingTests : IDisposable
{
    /// <summary>
    /// The Guid makes the folder unique to each test instance, and Dispose deletes it with
    /// everything inside, the friend's subfolder included.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "friends-tests-" + Guid.NewGuid().ToString("N"));
    readonly OwnServer own = new OwnServer(web: true);
    GameServer.Server server => own.Server;

    public FriendsParkingTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        // The data path is set before the reset, so the reset engine saves and loads under this
        // test's folder.
        EngineLoop.Reset();
        ParkSystemManager.Instance.SelfParks.Clear();
        ParkSystemManager.Instance.SelfCars.Clear();
        ParkSystemManager.Instance.FriendParks.Clear();
        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        FriendSystemManager.InviteRequestList.Clear();
        FriendSystemManager.FriendList.Clear();
        // The praise of 12750 is also restored to 0 in Dispose, so a later test does not start
        // with the parking system open.
        SuperMarketMgr.Instance.mPrise = 12750;   // praise level 8: the parking system is open
        MarketHud.isVisitMode = false;
        MarketHud.AtHome = true;
    }

    public void Dispose()
    {
        own.Dispose();
        EngineLoop.Reset();
        SuperMarketMgr.Instance.mPrise = 0;
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// This is null when no object of the type exists, which lets Pump conditions test for the
    /// object appearing.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object => (T)GameObject.FindObjectOfType(typeof(T));

    /// <summary>
    /// Without DontRequireReceiver, a target with no OnClick handler makes Unity log an error. A
    /// wrong path throws, because Find returns null.
    /// </summary>
    static void Tap(GameObject go, string path) => go.transform.Find(path).gameObject.SendMessage("OnClick");

    static MarketParkControl Lot(int id) =>
        MarketParksManager.Instance.GetComponentsInChildren<MarketParkControl>().First(v => v.ParkId == id);

    static void StartMarket()
    {
        // The static instances are cleared before loading, so the wait below cannot be satisfied
        // by objects left from an earlier scene.
        MarketParksManager.Instance = null;
        MarketHud.Instance = null;
        VisiteHudDialog.instance = null;
        EngineLoop.LoadScene("Main");
        // The wait also requires SocialNet.UserID to equal joyId, so the login has finished before
        // any test sends requests as this player.
        Assert.True(Pump(() => MarketParksManager.Instance != null && SocketManager.IsOnline() && SocialNet.UserID == GameCenter.Instance.joyId
            && MarketParksManager.Instance.GetComponentsInChildren<MarketParkControl>().Length > 0));
    }

    /// <summary>Another player sends a request to the server stand-in from a phone of its own.</summary>
    string Other(ulong uid, string route)
    {
        // The request is sent synchronously outside the engine, with guid appended as the caller's
        // uid. For example, route "dreammarket/buyCar?carId=1" for 3002 becomes HttpUrl +
        // "/dreammarket/buyCar?carId=1&guid=3002".
        using (var web = new HttpClient())
            return web.Send(new HttpRequestMessage(HttpMethod.Get, server.HttpUrl + "/" + route + (route.Contains('?') ? "&" : "?") + "guid=" + uid))
                .Content.ReadAsStringAsync().Result;
    }

    /// <summary>A friend plays first on a phone of its own and saves a stocked market with an open lot and shops; gives its uid.</summary>
    ulong FriendSavesAMarket()
    {
        // The friend plays in its own subfolder, so it gets its own local save and joyId, separate
        // from the player of the main folder.
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        Directory.CreateDirectory(EngineLoop.PersistentDataPath);
        StartMarket();
        Pump(() => Time.frameCount > 60);   // the saved game is loaded on the second frame; a save before that is skipped
        SuperMarketMgr.Instance.shelfDatas.Add(new MarketShelfData(9, 1) { cur_goodId = 1001, state = MarketShelfState.OnSell });
        SuperMarketMgr.Instance.shelfGoodsDatas.Add(new MarketShelfGoodData { id = 1001, shelfId = 9, authorize = true, totalNum = 10, remainNum = 10 });
        SuperMarketMgr.Instance.mPrise = 20000;
        // Setting every shop's state to 1 opens them all, so the shift tests always find an open
        // shop.
        foreach (MarketShopData shop in SuperMarketMgr.Instance.shopDatas) shop.state = 1;
        ulong uid = GameCenter.Instance.joyId;
        bool unlocked = false;
        CustomRequest.Instance.UnlockParkLot("1", (state, msg, text) => unlocked = true);
        Assert.True(Pump(() => unlocked));
        // The wait below passes only once the server has stored the uploaded save as Memory.
        SVGameManager.Instance.SaveUserBlob(true);
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(uid)?.Memory != null; }));
        lock (server.world) server.world.Find(uid).Name = "Ann";
        // The reset and the cleared shelves keep the friend's market out of the next StartMarket.
        // SuperMarketMgr's lists survive the reset, so they must be cleared by hand.
        EngineLoop.Reset();
        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        EngineLoop.PersistentDataPath = dir;
        return uid;
    }

    [Fact]
    public void AFingerDraggedFromAShopAHouseOrAParkingLotPansTheMarket()
    {
        StartMarket();
        Transform market = SuperMarket.Instance.transform;
        // dy changes sign after each drag, so the market pans back and forth instead of running
        // into an edge. Each drag must move it more than 20 units.
        int dy = 10;
        foreach (GameObject from in new[] { market.Find("Shops/Shop1").gameObject, market.Find("Houses/House1").gameObject, Lot(1).Lock })
        {
            float before = market.localPosition.y;
            Drag(from, dy);
            Assert.True(Math.Abs(market.localPosition.y - before) > 20, from.name);
            dy = -dy;
        }
    }

    void BuyCarAndVisit(ulong friend)
    {
        bool bought = false;
        // The purchase and the visit run together, and the Pump waits for both. The car list is
        // then refreshed, so SelfCars holds the new car.
        CustomRequest.Instance.BuyCar("1", (state, msg, text) => bought = true);
        MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
        Assert.True(Pump(() => bought && MarketHud.Instance.friend_Market != null && ParkSystemManager.Instance.FriendParks.Count > 0));
        ParkSystemManager.UpdateCarDatas();
        Assert.True(Pump(() => ParkSystemManager.Instance.SelfCars.Count == 1));
    }

    void ParkInLot1()
    {
        // Tapping the lot's Idle part opens the list of cars that can park there; clicking the
        // first idle car parks it in lot 1.
        Tap(Lot(1).gameObject, "Idle");
        Assert.True(Pump(() => Find<MarketCarIdleItem>() != null));
        Find<MarketCarIdleItem>().SendMessage("OnClick");
    }

    [Fact]
    public void AloneThePlayerSeesTheNpcFriendVisitsItsMarketAndParksThere()
    {
        StartMarket();
        MarketHud.Instance.OpendFriendDialog();
        Assert.True(Pump(() => FriendSystemManager.FriendList.Count == 1));
        MarketFriend npc = FriendSystemManager.FriendList[0];
        Assert.True(npc.isNpc);
        Assert.Equal(MarketVisitOthersManager.Instance.GetNpcUid(), npc.uid);
        Assert.Equal(LanguageConfManager.Instance.GetLanguageStrByKey("NpcName"), npc.name);

        FriendListContent list = Find<FriendListContent>();
        Assert.True(Pump(() => list.itemList.Count == 1));
        Assert.True(list.itemList[0].npcArea.activeSelf);
        list.itemList[0].OnFriendDetails();
        FriendDetails details = Find<FriendDetails>();
        // The NPC friend cannot be deleted, so its details hide the delete button.
        Assert.False(details.btnDelete.activeSelf);
        bool bought = false;
        CustomRequest.Instance.BuyCar("1", (state, msg, text) => bought = true);
        details.SendMessage("OnVisit");
        // The NPC's market is expected to come with six lots, and its shelves hold good 1001.
        Assert.True(Pump(() => bought && MarketHud.Instance.friend_Market != null && ParkSystemManager.Instance.FriendParks.Count == 6));
        Assert.Contains(SuperMarketMgr.Instance.someoneShelfGoodsDatas, g => g.id == 1001);
        ParkSystemManager.UpdateCarDatas();
        Assert.True(Pump(() => ParkSystemManager.Instance.SelfCars.Count == 1));

        ParkInLot1();
        Assert.True(Pump(() => Lot(1).Work.activeSelf));
        // This checks that the park was recorded in the server's world against the NPC's lot 1.
        lock (server.world) Assert.Equal(GameCenter.Instance.joyId, server.world.Find(npc.uid).Lots[1].CarOwner);
    }

    [Fact]
    public void ShoppersInAVisitedMarketQueueAndPayAtItsCashier()
    {
        StartMarket();
        MarketVisitOthersManager.Instance.Visit(MarketVisitOthersManager.Instance.GetNpcUid(), VisitFocusArea.Parks);
        Assert.True(Pump(() => MarketHud.Instance.friend_Market != null));
        SuperMarket market = MarketHud.Instance.friend_Market;
        int errors = EngineLoop.ErrorCount;
        bool queued = false;
        // The player's own market has no one at its cashier; the visited market's queue is its own.
        for (int i = 0; i < 4000 && !(queued && market.buyersPayQueue.Count == 0); i++)
        {
            EngineLoop.Frame(0.05f);
            queued |= market.buyersPayQueue.Count > 0;
        }
        Assert.True(queued && market.buyersPayQueue.Count == 0);
        // Comparing with the error count taken before the loop shows that queueing and paying
        // logged no errors.
        Assert.Equal(errors, EngineLoop.ErrorCount);
    }

    [Fact]
    public void AVisitedLotRedrawsWithTheParkedCarTheGaragesViewNamesItsOwnerAndItsEndMailsTheOwner()
    {
        ulong friend = FriendSavesAMarket();
        StartMarket();
        BuyCarAndVisit(friend);
        ParkInLot1();
        // Redrawn from the server's push, with this player as the car's owner.
        Assert.True(Pump(() => Lot(1).Work.activeSelf));
        // carUid is a long, so joyId is cast before the comparison.
        Assert.Equal((long)GameCenter.Instance.joyId, ParkSystemManager.Instance.GetParkById(1, false).carUid);
        // Just parked: no car waits to be collected yet.
        for (int i = 0; i < 5; i++) EngineLoop.Frame(0.02f);
        Assert.False(GameObject.Find("UI Root/HUD/MarketHud/Cars").GetComponent<CarsTips>().objAlert.activeSelf);

        // Friends, after a restart: the garage's View names the lot's owner, from the friend list.
        ulong me = GameCenter.Instance.joyId;
        // The friendship is written on both sides directly in the server's world. The restart
        // below then loads it as the friend list.
        lock (server.world) { server.world.Find(me).Friends.Add(friend); server.world.Find(friend).Friends.Add(me); }
        EngineLoop.Reset();
        MarketHud.isVisitMode = false;
        MarketHud.AtHome = true;
        Assert.True(StartThroughLoginRecord(StartMarket));
        MarketHud.Instance.OpenCarDialog();
        EngineLoop.Frame(0.02f);
        Tap(MarketCarsPanel.Instance.gameObject, "Tabs/Storage");
        Assert.True(Pump(() => MarketCarsPanel.Instance.Grid.GetComponentInChildren<MarketCarItem>()?.CarPark.activeSelf == true));
        Tap(MarketCarsPanel.Instance.Grid.GetComponentInChildren<MarketCarItem>().gameObject, "Park/View");
        Assert.True(Pump(() => VisiteHudDialog.instance != null));
        // The view opens the lot owner's market. Its name comes from the friend list, which holds
        // the name FriendSavesAMarket gave.
        Assert.Equal("Ann", VisiteHudDialog.instance.lblName.text);

        Car car = ParkSystemManager.Instance.SelfCars[0];
        bool ended = false;
        // The "240" sent here is the amount the assertions below expect as the mail's coin.
        CustomRequest.Instance.EndPark(friend.ToString(), "1", car.buyTime.ToString(), "1", "240", (state, msg, text) => ended = true);
        Assert.True(Pump(() => ended));
        lock (server.world)
        {
            GameServer.Mail mail = server.world.Find(friend).Mails.Single();
            Assert.StartsWith("park|", mail.Title);
            Assert.Equal(240, mail.Coin);
            // The mail goes to the owner of the lot, and the parking player receives none.
            Assert.Empty(server.world.Find(GameCenter.Instance.joyId).Mails);
        }
    }

    [Fact]
    public void ACarInYourLotShowsItsEarningsAndAWaitingCarBadgesTheCarsButton()
    {
        ulong me = FriendSavesAMarket();
        // me is the player who saved the market, and going back to its folder lets this test play
        // as that player.
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        // Player 3002 buys car 1 through the server. Its buyTime, read from data.cars[0] of the
        // JSON answer, names that car when parking.
        string buyTime = LitJson.JsonMapper.ToObject(Other(3002, "dreammarket/buyCar?carId=1"))["data"]["cars"][0]["buyTime"].ToString();
        lock (server.world) server.world.Find(3002).Name = "Bea";
        Other(3002, "dreammarket/parkCar?target_uid=" + me + "&buyTime=" + buyTime + "&pos=1");
        lock (server.world) server.world.Find(me).Lots[1].Car.ParkTime -= 630;   // ten and a half minutes ago
        StartMarket();
        Assert.True(Pump(() => Lot(1).Work.activeSelf));

        // The 630 seconds count as 10 whole minutes, so 10 × 30 × 0.2 = 60. The extra half minute
        // adds nothing.
        Lot(1).GetComponentInChildren<MarketCarParking>().SendMessage("OnClick");
        MarketCarInParkDetails details = Find<MarketCarInParkDetails>();
        Assert.Equal("Bea", details.lblOwner.text);
        Assert.Equal("60", details.lblEarnings.text);   // 10 minutes at 30 coins (car 1, level 1), the lot's 0.2

        // This player's own car, parked an hour ago in Bea's open lot, waits to be collected.
        Other(3002, "dreammarket/unLockParkLot?pos=2");
        bool bought = false;
        CustomRequest.Instance.BuyCar("1", (state, msg, text) => bought = true);
        Assert.True(Pump(() => bought));
        GameServer.Car mine;
        lock (server.world) mine = server.world.Find(me).Cars[0];
        // This player's car is parked in Bea's lot 2 through a direct request as me, so the client
        // learns of it only by refreshing its car data.
        Other(me, "dreammarket/parkCar?target_uid=3002&buyTime=" + mine.BuyTime + "&pos=2");
        lock (server.world) mine.ParkTime -= 3600;
        CarsTips tips = GameObject.Find("UI Root/HUD/MarketHud/Cars").GetComponent<CarsTips>();
        ParkSystemManager.UpdateCarDatas();
        Assert.True(Pump(() => tips.objAlert.activeSelf));
        // Only the one car waits, so the badge reads 1.
        Assert.Equal("1", tips.lblCount.text);
    }

    [Fact]
    public void NewInvitesBadgeTheInvitesTabOneIsAcceptedAnotherRefused()
    {
        StartMarket();
        ulong me = GameCenter.Instance.joyId;
        foreach (ulong other in new ulong[] { 3002, 3003 })
        {
            // Both senders are given a Role before sending, as the invite list is expected to show
            // them.
            lock (server.world) server.world.Get(other).Role = new System.Text.Json.Nodes.JsonObject();
            Other(other, "dreammarket/friendAdd?fJoyId=" + me + "&content=AddQuestMsg");
        }
        MarketHud.Instance.OpendFriendDialog();
        FriendCountAlert badge = Find<FriendCountAlert>();
        Assert.True(Pump(() => badge.alert.activeSelf));
        // The badge counts the two pending invites.
        Assert.Equal("2", badge.lblAlertNum.text);

        Tap(Find<FriendSystemPanel>().gameObject, "Container/Tabs/Invites");
        FriendInviteContent invites = Find<FriendInviteContent>();
        Assert.True(Pump(() => invites.itemList.Count == 2));
        invites.itemList.First(c => c.uid == 3002).OnInviteAccepteClicked();
        Assert.True(Pump(() => FriendSystemManager.InviteRequestList.Count == 1));
        Assert.True(Pump(() => invites.itemList.Count == 1));
        // After the accept only 3003's invite remains, so refusing it empties the list and must
        // hide the badge.
        invites.itemList.Single().OnInviteRefuseClicked();
        Assert.True(Pump(() => FriendSystemManager.InviteRequestList.Count == 0));
        Assert.False(badge.alert.activeSelf);
        // Only the accepted sender became a friend on the server; the refused one did not.
        lock (server.world) Assert.Equal(new ulong[] { 3002 }, server.world.Find(me).Friends);
    }

    [Fact]
    public void TheWorkersCardSendsAFriendRequest()
    {
        ulong me = FriendSavesAMarket();
        int shop = SuperMarketMgr.Instance.shopDatas.First(v => v.state == 1).id;
        lock (server.world) server.world.Get(3002).Name = "Bea";
        // Bea starts a three-unit shift in this player's first open shop before the player's
        // market loads, so the badge must come from the server's work info.
        Other(3002, "dreammarket/startWorkFriend?friendId=" + me + "&shopId=" + shop + "&workTime=3");
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        StartMarket();
        Assert.True(Pump(() => MarketShopsManager.Instance.GetComponentsInChildren<EmployeeBtn>().Any(b => b.info != null)));
        MarketShopsManager.Instance.GetComponentsInChildren<EmployeeBtn>().First(b => b.info != null).SendMessage("OnClick");
        // The owner's popup shows the shop at work, with its worker.
        Assert.True(Find<Employee>().HomeWork.activeSelf);
        Assert.False(Find<Employee>().HomeUnWork.activeSelf);
        Assert.Equal("Bea", Find<Employee>().Name.text);
        Find<Employee>().Head.SendMessage("OnClick");
        EmployeeFriend card = Find<EmployeeFriend>();
        Assert.Equal("Bea", card.lblName.text);
        Assert.DoesNotContain(card.market_level, s => s.activeSelf);   // a level-0 worker: no stars
        Assert.True(card.btn_addFirend.gameObject.activeSelf);

        // A request refused (one already waits) may be sent again.
        lock (server.world) server.world.Find(3002).Invites[me] = "";
        card.btn_addFirend.SendMessage("OnClick");
        // The real-time sleep lets the server answer the refused request, and Run then lets the
        // engine handle that answer before the invite is cleared.
        System.Threading.Thread.Sleep(500);
        Run(1f);
        lock (server.world) server.world.Find(3002).Invites.Clear();
        card.btn_addFirend.SendMessage("OnClick");
        // The second tap must reach the server, so a refused request does not block sending again.
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(3002).Invites.ContainsKey(me); }));
    }

    /// <summary>Visits the friend's market and gives the worker badge of its first open shop.</summary>
    static EmployeeBtn VisitShopBadge(ulong friend)
    {
        MarketVisitOthersManager.Instance.Visit(friend, VisitFocusArea.Parks);
        // The visited market's shops are a separate MarketShopsManager, reached through
        // VisitInstance rather than Instance.
        Assert.True(Pump(() => MarketHud.Instance.friend_Market != null && MarketShopsManager.VisitInstance != null
            && MarketShopsManager.VisitInstance.GetComponentInChildren<EmployeeBtn>() != null));
        return MarketShopsManager.VisitInstance.GetComponentInChildren<EmployeeBtn>();
    }

    [Fact]
    public void AShiftAtAFriendsShopPaysTheWorkerWhatTheShiftShowed()
    {
        ulong friend = FriendSavesAMarket();
        StartMarket();
        VisitShopBadge(friend).SendMessage("OnClick");
        Find<Employee>().Btn_Work.SendMessage("OnClick");
        Assert.True(Pump(() => EmployeeManager.Instance.remainTime > 0));
        EmployeeBtn badge = MarketShopsManager.VisitInstance.GetComponentsInChildren<EmployeeBtn>().First(b => b.info != null);
        // The rewards are read from the badge before the shift ends, so the mail must pay exactly
        // what the badge showed.
        int coin = badge.info.CoinAward, sp = badge.info.PointAward;
        Assert.True(coin > 0 && sp > 0);

        EmployeeManager.Instance.remainTime = 0.01;   // the shift's hours go by
        ulong me = GameCenter.Instance.joyId;
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(me).Mails.Count == 1; }));
        lock (server.world)
        {
            GameServer.Mail mail = server.world.Find(me).Mails[0];
            // The title names the shop's owner, whom FriendSavesAMarket named Ann.
            Assert.Equal("work|Ann|", mail.Title);
            Assert.Equal(coin, mail.Coin);
            Assert.Equal(sp, mail.Sp);
        }
    }

    [Fact]
    public void AfterARestartTheOwnersWorkerBadgeIsBackOnTheMarketTheLoginReopens()
    {
        ulong me = FriendSavesAMarket();
        int shop = SuperMarketMgr.Instance.shopDatas.First(v => v.state == 1).id;
        Other(3002, "dreammarket/startWorkFriend?friendId=" + me + "&shopId=" + shop + "&workTime=3");
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        int loads = 0;
        Action loaded = () => loads++;
        // The handler counts every completed entity load and is removed in finally, because the
        // static event outlives the test.
        SVEntityChunkManager.LoadAddedEntitiesComplete += loaded;
        try
        {
            StartMarket();
            // The login's record loads the cloud save again and the market opens again on it, well within the minute
            // of the periodic upload; the answer to its work info places the badge again.
            Assert.True(Pump(() => loads == 2 && MarketShopsManager.Instance.GetComponentsInChildren<EmployeeBtn>().Any(b => b.info != null && b.info.WorkerUid == 3002)));
        }
        finally { SVEntityChunkManager.LoadAddedEntitiesComplete -= loaded; }
    }

    [Fact]
    public void AWorkInfoAnsweredBeforeTheMarketOpensPlacesTheBadgeOnceItIs()
    {
        ulong me = FriendSavesAMarket();
        int shop = SuperMarketMgr.Instance.shopDatas.First(v => v.state == 1).id;
        Other(3002, "dreammarket/startWorkFriend?friendId=" + me + "&shopId=" + shop + "&workTime=3");
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        // Instance is cleared so the wait below cannot match a market left by an earlier scene.
        MarketHud.Instance = null;
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        // The upload (as the login's verification sends it) is answered in the frame that loads the save, before the market opens.
        SocialNet.SendUserInfo();
        // The real-time second lets the server answer before the next frame processes it, so the
        // work info is handled before the market exists.
        System.Threading.Thread.Sleep(1000);

        Assert.True(Pump(() => MarketShopsManager.Instance != null
            && MarketShopsManager.Instance.GetComponentsInChildren<EmployeeBtn>().Any(b => b.info != null && b.info.WorkerUid == 3002)));
        // Handling the early answer must not log errors; the badge is expected once the market
        // opens.
        Assert.Equal(0, EngineLoop.ErrorCount);
    }

    [Fact]
    public void AShiftAtAShopAnotherWorkerTookFirstIsRefused()
    {
        ulong friend = FriendSavesAMarket();
        StartMarket();
        EmployeeBtn badge = VisitShopBadge(friend);
        badge.SendMessage("OnClick");
        // Bea takes the same shop through the server after the popup has opened, so the popup
        // still offers the shift.
        Other(3002, "dreammarket/startWorkFriend?friendId=" + friend + "&shopId=" + badge.id + "&workTime=3");

        Find<Employee>().Btn_Work.SendMessage("OnClick");

        Assert.True(Pump(() => GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label") != null));
        Assert.Equal("Someone already works here", GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);
        // A refused shift leaves no time running.
        Assert.Equal(0, EmployeeManager.Instance.remainTime);
    }

    [Fact]
    public void DuringTheAdsCooldownFiveKeysEndIt()
    {
        FriendSavesAMarket();   // a market with its shops open
        EngineLoop.PersistentDataPath = Path.Combine(dir, "friend");
        StartMarket();
        Assert.True(Pump(() => MarketShopsManager.Instance.GetComponentInChildren<EmployeeBtn>() != null));
        InventoryHelper.Currency.Set("key", 7);
        // The 300 put a cooldown in place before the popup opens, so the help button offers a paid
        // choice instead of the ad.
        EmployeeManager.Instance.coolingOff.Value = 300;
        MarketShopsManager.Instance.GetComponentInChildren<EmployeeBtn>().SendMessage("OnClick");
        Find<Employee>().Btn_ApplyHelp.SendMessage("OnClick");
        SVGenericMultifunctionDialog dialog = Find<SVGenericMultifunctionDialog>();
        Assert.Equal(2, dialog.buttons.Count(b => b.activeSelf));
        // The second button spends the keys. Starting from 7, five keys leave 2 and the cooldown
        // drops to 0.
        dialog.buttons[1].SendMessage("OnClick");

        Assert.Equal(2, InventoryHelper.Currency.GetCount("key"));
        Assert.Equal(0, EmployeeManager.Instance.coolingOff.Value, 0);
        // The popup's countdown runs out and gives way to the ad's button text again.
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.02f);
        Assert.Equal(LanguageConfManager.Instance.GetLanguageStrByKey("ApplyForWork"), Find<Employee>().ApplyHelp.text);
    }
}
