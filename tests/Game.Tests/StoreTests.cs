/*
 * Drives the game end to end through its UI. Each test points saves at a fresh temp folder, clears
 * shared singletons, loads the Main scene and taps objects by hierarchy path with
 * SendMessage("OnClick"), then checks currencies, flags, saved data and what is on screen.
 * Purchases are seen through PhoneBilling.Charges, where a request is recorded, and
 * PhoneBilling.PayForTests, which decides whether the billing stub pays; so each buy is tried
 * unpaid first, then paid. Both classes sit in the "engine" xUnit collection, so their tests run
 * one at a time over the same static engine state, and Dispose restores the statics the tests
 * change.
 */
using static EngineFrames;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using PhoneBilling = com.games.gp.sdks.pay.Payment;

/// <summary>The store as a player reaches it: the HUD's Store button, its pages and the welfare dialog.</summary>
[Collection("engine")]
public class StoreTests : IDisposable
{
    /// <summary>
    /// Path prefixes end in "/" so a child name can be appended straight onto them for
    /// GameObject.Find.
    /// </summary>
    const string Store = "UI Root/Dialogs/StorePanel/Container/";
    const string Welfare = "UI Root/Dialogs/WelfareDialog/Container/";
    /// <summary>
    /// xUnit builds a new instance for each test, and the "N" Guid format gives 32 hex digits with
    /// no hyphens, so every test gets its own empty save folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "store-tests-" + Guid.NewGuid().ToString("N"));

    public StoreTests()
    {
        Directory.CreateDirectory(dir);
        // Everything the game persists during the test lands in the temporary folder, which
        // Dispose deletes.
        EngineLoop.PersistentDataPath = dir;
        // The market manager is a singleton that outlives a test, so its robot timer, prise and
        // shelf, goods and sold lists are zeroed before each one.
        SuperMarketMgr mgr = SuperMarketMgr.Instance;
        mgr.RobotEndTime = 0;
        mgr.mPrise = 0;
        mgr.shelfDatas.Clear();
        mgr.shelfGoodsDatas.Clear();
        mgr.soldUnitDatas.Clear();
        StoreHouseManager.StoreHouseStorageList.Clear();
        EverydayWorkManager.instance.taskData.tasksDone.Clear();
        // Given orders are marked with their report's second (GameCenter.MissionOrdersLogic): the last test's mark held back orders reported in the same second.
        InventoryHelper.SetFlag("MissionOrdersGiven", 0);
    }

    public void Dispose()
    {
        // Turned back off so the next test's first buy goes unpaid again.
        PhoneBilling.PayForTests = false;
        PhoneBilling.Unfinished.Clear();
        PaymentUnityManager.PaymentCallback = null;
        GameCenter.MonthGiftValidate = false;
        SuperMarketMgr.Instance.RobotEndTime = 0;
        // A test below quits; a new process starts with it clear.
        MarketHudTween.isQuitting = false;
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>The game starts (as the phone's store starts with it) and loads the player.</summary>
    static void Start()
    {
        // Reset runs before the scene loads, so the objects found afterwards belong to this start
        // only.
        EngineLoop.Reset();
        // A new process has no market open yet.
        SuperMarket.Instance = null;
        EngineLoop.LoadScene("Main");
        // Billing is initialised after the scene loads and before frames run.
        PaymentSDK.getInstance.payment.Init();
        // Frames are run with the market's existence as the condition, then one further second
        // before Start returns.
        Run(2f, () => SuperMarket.Instance != null);
        Run(1f);
    }


    /// <summary>
    /// Tap fails with the path in its message when GameObject.Find, which only sees active objects,
    /// returns nothing; the two seconds run after each tap let the UI answer before the caller
    /// asserts.
    /// </summary>
    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object " + path);
        go.SendMessage("OnClick");
        Run(2f);
    }

    /// <summary>
    /// Both properties read the live count on every access, so tests take a snapshot first and
    /// compare against it later.
    /// </summary>
    static int Coins { get { return InventoryHelper.Currency.GetCount("coin"); } }
    static int Keys { get { return InventoryHelper.Currency.GetCount("key"); } }

    /// <summary>
    /// Matches a substring of each recorded charge; for chargeId 11 it looks for "cId":"11" with
    /// the quotes included, so only a charge carrying exactly that id counts.
    /// </summary>
    static bool Charged(int chargeId)
    {
        return PhoneBilling.Charges.Exists(v => v.Contains("\"cId\":\"" + chargeId + "\""));
    }

    /// <summary>Opens the store from the HUD and the welfare dialog from the store, on its tab.</summary>
    static void OpenWelfare(string tab)
    {
        // The order matters: the Welfare button lives inside the store panel, and the tabs live
        // inside the welfare dialog that button opens.
        Tap("UI Root/HUD/MarketHud/Store");
        Tap(Store + "Welfare");
        Tap(Welfare + "Tabs/" + tab);
    }

    [Fact]
    public void ACurrencyPackFromTheHudStoreGivesItsKeysOnlyWhenPaid()
    {
        Start();
        Tap("UI Root/HUD/MarketHud/Store");
        string pack = Store + "Pages/Cash/Root/WelfareStorePanel(Clone)/Grid/WelfareStoreItem(Clone)/";
        Assert.Equal("$0.99", GameObject.Find(pack + "Buy/Price").GetComponent<UILabel>().text);
        int keys = Keys;

        // Unpaid, the tap only records charge 11; the keys must not move until PayForTests is set
        // and the same button is tapped again, which adds 60.
        Tap(pack + "Buy");
        Assert.True(Charged(11));
        Assert.Equal(keys, Keys);

        PhoneBilling.PayForTests = true;
        Tap(pack + "Buy");
        Assert.Equal(keys + 60, Keys);
    }

    [Fact]
    public void TheMonthCardIsBoughtOnlyWhenPaidThenClaimedDailyAndItsRobotRestocksAShelf()
    {
        Start();
        // Marking the card unseen and raising an alert update makes the HUD's count include it, so
        // opening the Month tab must lower the count by exactly one.
        WelfareGiftManager.Instance.ViewMonthCard = false;
        SVEngineNotifications.RaiseAlertManagerUpdate();
        string count = GameObject.Find("UI Root/HUD/MarketHud/Store/Alert/Count").GetComponent<UILabel>().text;
        OpenWelfare("Month");
        // Seen, the card no longer adds to the store's count.
        Assert.Equal((int.Parse(count) - 1).ToString(), GameObject.Find("UI Root/HUD/MarketHud/Store/Alert/Count").GetComponent<UILabel>().text);
        string card = Welfare + "Pages/Month/Root/MarketMonthGift(Clone)/";
        // The card's Buy button may take a while to appear, so up to ten seconds are run waiting
        // for it.
        Run(10f, () => GameObject.Find(card + "Buy") != null);
        Assert.Equal("￡ 3.99", GameObject.Find(card + "Price").GetComponent<UILabel>().text);
        int keys = Keys;

        Tap(card + "Buy");
        Assert.True(Charged(30));
        Assert.Equal(keys, Keys);
        // An unpaid buy must leave everything the card grants untouched: no validation, no robot
        // and no shelf on sale.
        Assert.False(GameCenter.MonthGiftValidate);
        Assert.False(SuperMarketMgr.Instance.RobotAlreadyBuy);
        Assert.DoesNotContain(SuperMarketMgr.Instance.shelfDatas, v => v.state == MarketShelfState.OnSell);

        PhoneBilling.PayForTests = true;
        Tap(card + "Buy");
        Assert.True(GameCenter.MonthGiftValidate);
        Assert.Equal(keys + 30, Keys);
        Assert.True(SuperMarketMgr.Instance.RobotAlreadyBuy);
        Assert.NotNull(GameObject.FindObjectOfType(typeof(MarketNpcRobot)));
        Assert.NotNull(GameObject.Find(card + "Earned"));

        // The next day the card's daily reward is there to claim, once.
        MarketGiftManager.Instance.GetMarketGiftConf(8).PrevRewardsDate = SVTime.getServerTime().AddDays(-1).ToString("yyyyMMdd");
        Tap(Welfare + "Tabs/Robot");
        Tap(Welfare + "Tabs/Month");
        Run(10f, () => GameObject.Find(card + "Earn") != null);
        Tap(card + "Earn");
        // 60 keys is the 30 from the purchase plus the 30 from one daily claim, and the Earn
        // button must be gone afterwards.
        Assert.Equal(keys + 60, Keys);
        Assert.Null(GameObject.Find(card + "Earn"));

        // The robot restocks on its own schedule, so up to thirty seconds are run until some shelf
        // is on sale.
        Run(30f, () => SuperMarketMgr.Instance.shelfDatas.Exists(v => v.state == MarketShelfState.OnSell));
        Assert.Contains(SuperMarketMgr.Instance.shelfDatas, v => v.state == MarketShelfState.OnSell);
    }

    [Fact]
    public void TodaysSignInGiftIsClaimedOnce()
    {
        Start();
        OpenWelfare("Sign");
        DateTime today = SVTime.getLocalTime().Date;
        // Today's reward and the coin and key total are read before any tap, so the payout can be
        // measured.
        MonthCardRewardItem reward = MonthCardRewardManager.getRewradItem(today);
        int before = Coins + Keys;
        // The calendar's rows stack: a week on from its first day sits right under it.
        DateTime first = MonthCardRewardManager.getShowStartDate(today);
        Vector3 a = GameObject.Find(first.ToString("yyyy-MM-dd")).transform.position, b = GameObject.Find(first.AddDays(7).ToString("yyyy-MM-dd")).transform.position;
        // Same x and a lower y for the date seven days later is what stacked rows look like.
        Assert.True(a.x == b.x && b.y < a.y, a + " " + b);

        // Tapped twice: the total is checked against one reward's count, so a second payout would
        // fail the test.
        Tap(today.ToString("yyyy-MM-dd"));
        Tap(today.ToString("yyyy-MM-dd"));
        Assert.True(MonthCardRewardManager.isGetRewardItem(today));
        // A box reward skips the currency check; only the claimed flag and the Got mark are
        // checked for it.
        if (reward.rewardItemKey != "box") Assert.Equal(before + reward.rewardItemCount, Coins + Keys);
        Assert.NotNull(GameObject.Find(today.ToString("yyyy-MM-dd") + "/Got"));
        // Google builds don't offer the doubling.
        Assert.Null(GameObject.Find(Welfare + "Pages/Sign/Double"));
    }

    [Fact]
    public void GiftPacksAndTheGrowthFundAreBoughtOnlyWhenPaidAndAReachedStepIsCollectedOnce()
    {
        Start();
        SuperMarketMgr.AddPrise(50, true);
        WelfareGiftManager.Instance.ViewGrowUp = false;
        OpenWelfare("GrowUp");
        // Seen, the growth fund's tab no longer calls for a look.
        Assert.Null(GameObject.Find(Welfare + "Tabs/GrowUp/Alert"));
        string fund = Welfare + "Pages/GrowUp/Packs/Chengzhang/";
        string step = Welfare + "Pages/GrowUp/Steps/Lv1/";
        WelfareGift gift = WelfareGiftManager.Instance.GetGiftByType(WelfareGiftType.Chengzhang);
        int keys = Keys;

        // The locked step is tapped before the fund is bought; nothing from it may change the
        // keys.
        Tap(step + "Locked");
        Tap(fund + "Buy");
        Assert.True(Charged(23));
        Assert.False(gift.IsBuyed);
        // A FreshMan pack on the Pay25 tier is also tried unpaid: charge 25 is recorded and the
        // keys stay the same.
        Tap(Welfare + "Tabs/FreshMan");
        Tap(Welfare + "Pages/FreshMan/Tiers/Pay25");
        Tap(Welfare + "Pages/FreshMan/Packs/Jingxuan/Buy");
        Assert.True(Charged(25));
        Assert.Equal(keys, Keys);
        Tap(Welfare + "Tabs/GrowUp");

        PhoneBilling.PayForTests = true;
        Tap(fund + "Buy");
        Assert.True(gift.IsBuyed);
        Assert.Equal(keys + 50, Keys);

        Tap(step + "Get");
        Assert.True(WelfareGiftManager.Instance.GrowUpRewards[0].AlreadyGet);
        // 70 is the fund's 50 keys plus 20 from collecting step Lv1; its Get button then
        // disappears, so it can't be collected twice.
        Assert.Equal(keys + 70, Keys);
        Assert.Null(GameObject.Find(step + "Get"));
    }

    [Fact]
    public void ALimitedGiftIsCountedAndPaidOutOnlyWhenPaid()
    {
        Start();
        Tap("UI Root/HUD/MarketHud/Store");
        Tap(Store + "Tabs/Gifts");
        string item = Store + "Pages/Gifts/Root/LimitGift(Clone)/Gift/";
        // The trailing slash is trimmed to find the gift object itself, whose GiftItem carries the
        // config that the price and payout are checked against.
        Gift gift = GameObject.Find(item.TrimEnd('/')).GetComponent<GiftItem>().gift;
        Assert.Equal("$" + gift.giftCfg.price_US, GameObject.Find(item + "Buy/Price").GetComponent<UILabel>().text);
        int coins = Coins;

        Tap(item + "Buy");
        Assert.True(Charged(gift.giftCfg.payId));
        Assert.Equal(0, gift.GetBuyNum());
        Assert.Equal(coins, Coins);

        PhoneBilling.PayForTests = true;
        Tap(item + "Buy");
        Assert.Equal(1, gift.GetBuyNum());
        // The expected coins grow by the coin entry in the gift config's buyingItems list.
        coins += gift.giftCfg.buyingItems.Find(v => v.key == "coin").amount;
        Assert.Equal(coins, Coins);

        // The time-limited offer (gift A) runs for a new market, and is paid out when bought.
        Tap(Store + "TimeLimit");
        Tap("UI Root/Dialogs/GiftTimeLimit/Container/Buy");
        Assert.Equal(coins + 3000, Coins);
        Assert.Null(GameObject.Find("UI Root/Dialogs/GiftTimeLimit"));
    }

    [Fact]
    public void AGiftUnlockedByALevelUpOpensTheLimitedGiftDialog()
    {
        Start();

        while (SuperMarketMgr.Instance.curPriseLevel < 4) SuperMarketMgr.AddPrise(50, true);
        Run(0.5f);

        Assert.Equal("Key Value Pack", GameObject.Find("UI Root/Dialogs/LimitGiftPanel/Container/Root/LimitGift(Clone)/Gift/Title").GetComponent<UILabel>().text);
    }

    [Fact]
    public void TheLevelCrossedAgainAfterTheLoginsReloadOpensNoSecondLimitedGiftDialog()
    {
        Start();
        // 745 is saved, 20 added, the save reloaded and 20 added again, so the same level crossing
        // happens twice; Assert.Single allows only one LimitGiftCreater.
        SuperMarketMgr.Instance.mPrise = 745;
        SVGameManager.Instance.SaveUserBlob();
        SuperMarketMgr.AddPrise(20, true);
        // The login's record loads the save (below level 4) again, and the time away settled again crosses the level.
        SVGameManager.Instance.LoadUserBlob();
        SuperMarketMgr.AddPrise(20, true);
        Run(0.5f);

        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(LimitGiftCreater)));
    }

    [Fact]
    public void AShelfUpgradeWithoutTheCoinsTellsThePlayerAndOpensTheStore()
    {
        Start();
        // Removing every coin makes the upgrade unaffordable.
        InventoryHelper.Currency.Remove("coin", Coins);
        const string shelf = "UI Root/Dialogs/Market_LV_1/Shelves/Shelf1";
        Tap(shelf);
        Tap(shelf + "/Pos/MarketShelfOpreration(Clone)/Upgrade");

        // Confirm is clicked without Tap's two-second wait, and the store and the toaster label
        // are checked half a second later.
        GameObject.Find("UI Root/Dialogs/MarketUpgradepanel/Confirm").SendMessage("OnClick");
        Run(0.5f);

        Assert.NotNull(GameObject.Find("UI Root/Dialogs/StorePanel"));
        Assert.Equal("Not enough Coin", GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);
    }

    [Fact]
    public void AnOrderLeftUnfinishedIsDeliveredOnceAtTheNextStartAndSavedThoughTheLoginsRecordLoadsAfter()
    {
        using OwnServer own = new OwnServer(web: true);
        Start();
        int coins = Coins, keys = Keys;
        EngineLoop.Quit();
        MarketHudTween.isQuitting = false;   // a new process starts with it clear
        // The player's id is read from PlayerPrefs, defaulting to "0".
        ulong uid = ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"));
        // The server's world is locked while being read because the server touches it as well; the
        // pump waits until the player's memory exists there.
        Assert.True(Pump(() => { lock (own.Server.world) return own.Server.world.Find(uid)?.Memory != null; }));
        // Two unfinished orders are queued, under ids "1" and "11", each with a count of 1.
        PhoneBilling.Unfinished["1"] = 1;
        PhoneBilling.Unfinished["11"] = 1;

        // The local save loads, the market opens, then the login's record (the server's save) replaces the game.
        Assert.True(StartThroughLoginRecord(Start));
        Run(1f);
        // Shown, or queued behind a dialog that the start opened first (it opens once that one closes).
        Assert.True(UnityEngine.Object.FindObjectOfType(typeof(RecoverOrderDialog)) != null || DialogManager.Instance.AnyQueuedDialogs());
        // Reads the saved blob straight from local storage and walks entities, then static[0],
        // members, SVPlayer and currency, so the check covers the delivered currency written to
        // disk and not only held in memory.
        SVBlobIO blob = new SVBlobIO(SVGameManager.UserBlobName, true);
        blob.ReadContentsFromLocalStorageImmediate();
        var members = LTUtil.GetDictionary(LTUtil.GetList(LTUtil.GetDictionary((Dictionary<string, object>)SVBlobIO.ParseJson(blob.Contents), "entities"), "static")[0], "members");
        var saved = LTUtil.GetDictionary(LTUtil.GetDictionary(members, "SVPlayer"), "currency");
        Assert.Equal(coins + 5000, Convert.ToInt32(saved["coin"]));
        Assert.Equal(keys + 60, Convert.ToInt32(saved["key"]));

        // A further start must leave coins at exactly plus 5000, so the orders aren't delivered a
        // second time.
        Start();
        Assert.Equal(coins + 5000, Coins);
    }

    [Fact]
    public void AnOrderThatCannotBeDeliveredLeavesTheOtherLoadStepsRunning()
    {
        // An unfinished order with id "30" is queued before start; the test requires the daily
        // login task still to be counted once.
        PhoneBilling.Unfinished["30"] = 1;

        Start();

        Assert.Equal(1, EverydayWorkManager.instance.getTaskDoneTimes((int)EverydayWorkManager.EverydayWorkType.登录游戏));
    }
}

/// <summary>
/// Checks the month-card offer reached from the store against a local web server, where the offer
/// appears only after the login's server answers.
/// </summary>
[Collection("engine")]
public class MarketGiftOfferTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "gift-offer-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// A new local server comes with each test instance; Dispose shuts it down before resetting the
    /// engine.
    /// </summary>
    readonly OwnServer own = new OwnServer(web: true);

    public MarketGiftOfferTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        // With the friend list cleared, the pump's FriendList.Count > 0 condition only passes once
        // this login's friend answer arrives.
        FriendSystemManager.FriendList.Clear();
    }

    public void Dispose()
    {
        own.Dispose();
        PaymentUnityManager.PaymentCallback = null;
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Unlike StoreTests.Tap, this one runs no frames, so each test pumps or steps frames itself.
    /// </summary>
    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "no active object " + path);
        go.SendMessage("OnClick");
    }

    [Fact]
    public void TheMonthCardOfferOpensFromTheStoreOnceTheServerAnswersAndAnUnpaidBuyGivesNothing()
    {
        // Starts the game directly, then pumps until the market, the socket login, the matching
        // user id, friends and the HUD Store button are all present.
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        PaymentSDK.getInstance.payment.Init();
        Assert.True(EngineFrames.Pump(() => SuperMarket.Instance != null && SocketManager.IsOnline() && SocketManager.Game_Enter_Server_Response
            && SocialNet.UserID == GameCenter.Instance.joyId && FriendSystemManager.FriendList.Count > 0 && GameObject.Find("UI Root/HUD/MarketHud/Store") != null));
        // The login's other answers (lots, friends) settle first: any answer closes the waiting tip.
        for (int i = 0; i < 200; i++) { EngineLoop.Frame(0.02f); System.Threading.Thread.Sleep(5); }
        Tap("UI Root/HUD/MarketHud/Store");
        Assert.True(EngineFrames.Pump(() => GameObject.Find("UI Root/Dialogs/StorePanel/Container/MonthCard") != null));
        // Marking the offer unseen and raising an alert update puts it back in the store's count,
        // which the tap must lower by one.
        WelfareGiftManager.Instance.ViewTeHui = false;
        SVEngineNotifications.RaiseAlertManagerUpdate();
        UILabel count = GameObject.Find("UI Root/HUD/MarketHud/Store/Alert/Count").GetComponent<UILabel>();
        int before = int.Parse(count.text);
        Tap("UI Root/Dialogs/StorePanel/Container/MonthCard");
        // Seen, the offer no longer adds to the store's count.
        Assert.Equal((before - 1).ToString(), count.text);
        const string panel = "UI Root/Dialogs/MarketGiftPanel/Container/";
        Assert.True(EngineFrames.Pump(() => GameObject.Find(panel + "Buy") != null));
        Assert.Equal("$ 4.99", GameObject.Find(panel + "Buy/Label").GetComponent<UILabel>().text);
        int keys = InventoryHelper.Currency.GetCount("key");

        Tap(panel + "Buy");
        // Twenty frames of 0.1 s give two seconds of game time for the billing reply before the
        // charge 30 request is checked.
        for (int i = 0; i < 20; i++) EngineLoop.Frame(0.1f);
        Assert.Contains(PhoneBilling.Charges, v => v.Contains("\"cId\":\"30\""));
        Assert.Equal(keys, InventoryHelper.Currency.GetCount("key"));
        // Unpaid, gift conf 8 stays unbought and its Buy button stays on screen.
        Assert.False(MarketGiftManager.Instance.GetMarketGiftConf(8).IsBuyed);
        Assert.NotNull(GameObject.Find(panel + "Buy"));
    }
}
