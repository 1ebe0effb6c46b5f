/*
 * Exercises the game's reward features in the Main scene: daily work, random daily missions, epic
 * pass tasks with their box and level rewards, pass purchase and level buying, and the video gift.
 * The constructor points EngineLoop.PersistentDataPath at a new temporary folder, resets the
 * engine, loads Main and pumps until the login has been handled. Dispose sets back every static
 * switch a test may change and then deletes the folder. Tests tap controls through SendMessage and
 * call Run for some seconds so delayed payouts land before currencies are counted through
 * InventoryHelper.Currency. Most taps are made twice to show that a reward is paid only once.
 */
using static EngineFrames;
using System;
using System.IO;
using UnityEngine;
using Xunit;
using PhoneBilling = com.games.gp.sdks.pay.Payment;

[Collection("engine")]
public class WelfareJobsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own GUID-named folder and
    /// saved data never passes from one test to the next.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "welfare-tests-" + Guid.NewGuid().ToString("N"));

    public WelfareJobsTests()
    {
        Directory.CreateDirectory(dir);
        // The path is set before Reset and LoadScene so that anything saved while the scene loads
        // goes into this folder.
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        // Until the login's answer has counted the day's login, after any record of the server's it brings has loaded
        // (such a load replaces the currencies that a test has just been paid).
        Assert.True(Pump(() => SuperMarket.Instance != null && PlayerPrefs.GetString("Prev_Log_In_Game_Date", "") != ""));
        Run(0.5f);
    }

    public void Dispose()
    {
        // These statics are not part of the scene; PayForTests and EpicGiftPanel.instance are set
        // by the pass test, and all are returned to defaults so no test inherits another's.
        PhoneBilling.PayForTests = false;
        PaymentUnityManager.PaymentCallback = null;
        GameCenter.MonthGiftValidate = false;
        EpicGiftPanel.instance = null;
        EngineLoop.Reset();
        // The folder and everything in it are removed only after the engine has been reset.
        Directory.Delete(dir, true);
    }


    static int Coins { get { return InventoryHelper.Currency.GetCount("coin"); } }

    /// <summary>
    /// Runs 0.3 s so an opening dialog can be instantiated, then takes the first active object of
    /// type T and fails if there is none.
    /// </summary>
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
        // A tap before the reward is reached must not mark reward 1 as taken.
        first.gameObject.SendMessage("OnClick");
        Assert.False(EverydayWorkManager.instance.isWorkRewardGet(1));
        // Counting the login task reaches reward 1; coins are read after the Run, so only the
        // reward's own payout is measured.
        EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.登录游戏);
        Run(0.3f);
        int coins = Coins;

        first.gameObject.SendMessage("OnClick");
        // The second tap must pay nothing, which is why the total rises by exactly 200 and the
        // already-got tip shows.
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
        // Setting completeNum to targetNum completes the first mission without playing it.
        done.completeNum = done.targetNum;
        GameObject row = new GameObject("Row");
        DailyRandomMissin cell = row.AddComponent<DailyRandomMissin>();
        // No prefab is loaded, so each view field SetUp writes into is given a bare object by
        // hand.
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
        // Coins and keys are summed because the test does not fix the reward's kind; it only
        // checks that the total rises.
        int before = Coins + Keys;

        cell.OnclickCollect();
        Run(3f);

        Assert.True(Coins + Keys > before);
        Assert.DoesNotContain(done, missions.dailyMissionDatas);
        // The collected mission has left the list, yet the count is back at DailyCount, so a new
        // mission has taken its place.
        Assert.Equal(RandomMissionManager.DailyCount, missions.dailyMissionDatas.Count);
    }

    static int Keys { get { return InventoryHelper.Currency.GetCount("key"); } }

    /// <summary>The pass's season, as running today (the code's own end date is past).</summary>
    static void SeasonRunning(Action body)
    {
        DateTime end = EpicGiftManager.EndTime;
        EpicGiftManager.EndTime = DateTime.Now.AddDays(10);
        // The finally block restores EndTime even when an assertion inside body throws, so a
        // failure never leaves the season open for later tests.
        try { body(); } finally { EpicGiftManager.EndTime = end; }
    }

    static EpicAwardItem NewAward(string name)
    {
        // Gives the award the icon sprite and count label that its Setup writes into.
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
            // Records FinishComSupply as many times as task 2's totalTimes, which completes the
            // task so Setup shows the get button.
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
            // Two OnFinish messages raise EpicPoint by the task's point only once.
            Assert.Equal(points + stock.point, epic.EpicPoint);

            EpicTaskBox box = NewCell<EpicTaskBox>("DailyBox");
            box.Setup(epic.GetTaskPointBox(1));
            int boxCoins = Coins;
            box.SendMessage("OnOpen");
            box.SendMessage("OnOpen");
            // Box 1 is opened twice, yet after three seconds the coins have risen by 200 just
            // once.
            Run(3f);
            Assert.Equal(boxCoins + 200, Coins);

            EpicAwardItem level1 = NewAward("Level1");
            level1.Setup("coin", 100, 1);
            int coins = Coins;
            level1.OnGot();
            level1.OnGot();
            Run(3f);
            // The level 1 award is set to 100 coins; two OnGot calls still pay 100 only once.
            Assert.Equal(coins + 100, Coins);
        });
    }

    [Fact]
    public void TheEpicPassUnlocksOnlyWhenPaidAndLevelsCostKeys()
    {
        EpicGiftManager epic = EpicGiftManager.instance;
        GameObject panel = new GameObject("Pass");
        // On an inactive object the component's Awake does not run, so the panel serves only to
        // fill EpicGiftPanel.instance.
        panel.SetActive(false);
        EpicGiftPanel.instance = panel.AddComponent<EpicGiftPanel>();
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/EpicGiftBuyWindow"), false);
        EpicGiftBuyWindow window = Open<EpicGiftBuyWindow>();

        window.diamondBtn.SendMessage("OnClick");
        Run(0.5f);
        // Without PayForTests the diamond payment does not go through and the pass stays locked;
        // after setting it, the same tap unlocks it.
        Assert.False(epic.isUnLock);
        PhoneBilling.PayForTests = true;
        window.diamondBtn.SendMessage("OnClick");
        Run(0.5f);
        Assert.True(epic.isUnLock);

        // Adding 50 keys allows one level purchase; the tap costs exactly 50 keys and raises the
        // level by one, with no Run needed.
        InventoryHelper.Currency.Add("key", 50, "test");
        int keys = Keys;
        int level = epic.EpicLevel;
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/BuyLevelWindow"), false);
        EpicBuyLvWindow buyLevel = Open<EpicBuyLvWindow>();
        buyLevel.transform.Find("Container/Buy").gameObject.SendMessage("OnClick");
        Assert.Equal(level + 1, epic.EpicLevel);
        Assert.Equal(keys - 50, Keys);

        // At the top level no level is left to buy: the window offers none and takes no keys.
        epic.BuyLevel(EpicGiftManager.MaxLevel);
        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("epicGiftPrefab/BuyLevelWindow"), false);
        buyLevel = Open<EpicBuyLvWindow>();
        Assert.Equal("0", buyLevel.spendText.text);
        Assert.Equal(0, buyLevel.slider.sliderValue);
        buyLevel.transform.Find("Container/Buy").gameObject.SendMessage("OnClick");
        // The key count is still keys - 50, so the tap at the top level took nothing.
        Assert.Equal(keys - 50, Keys);
    }

    /// <summary>A cell as its view would hold it: each GameObject, label and sprite field gets an object of its own.</summary>
    static T NewCell<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        // The object stays inactive while fields are filled, so Awake runs at SetActive(true) with
        // every reference already set.
        go.SetActive(false);
        T cell = go.AddComponent<T>();
        // GetFields without flags walks only public fields. A field the component already set is
        // kept; otherwise a GameObject field gets the child and a Component field gets a component
        // of its type added to the child.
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
    public void TheVideoGiftGivesNothingWhenThePhoneShowsNoAd()
    {
        int keys = Keys;
        int videos = SuperMarketMgr.Instance.VideoNum;

        SuperMarket.Instance.SendMessage("OnVideoGift");
        // Three seconds are enough for a reward or dialog to appear, yet keys, VideoNum and the
        // absence of a FreeVideoDialog must all stay as they were.
        Run(3f);

        Assert.Equal(keys, Keys);
        Assert.Equal(videos, SuperMarketMgr.Instance.VideoNum);
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(FreeVideoDialog)));
    }
}
