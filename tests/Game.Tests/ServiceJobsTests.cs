/*
 * Loads the Main scene against a fresh GameServer for each test and checks the game's service jobs
 * from end to end: what it uploads, the orders it recovers, and the dialogs and HUD it shows. Me
 * finds the server-side player by the id the game keeps in PlayerPrefs. Every read or change of
 * server.world happens under its lock. Most waits go through Pump, whose condition must become
 * true for the assert to pass. Fixed frame steps are used only where the timing itself is checked.
 * The last test builds an NGUI list from bare GameObjects, without a scene.
 */
using static EngineFrames;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The game's service jobs (cloud save, avatar, mail, order recovery, reminders, config) as the main view starts them.
[Collection("engine")]
public class ServiceJobsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "jobs-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The constructor points CustomRequest.ip at this server. Dispose stops the server before it
    /// resets the engine.
    /// </summary>
    readonly GameServer.Server server = GameServer.Server.Start();

    public ServiceJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        CustomRequest.ip = server.HttpUrl;
    }

    public void Dispose()
    {
        server.Stop();
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The lookup falls back to id "0" until the game stores an address, so tests wait for Me !=
    /// null before they use it.
    /// </summary>
    GameServer.Player Me { get { lock (server.world) return server.world.Find(ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"))); } }

    [Fact]
    public void TheSavedMarketIsUploadedEveryMinute()
    {
        EngineLoop.LoadScene("Main");
        // The game, once loaded, sends the player's info (no market record yet: none is saved).
        Assert.True(Pump(() => Me != null && Me.Role != null));
        Assert.Null(Me.Memory);
        SuperMarketMgr.Instance.mPrise = 77;
        SVGameManager.Instance.SaveUserBlob();

        // Sixty-one one-second frames move the clock past a minute. After that, the mPrise of 77
        // saved above must appear in the uploaded market record.
        for (int i = 0; i < 61; i++) EngineLoop.Frame(1f);
        Assert.True(Pump(() => Me.Memory != null));
        lock (server.world) Assert.Contains("\"prise\":77", Me.Memory.ToJsonString());
    }

    [Fact]
    public void AnUnfinishedCoinOrderIsGivenAtLoadAndShown()
    {
        // The store holds two paid 5000-coin packs (charge id 1) that the game never gave.
        com.games.gp.sdks.pay.Payment.Unfinished["1"] = 2;
        EngineLoop.LoadScene("Main");
        // The phone's store starts with the game and reports the orders (in a test process it started before).
        PaymentSDK.getInstance.payment.Init();
        // The dialog appears only after Init reports the orders. Its labels give the product and
        // the count, and the two 5000-coin packs add at least 10000 coins.
        Assert.True(Pump(() => GameObject.Find("Dialogs/RecoverOrderDialog") != null));

        RecoverOrderDialog dialog = GameObject.Find("Dialogs/RecoverOrderDialog").GetComponent<RecoverOrderDialog>();
        Assert.Equal("5000 Coin", dialog.orderName.text);
        Assert.Equal("2", dialog.orderAmount.text);
        Assert.True(InventoryHelper.Currency.GetCount("coin") >= 10000);
        GameObject.Find("Dialogs/RecoverOrderDialog/Container/OK").SendMessage("OnClick");
        Assert.False(dialog.gameObject.activeSelf);
    }

    [Fact]
    public void AChosenAvatarIsUsedAndSentToTheServer()
    {
        EngineLoop.LoadScene("Main");
        Assert.True(Pump(() => Me != null && Me.Role != null));
        GameObject panel = SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("uiprefabfolder/MarketIconPanel"));
        EngineLoop.Frame(0.02f);
        MarketIconCell[] cells = panel.GetComponentsInChildren<MarketIconCell>();
        // The panel lists two avatars. Choosing the second and tapping Use stores 16 under
        // LtIconId (the read's default is 14), shows its check mark and sends it to the server as
        // Me.Icon.
        Assert.Equal(2, cells.Length);

        cells[1].SendMessage("OnClick");
        Assert.Equal("Market avatar", panel.GetComponent<MarketIconPanel>().lblIconDesc.text);
        GameObject.Find("Dialogs/MarketIconPanel/Container/Use").SendMessage("OnClick");

        Assert.Equal(16, PlayerPrefs.GetInt("LtIconId", 14));
        Assert.True(panel.GetComponent<MarketIconPanel>().iconCheck.activeSelf);
        Assert.True(Pump(() => Me.Icon == 16));
    }

    [Fact]
    public void TheHudMailButtonShowsNoUnreadMailAndACdKeyThePhoneRefusesGivesNothing()
    {
        EngineLoop.LoadScene("Main");
        Assert.True(Pump(() => Me != null && Me.Role != null));
        MailBoxBtnOnUI mail = GameObject.Find("UI Root/HUD/MarketHud/MailBox").GetComponent<MailBoxBtnOnUI>();
        // The button started after GameCenter and listens for the unread count.
        Assert.NotNull(GameCenter.Instance.MailNeverReadAmountCallback);
        Assert.Equal("0", mail.AlertCountText.text);
        Assert.False(mail.Alert.activeSelf);
        mail.SendMessage("OnClick");

        int coins = InventoryHelper.Currency.GetCount("coin");
        bool? exchanged = null;
        GameCenter.Instance.ExchangeCDkeyCallback = ok => exchanged = ok;
        // The refused key reports false through ExchangeCDkeyCallback. The coin count read before
        // the call must stay the same.
        GameCenter.Instance.ExchangeCDKey("GIFT-2026");
        // The phone's CD-key service answers on the next frame: no such key.
        Assert.True(Pump(() => exchanged != null));
        Assert.False(exchanged);
        Assert.Equal(coins, InventoryHelper.Currency.GetCount("coin"));
    }

    [Fact]
    public void AMailsOwnEarnButtonGivesItsAwardAndRemovesIt()
    {
        EngineLoop.LoadScene("Main");
        Assert.True(Pump(() => Me != null && Me.Role != null));
        // The mail is added straight to the server-side player. The coin count is read before the
        // list opens, so the later +120 is only this mail's award.
        lock (server.world) Me.Mails.Add(new GameServer.Mail { Id = "m7", Title = "work|Cy|", Coin = 120, CreateTime = GameServer.World.Now() });
        int coins = InventoryHelper.Currency.GetCount("coin");

        FriendSystemManager.OpendFriendDialog();
        GameObject.Find("Dialogs/friendPanel/Container/Tabs/Messages").SendMessage("OnClick");
        SystemMsgContent mailbox = SystemMsgContent.instance;
        Assert.True(Pump(() => mailbox.gridDic.Count == 1));
        // Each cell's listener is its Earn button. A click claims only that mail, which removes it
        // from gridDic and from the server's list and adds its coins.
        mailbox.gridDic["m7"].GetComponent<SystemMsgCell>().listener.gameObject.SendMessage("OnClick");

        Assert.True(Pump(() => mailbox.gridDic.Count == 0));
        Assert.Equal(coins + 120, InventoryHelper.Currency.GetCount("coin"));
        lock (server.world) Assert.Empty(Me.Mails);
    }

    [Fact]
    public void TwoMailsEarnedAtOnceThenTheRestAllAtOnceAndANewMailListed()
    {
        EngineLoop.LoadScene("Main");
        Assert.True(Pump(() => Me != null && Me.Role != null));
        lock (server.world)
            foreach (var (id, coin) in new[] { ("m1", 100), ("m2", 20), ("m3", 3) })
                Me.Mails.Add(new GameServer.Mail { Id = id, Title = "work|Cy|", Coin = coin, CreateTime = GameServer.World.Now() });
        int coins = InventoryHelper.Currency.GetCount("coin");
        string tabs = "Dialogs/friendPanel/Container/Tabs/";
        FriendSystemManager.OpendFriendDialog();
        GameObject.Find(tabs + "Messages").SendMessage("OnClick");
        SystemMsgContent mailbox = SystemMsgContent.instance;
        Assert.True(Pump(() => mailbox.gridDic.Count == 3));
        // Both Earn buttons before either reply: each reply claims its own mail only.
        mailbox.gridDic["m1"].GetComponent<SystemMsgCell>().listener.gameObject.SendMessage("OnClick");
        mailbox.gridDic["m2"].GetComponent<SystemMsgCell>().listener.gameObject.SendMessage("OnClick");
        // Once both replies arrive, m1's 100 plus m2's 20 give coins + 120, and only m3 is still
        // listed.
        Assert.True(Pump(() => mailbox.gridDic.Count == 1 && mailbox.gridDic.ContainsKey("m3")));
        Assert.Equal(coins + 120, InventoryHelper.Currency.GetCount("coin"));

        // AllEarn claims the rest, here m3's 3 coins: 120 + 3 = 123.
        GameObject.Find("Dialogs/friendPanel/Container/Pages/Messages/AllEarn").SendMessage("OnClick");
        Assert.True(Pump(() => mailbox.gridDic.Count == 0));
        Assert.Equal(coins + 123, InventoryHelper.Currency.GetCount("coin"));
        // The cells of the mails earned one by one wait in the pool for the next list.
        lock (server.world) Me.Mails.Add(new GameServer.Mail { Id = "m4", Title = "work|Cy|", Coin = 4, CreateTime = GameServer.World.Now() });
        // Switching to Friends and back lists the mails again, so the new m4 must show in an
        // active cell.
        GameObject.Find(tabs + "Friends").SendMessage("OnClick");
        GameObject.Find(tabs + "Messages").SendMessage("OnClick");
        Assert.True(Pump(() => mailbox.gridDic.Count == 1));
        Assert.True(mailbox.gridDic["m4"].activeInHierarchy);
    }

    [Fact]
    public void EveryProductTheLoadedConfigSellsHasAChargeIdOfItsOwnInThePayTable()
    {
        EngineLoop.LoadScene("Main");
        // Waits until both gift lists have loaded, so all three sources are present before their
        // pay ids are gathered.
        Assert.True(Pump(() => MarketGiftManager.Instance.MarketGiftList.Count > 0 && WelfareGiftManager.Instance.AwardItemsList.Count > 0));
        List<int> ids = IAPManager_New.Instance.StoreCurrencyList.Select(v => v.payid)
            .Concat(MarketGiftManager.Instance.MarketGiftList.Select(v => v.payId))
            .Concat(WelfareGiftManager.Instance.AwardItemsList.Select(v => v.PayId)).ToList();

        // The counts before and after Distinct must match, so no pay id is shared. For example, a
        // gift that reused a currency pack's id would collapse 3 ids into 2 and fail.
        Assert.Equal(ids.Count, ids.Distinct().Count());
        Assert.All(ids, id => Assert.NotNull(U3DPayConfig.GetPayItem(id)));
    }

    [Fact]
    public void AStockOrderRunningWhenTheGameIsLeftSetsAReminderForItsEnd()
    {
        EngineLoop.LoadScene("Main");
        // Waiting for the two fixed daily reminders keeps them from arriving after before is read,
        // so the one new entry is the stock reminder.
        Assert.True(Pump(() => SuperMarket.Instance != null && MarketNotifyManager.instance.pushFixedIDs.Count == 2));
        StoreHouseManager.RaiseStockGoods(MarketConfManager.instance.GetGoodDataById(1002));
        StoreHouseManager.StockProgress order = StoreHouseManager.StoreHouseStockList.Find(v => v.GoodsId == 1002);
        int before = LT.Zdk.LTLocalNotifications.scheduled.Count;

        MarketNotifyManager.instance.PushNotifyMsg();

        LT.Zdk.LTLocalNotifications.Notification set = LT.Zdk.LTLocalNotifications.scheduled.Last();
        Assert.Equal(before + 1, LT.Zdk.LTLocalNotifications.scheduled.Count);
        Assert.Equal("Stock arrived", set.title);
        Assert.Contains(order.GetGoods().NameForCureentLanguage(), set.message);
        // The reminder's delay from now must match the order's remaining seconds. The range allows
        // 2 s below for elapsed time and the int cast, and 1 s above.
        Assert.InRange((set.time - DateTime.Now).TotalSeconds, (int)order.StockEndLeftSec - 2, order.StockEndLeftSec + 1);
        Assert.Equal(new List<int> { set.id }, MarketNotifyManager.instance.pushConditionIDs);
    }

    [Fact]
    public void TheHudCountsTodaysIncomeUpAsSalesComeIn()
    {
        // Setting 300 before the load shows that the first start resets the day to 0, rather than
        // merely leaving a default in place.
        SuperMarketMgr.Instance.mTodayIncome = 300;
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        EngineLoop.Frame(0.02f);
        UILabel label = GameObject.Find("UI Root/HUD/MarketHud/TodayIncome/Label").GetComponent<UILabel>();
        // The first start of the game, once loaded, begins the day at 0.
        Assert.Equal(0, SuperMarketMgr.Instance.mTodayIncome);

        SuperMarketMgr.AddIncome(40);
        // After 0.5 s the label is part way, between 1 and 39. After 1.1 s in all it reads 40, so
        // the count-up ends somewhere between those two times.
        EngineLoop.Frame(0.5f);
        Assert.InRange(int.Parse(label.text), 1, 39);
        EngineLoop.Frame(0.6f);
        Assert.Equal("40", label.text);
    }

    [Fact]
    public void YesterdaysSavedIncomeStartsTodayAtZeroAndTodaysStays()
    {
        EngineLoop.LoadScene("Main");
        // The save takes in the open market.
        Assert.True(Pump(() => GameObject.Find("UI Root/Dialogs/Market_LV_1") != null));
        SuperMarketMgr.Instance.mTodayIncome = 500;
        SVGameManager.Instance.SaveUserBlob();

        // The HUD starts a frame before the saved 500 loads, on a new day.
        EngineLoop.Reset();
        // Storing yesterday's date as yyyy-MM-dd under incomeDate makes the saved 500 count as
        // yesterday's, so this load starts at 0. The second load keeps today's date, so the saved
        // 40 stays.
        PlayerPrefs.SetString("incomeDate", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        EngineLoop.Frame(0.02f);
        Assert.Equal(0, SuperMarketMgr.Instance.mTodayIncome);

        SuperMarketMgr.AddIncome(40);
        SVGameManager.Instance.SaveUserBlob();
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        EngineLoop.Frame(0.02f);
        Assert.Equal(40, SuperMarketMgr.Instance.mTodayIncome);
    }

    [Fact]
    public void TheIntroShoppersWalkTheirPathsOneAfterAnother()
    {
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        GameObject intro = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("uiprefabfolder/CGShowDialog"));
        EngineLoop.Frame(0.02f);
        CGShowNpc[] npcs = intro.transform.Find("Npcs").GetComponentsInChildren<CGShowNpc>();
        // Ten shoppers are expected. The seventh walks Door then T1 and starts at local y 40.
        Assert.Equal(10, npcs.Length);
        Assert.Equal(new[] { "Door", "T1" }, npcs[6].path.Select(t => t.name));
        Assert.Equal(40, npcs[6].transform.localPosition.y);

        // Ten frames of 0.02 s give 0.2 s of walking before the positions are checked.
        for (int i = 0; i < 10; i++) EngineLoop.Frame(0.02f);
        // The first has set off along x; the last waits its turn (3.6 s) at its start.
        Assert.InRange(npcs[0].transform.localPosition.x, 1, 100);
        Assert.Equal(0, npcs[9].transform.localPosition.x);
    }

    /// <summary>
    /// Builds an item whose Art child carries a UIWidget scaled to 100 wide and height high. The
    /// item's ChildrenWidgetsSizeCalculate, which the method returns, measures that size.
    /// </summary>
    static ChildrenWidgetsSizeCalculate Item(Transform parent, string name, float height)
    {
        GameObject item = new GameObject(name);
        item.transform.parent = parent;
        GameObject art = new GameObject("Art");
        art.transform.parent = item.transform;
        art.transform.localScale = new Vector3(100, height, 1);
        art.AddComponent<UIWidget>();
        return item.AddComponent<ChildrenWidgetsSizeCalculate>();
    }

    [Fact]
    public void AVerticalListStacksItsItemsFirstOnTopAndItsBackgroundWrapsThem()
    {
        GameObject list = new GameObject("List");
        NGUIWidgetsVerticalLayout layout = list.AddComponent<NGUIWidgetsVerticalLayout>();
        layout.VerticalSpace = 10;
        ChildrenWidgetsSizeCalculate top = Item(list.transform, "Top", 40), bottom = Item(list.transform, "Bottom", 20);
        ChildrenWidgetsSizeCalculate content = list.AddComponent<ChildrenWidgetsSizeCalculate>();
        UIWidget bg = new GameObject("Bg").AddComponent<UIWidget>();
        NGUIWidgetsBackgroundWrap wrap = new GameObject("Wrap").AddComponent<NGUIWidgetsBackgroundWrap>();
        wrap.ContentItem = content;
        wrap.widgetToAdjust = bg;
        wrap.padding = new Vector2(20, 10);
        wrap.ContinuousUpdate = true;
        EngineLoop.Frame(0.02f);
        EngineLoop.Frame(0.02f);

        // Worked layout: a width of 100 centres x at 50. Bottom (20 high) sits at y 10, its half
        // height. Top (40 high) sits at 20 + 10 spacing + 20 = 50. The content is 20 + 10 + 40 =
        // 70 high. The padding (20, 10) makes the background 120 by 80, placed at the content's
        // centre (50, 35).
        Assert.Equal(new Vector3(50, 10, 0), bottom.transform.localPosition);
        Assert.Equal(new Vector3(50, 50, 0), top.transform.localPosition);
        Assert.Equal(new Vector3(120, 80, 1), bg.transform.localScale);
        Assert.Equal(new Vector3(50, 35, 0), bg.transform.localPosition);
    }
}
