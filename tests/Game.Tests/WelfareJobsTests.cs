using System;
using System.IO;
using UnityEngine;
using Xunit;
using PhoneBilling = com.games.gp.sdks.pay.Payment;

[Collection("engine")]
public class WelfareJobsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "welfare-tests-" + Guid.NewGuid().ToString("N"));

    public WelfareJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        Run(0.5f);
    }

    public void Dispose()
    {
        PhoneBilling.PayForTests = false;
        PaymentUnityManager.PaymentCallback = null;
        GameCenter.MonthGiftValidate = false;
        EpicGiftPanel.instance = null;
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    static void Run(float seconds, Func<bool> until = null)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            EngineLoop.Frame(0.1f);
            if (until != null && until()) return;
        }
    }

    static int Coins { get { return InventoryHelper.Currency.GetCount("coin"); } }

    static T Open<T>() where T : Component
    {
        Run(0.3f);
        T found = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
        Assert.NotNull(found);
        return found;
    }

    [Fact]
    public void TheDailyWorkDialogPaysARewardOnceAndOnlyWhenReached()
    {
        // The login task counted as the game loaded; start from no points so the reward isn't reached.
        EverydayWorkManager.instance.taskData.tasksDone.Clear();
        new GameObject("Enter").AddComponent<EverydayWorkDialogEnter>().OnEverydayWork();
        EverydayWorkDialog dialog = Open<EverydayWorkDialog>();
        EverydayWorkRweardUIItem first = Array.Find(dialog.GetComponentsInChildren<EverydayWorkRweardUIItem>(), v => v.rewardId == 1);
        first.gameObject.SendMessage("OnClick");
        Assert.False(EverydayWorkManager.instance.isWorkRewardGet(1));
        EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.登录游戏);
        Run(0.3f);
        int coins = Coins;

        first.gameObject.SendMessage("OnClick");
        first.gameObject.SendMessage("OnClick");
        Run(3f);

        Assert.Equal(coins + 200, Coins);
        Assert.True(first.AlreadyGetTip.activeSelf);
        EverydayWorkManager.instance.taskData.tasksDone.Clear();
        EverydayWorkManager.instance.taskData.tasksRwdGet.Clear();
    }

    [Fact]
    public void ACompletedDailyMissionPaysItsRewardAndIsReplaced()
    {
        RandomMissionManager missions = RandomMissionManager.instance;
        Assert.Equal(RandomMissionManager.DailyCount, missions.dailyMissionDatas.Count);
        RandomMission done = missions.dailyMissionDatas[0];
        done.completeNum = done.targetNum;
        GameObject row = new GameObject("Row");
        DailyRandomMissin cell = row.AddComponent<DailyRandomMissin>();
        cell.rewardGrid = new GameObject("Grid");
        cell.rewardGrid.AddComponent<UITable>();
        cell.rewardPrefab = new GameObject("Reward");
        cell.rewardPrefab.AddComponent<maintaskRewardItem>();
        cell.btnCollect = new GameObject("Collect");
        cell.btnUnCollect = new GameObject("UnCollect");
        cell.btnGo = new GameObject("Go");
        cell.lblProcess = row.AddComponent<UILabel>();
        cell.iconSprite = new GameObject("Icon").AddComponent<UISprite>();
        cell.lblDesc = new GameObject("Desc").AddComponent<UILabel>();
        cell.SetUp(done);
        Assert.True(cell.btnCollect.activeSelf);
        int before = Coins + Keys;

        cell.OnclickCollect();
        Run(3f);

        Assert.True(Coins + Keys > before);
        Assert.DoesNotContain(done, missions.dailyMissionDatas);
        Assert.Equal(RandomMissionManager.DailyCount, missions.dailyMissionDatas.Count);
    }

    static int Keys { get { return InventoryHelper.Currency.GetCount("key"); } }

    [Fact]
    public void AMonthCardGrantsOnlyWhenPaidAndStaysValidByItsStoreAnswer()
    {
        MarketGift card = MarketGiftManager.Instance.MarketGiftList.Find(v => v.isMonth);
        GameObject go = new GameObject("MonthGift");
        MarketMonthGiftPanel panel = go.AddComponent<MarketMonthGiftPanel>();
        panel.btnBuy = new GameObject("Buy");
        panel.btnEarn = new GameObject("Earn");
        panel.btnAlerayEarn = new GameObject("Earned");
        panel.details = new GameObject("Details");
        panel.SetUp(card);
        int keys = Keys;

        go.SendMessage("OnBuy");
        Run(0.5f);
        Assert.Equal(keys, Keys);
        Assert.False(GameCenter.MonthGiftValidate);

        PhoneBilling.PayForTests = true;
        go.SendMessage("OnBuy");
        Run(3f);
        Assert.True(GameCenter.MonthGiftValidate);
        Assert.Equal(keys + card.buyingItems.Find(v => v.key == "key").amount, Keys);

        // Later (the local mark has run out) the store's answer for the game's month card decides.
        GameCenter.PrevBuyMonthGiftTime = "0";
        GameCenter.UpdateMonthValidateGP();
        Run(0.3f);
        Assert.True(GameCenter.MonthGiftValidate);
    }

    /// <summary>The pass's season, as running today (the code's own end date is past).</summary>
    static void SeasonRunning(Action body)
    {
        DateTime end = EpicGiftManager.EndTime;
        EpicGiftManager.EndTime = DateTime.Now.AddDays(10);
        try { body(); } finally { EpicGiftManager.EndTime = end; }
    }

    static EpicAwardItem NewAward(string name)
    {
        EpicAwardItem award = new GameObject(name).AddComponent<EpicAwardItem>();
        award.itemIcon = new GameObject("Icon").AddComponent<UISprite>();
        award.itemCount = new GameObject("Count").AddComponent<UILabel>();
        return award;
    }

    [Fact]
    public void EpicTasksGivePointsOnceAndTheirBoxAndALevelRewardOpenOnce()
    {
        SeasonRunning(() =>
        {
            SuperMarketMgr.AddPrise(50, true);
            EpicGiftManager epic = EpicGiftManager.instance;
            EpicTask stock = epic.GetEpicTask(2);
            for (int i = 0; i < stock.TaskData.totalTimes; i++) epic.RecordTask((int)RecordType.FinishComSupply);
            GameObject row = new GameObject("Task");
            EpicTaskItem item = row.AddComponent<EpicTaskItem>();
            item.taskName = new GameObject("Name").AddComponent<UILabel>();
            item.taskCount = new GameObject("Count").AddComponent<UILabel>();
            item.award = NewAward("Award");
            item.jumpBtn = new GameObject("Jump");
            item.getBtn = new GameObject("Get");
            item.finishBtn = new GameObject("Done");
            item.Setup(stock);
            Assert.True(item.getBtn.activeSelf);
            int points = epic.EpicPoint;

            row.SendMessage("OnFinish");
            row.SendMessage("OnFinish");
            Assert.Equal(points + stock.point, epic.EpicPoint);

            EpicTaskBox box = NewCell<EpicTaskBox>("DailyBox");
            box.Setup(epic.GetTaskPointBox(1));
            int boxCoins = Coins;
            box.SendMessage("OnOpen");
            box.SendMessage("OnOpen");
            Run(3f);
            Assert.Equal(boxCoins + 200, Coins);

            EpicAwardItem level1 = NewAward("Level1");
            level1.Setup("coin", 100, 1);
            int coins = Coins;
            level1.OnGot();
            level1.OnGot();
            Run(3f);
            Assert.Equal(coins + 100, Coins);
        });
    }

    [Fact]
    public void TheEpicPassUnlocksOnlyWhenPaidAndLevelsCostKeys()
    {
        EpicGiftManager epic = EpicGiftManager.instance;
        GameObject panel = new GameObject("Pass");
        panel.SetActive(false);
        EpicGiftPanel.instance = panel.AddComponent<EpicGiftPanel>();
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/EpicGiftBuyWindow"), false);
        EpicGiftBuyWindow window = Open<EpicGiftBuyWindow>();

        window.diamondBtn.SendMessage("OnClick");
        Run(0.5f);
        Assert.False(epic.isUnLock);
        PhoneBilling.PayForTests = true;
        window.diamondBtn.SendMessage("OnClick");
        Run(0.5f);
        Assert.True(epic.isUnLock);

        InventoryHelper.Currency.Add("key", 50, "test");
        int keys = Keys;
        int level = epic.EpicLevel;
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/BuyLevelWindow"), false);
        EpicBuyLvWindow buyLevel = Open<EpicBuyLvWindow>();
        buyLevel.transform.Find("Container/Buy").gameObject.SendMessage("OnClick");
        Assert.Equal(level + 1, epic.EpicLevel);
        Assert.Equal(keys - 50, Keys);
    }

    [Fact]
    public void TodaysLoginGiftIsClaimedOnceAndDoublingIsBoughtOnlyWhenPaid()
    {
        GameObject calendar = new GameObject("Calendar");
        calendar.SetActive(false);
        MonthCardRrwardDialog.instance = calendar.AddComponent<MonthCardRrwardDialog>();
        GameObject go = new GameObject("Today");
        go.SetActive(false);
        go.AddComponent<UIForwardEvents>();
        MonthCardRewardItemCell cell = go.AddComponent<MonthCardRewardItemCell>();
        cell.ItemIcon = new GameObject("Icon").AddComponent<UISprite>();
        cell.curDayText = new GameObject("Day").AddComponent<UILabel>();
        cell.ItemCountText = new GameObject("Count").AddComponent<UILabel>();
        foreach (string name in new[] { "GetUIObj", "UnGetUIObj", "FingerTip", "otherMonthBlock", "doubleTip" })
            typeof(MonthCardRewardItemCell).GetField(name).SetValue(cell, new GameObject(name));
        go.SetActive(true);
        DateTime today = SVTime.getLocalTime();
        cell.setUp(today);
        MonthCardRewardItem reward = MonthCardRewardManager.getRewradItem(today);
        int before = Coins + Keys;

        cell.OnRewardItemClicked();
        cell.OnRewardItemClicked();
        Run(3f);
        Assert.True(MonthCardRewardManager.isGetRewardItem(today));
        if (reward.rewardItemKey != "box") Assert.Equal(before + reward.rewardItemCount, Coins + Keys);
        Assert.True(cell.GetUIObj.activeSelf);

        GameObject welfare = new GameObject("Welfare");
        welfare.SetActive(false);
        WelfareDialog dialog = welfare.AddComponent<WelfareDialog>();
        dialog.arrTabs = new GameObject[0];
        dialog.Show_Double = new GameObject("Double");
        dialog.Btn_Double = UIEventListener.Get(new GameObject("Buy"));
        welfare.SetActive(true);
        dialog.Btn_Double.onClick(dialog.Btn_Double.gameObject);
        dialog.Btn_Double.onClick(dialog.Btn_Double.gameObject);
        Run(0.5f);
        Assert.Equal(0, PlayerPrefs.GetInt("LoginGiftDouble", 0));
        // Unpaid taps leave one purchase waiting, so a later payment doubles the days once.
        Assert.Single(PaymentUnityManager.PaymentCallback.GetInvocationList());
        PhoneBilling.PayForTests = true;
        dialog.Btn_Double.onClick(dialog.Btn_Double.gameObject);
        Run(0.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("LoginGiftDouble", 0));
    }

    /// <summary>A cell as its view would hold it: each GameObject, label and sprite field gets an object of its own.</summary>
    static T NewCell<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T cell = go.AddComponent<T>();
        foreach (System.Reflection.FieldInfo field in typeof(T).GetFields())
        {
            if (field.IsStatic || field.GetValue(cell) != null) continue;
            GameObject child = new GameObject(field.Name);
            child.transform.parent = go.transform;
            if (field.FieldType == typeof(GameObject)) field.SetValue(cell, child);
            else if (typeof(Component).IsAssignableFrom(field.FieldType)) field.SetValue(cell, child.AddComponent(field.FieldType));
        }
        go.SetActive(true);
        return cell;
    }

    [Fact]
    public void TheGrowthFundIsBoughtOnlyWhenPaidAndItsReachedStepIsCollectedOnce()
    {
        WelfareGiftManager welfare = WelfareGiftManager.Instance;
        WelfareGift fund = welfare.GetGiftByType(WelfareGiftType.Chengzhang);
        WelfareGiftPackageDialog pack = NewCell<WelfareGiftPackageDialog>("Fund");
        pack.SetUp(fund, fund.type, null, GiftLayout.Top, welfare.AwardItemsList.Find(v => v.giftId == fund.id));
        int keys = Keys;

        pack.SendMessage("OnConfirmClick");
        Run(0.5f);
        Assert.False(fund.IsBuyed);
        PhoneBilling.PayForTests = true;
        pack.SendMessage("OnConfirmClick");
        Run(3f);
        Assert.True(fund.IsBuyed);
        Assert.True(Keys > keys);

        SuperMarketMgr.AddPrise(50, true);
        new GameObject("Welfare").AddComponent<WelfareDialog_GiftPackage>();
        WelfareGrowUpDialog step = NewCell<WelfareGrowUpDialog>("Step");
        step.Horizon_cell = NewCell<WelfareHorizoncell>("Cell").gameObject;
        step.Horizon_cell_root.AddComponent<UITable>();
        step.priseIcons = new UISprite[0];
        step.transform.parent = new GameObject("Steps").AddComponent<UITable>().transform;
        GrowUpReward first = welfare.GrowUpRewards[0];
        step.SetUp(first, null);
        Assert.True(step.btn_Get_obj.activeSelf);
        keys = Keys;
        step.SendMessage("OnCollect");
        Run(3f);
        Assert.True(first.AlreadyGet);
        Assert.Equal(keys + first.items[0].amount, Keys);
    }

    [Fact]
    public void ALimitedGiftIsCountedAndPaidOutOnlyWhenPaid()
    {
        Gift gift = LimitGiftMgr.Instance.GetGiftById(1);
        Assert.NotNull(gift);
        GiftItem item = NewCell<GiftItem>("Gift");
        item.Init(gift, item.titleLabel);
        int coins = Coins;

        item.OnBuyBtnClick();
        Run(0.5f);
        Assert.Equal(0, gift.GetBuyNum());
        Assert.Equal(coins, Coins);
        PhoneBilling.PayForTests = true;
        item.OnBuyBtnClick();
        Run(3f);
        Assert.Equal(1, gift.GetBuyNum());
        Assert.Equal(coins + gift.giftCfg.buyingItems.Find(v => v.key == "coin").amount, Coins);
    }

    [Fact]
    public void ACurrencyPackGivesItsKeysOnlyWhenPaid()
    {
        StoreCurrency pack = IAPManager_New.Instance.StoreCurrencyList.Find(v => v.items.Exists(i => i.key == "key"));
        WelfareStoreItem item = NewCell<WelfareStoreItem>("Pack");
        item.SetData(pack);
        int keys = Keys;

        item.OnBuyBtnClick();
        Run(3f);
        Assert.Equal(keys, Keys);
        PhoneBilling.PayForTests = true;
        item.OnBuyBtnClick();
        Run(3f);
        Assert.Equal(keys + pack.items.Find(i => i.key == "key").amount, Keys);
    }

    [Fact]
    public void TheVideoGiftGivesNothingWhenThePhoneShowsNoAd()
    {
        int keys = Keys;
        int videos = SuperMarketMgr.Instance.VideoNum;

        SuperMarket.Instance.SendMessage("OnVideoGift");
        Run(3f);

        Assert.Equal(keys, Keys);
        Assert.Equal(videos, SuperMarketMgr.Instance.VideoNum);
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(FreeVideoDialog)));
    }
}
