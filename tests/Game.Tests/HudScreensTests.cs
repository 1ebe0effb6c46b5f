using static EngineFrames;
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The HUD's entries and the screens they open, from the main view as the host starts it.
[Collection("engine")]
public class HudScreensTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "hud-screens-tests-" + Guid.NewGuid().ToString("N"));
    // The login's socket goes to a server of the test's own, which holds no cloud save: each start uploads
    // its save, and the shared server's record of it, sent at the next login, would reload the game at
    // whatever frame it arrives, in the middle of a test, undoing what the test did since the start.
    OwnServer own;

    public HudScreensTests()
    {
        Directory.CreateDirectory(dir);
        own = new OwnServer();
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        Run(0.5f);
    }

    public void Dispose()
    {
        com.games.gp.sdks.ad.AdSDKApi.VideoForTests = false;
        EpicGiftManager.EndTime = SeasonEnd;
        EpicGiftPanel.instance = null;
        TutorialDone.Apply();
        EngineLoop.Reset();
        own.Dispose();
        Directory.Delete(dir, true);
    }


    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, path);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        Run(0.2f);
    }

    const string Hud = "UI Root/HUD/MarketHud/";
    static readonly DateTime SeasonEnd = EpicGiftManager.EndTime;

    static int Coins { get { return InventoryHelper.Currency.GetCount("coin"); } }
    static int Keys { get { return InventoryHelper.Currency.GetCount("key"); } }

    [Fact]
    public void TheMissionPanelOpensFromTheHudAndAFinishedDailyMissionIsCollected()
    {
        RandomMission done = RandomMissionManager.instance.dailyMissionDatas[0];
        done.completeNum = done.targetNum;
        Tap(Hud + "Missions");
        const string panel = "UI Root/Dialogs/MarketMissionPanel/Container/";
        Tap(panel + "Tabs/Daily");
        Assert.Null(GameObject.Find(panel + "DailyPage/Grid/Mission1/Collect"));
        int before = Coins + Keys;

        Tap(panel + "DailyPage/Grid/Mission0/Collect");
        Run(3f);

        Assert.True(Coins + Keys > before);
        Assert.DoesNotContain(done, RandomMissionManager.instance.dailyMissionDatas);
        Tap(panel + "Close");
        Run(0.5f);
        Assert.Null(GameObject.Find("UI Root/Dialogs/MarketMissionPanel"));
    }

    [Fact]
    public void AHouseMissionsGoLeadsToTheHousesNotTheStorehouseFromTheirLevel()
    {
        RandomMissionManager.instance.dailyMissionDatas[0] = new RandomMission { missionType = RandomMission.RandomMissionType.HouseUp, missionName = "house", MissionDesc = "ZDaily_HouseUp", targetNum = 1 };
        SuperMarketMgr.Instance.mPrise = 0;
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_House").runtimeState = ProtoQuestState.Ready;
        Tap(Hud + "Missions");
        const string panel = "UI Root/Dialogs/MarketMissionPanel/Container/";
        Tap(panel + "Tabs/Daily");

        // Below praise level 7 the houses answer as a tap on them does, and the house quest does not start.
        Tap(panel + "DailyPage/Grid/Mission0/Go");
        Assert.Equal("Unlocks at level 7", GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);
        Assert.Null(GameObject.Find("UI Root/Dialogs/MarketJzUpGradePanel"));
        Assert.False(MarketGuideManager.IsQuestRunning("QST_FTUE_SuperMarket_House"));

        SuperMarketMgr.Instance.mPrise = 6350;
        Tap(panel + "DailyPage/Grid/Mission0/Go");
        Assert.Null(GameObject.Find("UI Root/Dialogs/StoreHousePanel"));
        Assert.NotNull(GameObject.Find("UI Root/Dialogs/MarketJzUpGradePanel/Scroll/Grid/MarketHouseUpGradeItem(Clone)"));
    }

    [Fact]
    public void TheHudAvatarOpensItsPanelAndShowsTheChosenIcon()
    {
        UISprite avatar = GameObject.Find(Hud + "UserIcon").GetComponent<UISprite>();
        Assert.Equal("icon_14", avatar.spriteName);
        PlayerPrefs.SetInt("LtSex", 1);
        Tap(Hud + "UserIcon");
        const string panel = "UI Root/Dialogs/MarketIconPanel/Container/";
        Tap(panel + "Scroll/Grid/MarketIconCell16");
        Assert.Equal("icon_14", avatar.spriteName);

        Tap(panel + "Use");

        Assert.Equal("icon_16", avatar.spriteName);
        Assert.Equal(16, PlayerPrefs.GetInt("LtIconId", 14));
        // The default avatar is listed for either sex, so the player can go back to it.
        Tap(panel + "Scroll/Grid/MarketIconCell14");
        Tap(panel + "Use");
        Assert.Equal("icon_14", avatar.spriteName);
    }

    [Fact]
    public void TheHudMovesAsideForTheUpgradePanelAndComesBack()
    {
        Transform hud = GameObject.Find(Hud + "Store").transform;
        // The daily work button's badge shows once a reward is reached (the login's points).
        EverydayWorkManager.instance.taskData.tasksDone.Clear();
        EverydayWorkManager.instance.taskData.tasksRwdGet.Clear();
        EverydayWorkManager.instance.RaiseWorkTaskDone(EverydayWorkManager.EverydayWorkType.登录游戏);
        Assert.True(GameObject.Find(Hud + "DailyWork/Tip") != null);
        const string shelf = "UI Root/Dialogs/Market_LV_1/Shelves/Shelf1";
        Tap(shelf);
        Tap(shelf + "/Pos/MarketShelfOpreration(Clone)/Upgrade");
        Run(1f);
        Assert.Equal(-1000f, hud.localPosition.y, 1);

        Tap("UI Root/Dialogs/MarketUpgradepanel/Cancel");
        Run(1f);

        Assert.Equal(0f, hud.localPosition.y, 1);

        // The factory's dialog moves it aside too, and its Close brings it back.
        SuperMarketMgr.Instance.mPrise = 6400;
        Tap("UI Root/Dialogs/Market_LV_1/Factory");
        Run(1f);
        Assert.Equal(-1000f, hud.localPosition.y, 1);
        Tap("UI Root/Dialogs/GoodsUpGradeDialog/Container/Close");
        Run(1f);
        Assert.Equal(0f, hud.localPosition.y, 1);
    }

    [Fact]
    public void ACelebritysArrivalIsAnnouncedByNameAndItsFansGreetItInOneLanguage()
    {
        // An empty data folder, so the shelf set below is not replaced by the constructor's save once it loads.
        EngineLoop.PersistentDataPath = Path.Combine(dir, "celebrity");
        EngineLoop.Reset();
        MarketStarNpcManager.coolDown2Time = 0;
        MarketStarNpcManager.NpcRecord.Clear();
        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        SuperMarketMgr.Instance.shelfDatas.Add(new MarketShelfData(1, 1) { cur_goodId = 1001, state = MarketShelfState.OnSell });
        SuperMarketMgr.Instance.shelfGoodsDatas.Add(new MarketShelfGoodData { id = 1001, shelfId = 1, authorize = true, totalNum = 10, remainNum = 10 });
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        SuperMarketMgr.AddPrise(1000, true);
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_StarNpc").runtimeState = ProtoQuestState.Complete;
        MarketStarNpcManager.instance.setNpcUnlock(1);
        Run(3f, () => MarketStarNpcManager.instance.taskList.taskList.Count > 0);

        MarketStarNpcManager.instance.taskList.taskList[0].leftSeconds = 0;
        Run(1f, () => MarketStarNpcBuyer.instance != null);

        string name = MarketConfManager.instance.marketStarNpcs[1].name;
        Assert.Equal(name, GameObject.Find(Hud + "StarNpcIncomming/Description").GetComponent<UILabel>().text);
        Run(5f, () => MarketStarNpcManager.instance.GetStarNpcs().Exists(f => f.Bubble.gameObject.activeSelf));
        MarketStarNpcFans fan = MarketStarNpcManager.instance.GetStarNpcs().Find(f => f.Bubble.gameObject.activeSelf);
        Assert.Equal(name + " is here!", fan.Bubble.desc.text);
        Run(MarketHud.StarNpcNoticeSeconds + 1f);
        Assert.Null(GameObject.Find(Hud + "StarNpcIncomming"));
    }

    [Fact]
    public void TheFreeVideoButtonShowsOnlyWithAVideoAndItsDialogGivesTheKeys()
    {
        SuperMarketMgr.AddPrise(1000, true);
        const string button = "UI Root/Dialogs/Market_LV_1/FreeVideo/Button";
        Run(0.5f);
        Assert.Null(GameObject.Find(button));
        com.games.gp.sdks.ad.AdSDKApi.VideoForTests = true;
        Run(0.5f);

        Tap(button);
        Run(2.5f);
        Tap("UI Root/Dialogs/FreeVideoDialog/Container/Cells/Cell2");
        int keys = Keys;
        Run(6f);

        Assert.Equal(keys + 2, Keys);
        Assert.Equal(1, FreeVideoManager.LastCollectCount);
    }

    [Fact]
    public void TheEpicPassEntryStaysHiddenAfterItsSeasonAndOpensThePassWhileOneRuns()
    {
        Assert.True(EpicGiftManager.instance.IsEnd);
        Assert.Null(GameObject.Find(Hud + "EpicGift/Button"));

        // The test moves the season's end for itself: a season running for a month more.
        EpicGiftManager.EndTime = DateTime.Now.AddDays(30);
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        Run(3f, () => SuperMarket.Instance != null);
        SuperMarketMgr.AddPrise(1000, true);
        Run(0.5f);
        Tap(Hud + "EpicGift/Button");
        const string panel = "UI Root/Dialogs/MonthlyTasks/Container/";
        Assert.NotNull(EpicGiftPanel.instance);

        // Three restocks finish the daily stock task; its points (and the login's) open the daily box.
        for (int i = 0; i < 3; i++) EpicGiftManager.instance.RecordTask(3, 0);
        Tap(panel + "Tabs/Daily");
        EpicTaskItem row;
        while ((row = Array.Find(EpicGiftPanel.instance.GetComponentsInChildren<EpicTaskItem>(), r => r.getBtn.activeSelf)) != null)
        {
            row.getBtn.SendMessage("OnClick");
        }
        Assert.True(EpicGiftManager.instance.dailyPoint >= 20);
        int coins = Coins;
        Tap(panel + "Task/BoxBar/Box1");
        Run(3f);
        Assert.Equal(coins + 200, Coins);

        // The pass is bought through the store, which answers unpaid.
        Tap(panel + "Tabs/Reward");
        Tap(panel + "Reward/Buy");
        Tap("UI Root/Dialogs/EpicGiftBuyWindow/Container/Diamond");
        Run(1f);
        Assert.False(EpicGiftManager.instance.isUnLock);
    }

    [Fact]
    public void TheRobotEndQuestRunsAfterTheOthersUntilTheRobotPageIsSeen()
    {
        SuperMarketMgr.Instance.RobotEndTime = 0;
        SVQuestManager.Instance.GetQuest("QST_FTUE_SuperMarket_RobotEnd").runtimeState = ProtoQuestState.Ready;
        Run(0.3f);
        Assert.True(FTUEManager.IsOnRails());
        Tap(Hud + "Store");
        Tap("UI Root/Dialogs/StorePanel/Container/Welfare");
        Tap("UI Root/Dialogs/WelfareDialog/Container/Tabs/Robot");
        Assert.True(MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_RobotEnd"));
        Assert.False(FTUEManager.IsOnRails());
    }

    [Fact]
    public void ANewPlayerIsGuidedToTheFirstRestockThenTheHudComesBack()
    {
        // A new player: an empty data folder (the save of the constructor's start has the tutorial done).
        EngineLoop.PersistentDataPath = Path.Combine(dir, "new");
        EngineLoop.Reset();
        SuperMarketMgr.Instance.shelfDatas.Clear();
        SuperMarketMgr.Instance.shelfGoodsDatas.Clear();
        StoreHouseManager.StoreHouseStorageList.Clear();
        MarketGuideManager.ClearAll();
        EngineLoop.LoadScene("Main");
        Run(2f, () => SuperMarket.Instance != null);
        Run(0.5f);
        Assert.True(FTUEManager.IsOnRails());
        Assert.Null(GameObject.Find(Hud.TrimEnd('/')));
        Assert.Equal(LanguageConfManager.Instance.GetLanguageStrByKey("ZQuestRestock"), GameObject.Find("UI Root/Dialogs/InfoToaster(Clone)/Label").GetComponent<UILabel>().text);

        const string shelf = "UI Root/Dialogs/Market_LV_1/Shelves/Shelf1";
        Tap(shelf);
        // The quest guides no upgrade: the popup's Upgrade opens nothing.
        Tap(shelf + "/Pos/MarketShelfOpreration(Clone)/Upgrade");
        Assert.Null(GameObject.Find("UI Root/Dialogs/MarketUpgradepanel"));
        Tap(shelf + "/Pos/MarketShelfOpreration(Clone)/Restock");
        const string biscuits = "UI Root/Dialogs/MarketRestockPanel/Grid/shangping(Clone)binggan";
        // The guided good is licensed for free and its first units put in storage, then on the shelf.
        Tap(biscuits);
        Assert.False(MarketGuideManager.IsQuestCompleted("QST_FTUE_SuperMarket_04"));
        Tap(biscuits);
        Run(0.5f);

        Assert.Equal(3001, SuperMarketMgr.Instance.shelfDatas.Find(v => v.id == 1).cur_goodId);
        // The other quests wait off rails for their triggers.
        Assert.All(Array.FindAll(MarketGuideManager.MarketQuests, id => id != "QST_FTUE_SuperMarket_04"), id => Assert.False(MarketGuideManager.IsQuestCompleted(id), id));
        Assert.False(FTUEManager.IsOnRails());
        Assert.NotNull(GameObject.Find(Hud.TrimEnd('/')));
        // What the HUD sets up as the market opens is done though the tutorial hid it at once.
        Assert.NotNull(GameObject.Find(Hud + "Build"));
    }

    [Fact]
    public void TheDailyWorkDetailWindowOpensFromARowAndCloses()
    {
        Tap(Hud + "DailyWork");
        Tap("UI Root/Dialogs/EverydayWorkDialog/Container/Grid/Item(Clone)/Detail");
        const string detail = "UI Root/Dialogs/EverydayWorkDetailDiaog";
        Assert.NotNull(GameObject.Find(detail + "/Container/Times"));

        Tap(detail + "/Container/Close");
        Run(0.2f);

        Assert.Null(GameObject.Find(detail));
        Assert.NotNull(GameObject.Find("UI Root/Dialogs/EverydayWorkDialog"));
    }

    [Fact]
    public void AFinishedAchievementIsCollectedOnTheMissionPanelsMainTab()
    {
        MarketMission login = MarketMissionManager.instance.GetMissionById(18);
        login.missonCompleteNum = login.targets[0];
        Tap(Hud + "Missions");
        const string grid = "UI Root/Dialogs/MarketMissionPanel/Container/MainPage/Grid/";
        Assert.Null(GameObject.Find(grid + "Mission1/Collect"));
        int before = Coins;

        Tap(grid + "Mission18/Collect");
        Run(3f);

        Assert.Equal(before + 100, Coins);
        Assert.True(login.isCollect0);
        Assert.Null(GameObject.Find(grid + "Mission18/Collect"));
        Assert.Equal("5/20", GameObject.Find(grid + "Mission18/Process").GetComponent<UILabel>().text);
    }

    [Fact]
    public void WhileASeasonRunsASavedPraiseLevelShowsTheEpicPassEntryAtTheStart()
    {
        SuperMarketMgr.Instance.mPrise = 1000;
        SVGameManager.Instance.SaveUserBlob();
        // The test moves the season's end for itself; the next start has no level until the save loads.
        EpicGiftManager.EndTime = DateTime.Now.AddDays(30);
        EngineLoop.Reset();
        SuperMarketMgr.Instance.mPrise = 0;
        EngineLoop.LoadScene("Main");
        Run(3f, () => GameObject.Find(Hud + "EpicGift/Button") != null);

        Assert.NotNull(GameObject.Find(Hud + "EpicGift/Button"));
    }
}
