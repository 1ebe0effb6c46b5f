/*
 * Runs the Main scene against a fresh GameServer.Server on local ports, keeping saved files in a
 * temp directory of its own, and checks the online features that depend on login. The constructor
 * points the engine at that directory and SocketManager and CustomRequest at the server. Dispose
 * puts the earlier addresses and static state back, so other tests in the shared "engine"
 * collection start clean. The player is whoever has the id stored under the PlayerPrefs key
 * LtAddressKey, and Me looks that id up in the server's world. Some tests quit and reset the
 * engine partway through to model a new launch, which keeps PlayerPrefs but loses everything held
 * in memory.
 */
using static EngineFrames;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Login and what rides on it (heartbeat, the player's record, rankings, season rewards) and the
// SDK's mail and reminders through the phone, as the main view starts them against one server.
[Collection("engine")]
public class LoginSdkTests : IDisposable
{
    /// <summary>
    /// A GUID in the directory name gives each test instance its own folder, so saved files from
    /// different runs are kept apart.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "login-tests-" + Guid.NewGuid().ToString("N"));
    readonly GameServer.Server server = GameServer.Server.Start();
    /// <summary>
    /// Field initializers run before the constructor body, so these hold the global addresses from
    /// before the overwrite, ready for Dispose to restore.
    /// </summary>
    readonly string socketAddr = SocketManager.ESB_SERVER_ADDR_ABROAD, webAddr = CustomRequest.ip;

    public LoginSdkTests()
    {
        Directory.CreateDirectory(dir);
        // The data path is set before Reset, so whatever Reset sets up already sees the temp
        // directory.
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        CustomRequest.ip = server.HttpUrl;
        SocketManager.ESB_SERVER_ADDR_ABROAD = "127.0.0.1:" + server.SocketPort;
    }

    public void Dispose()
    {
        SocketManager.ESB_SERVER_ADDR_ABROAD = socketAddr;
        // The rank messages sit on the static NotifyManager instance, which lives on after the
        // test; clearing them keeps one test's reward from showing up in the next.
        NotifyManager.Instance.GetAllRankMessages().Clear();
        CustomRequest.ip = webAddr;
        // The quits below set it; a new process starts with it clear.
        MarketHudTween.isQuitting = false;
        server.Stop();
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Parses the id saved under LtAddressKey, falling back to id 0 when none is saved, and looks
    /// it up while holding the same lock on server.world that every reader here takes.
    /// </summary>
    GameServer.Player Me { get { lock (server.world) return server.world.Find(ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"))); } }

    void StartOnline()
    {
        EngineLoop.LoadScene("Main");
        // Being online is not enough on its own: the wait lasts until the server also holds the
        // player and its Role, so later checks find a complete record.
        Assert.True(Pump(() => SocketManager.socketState == SocketManager.SOCKET_ONLINE && Me != null && Me.Role != null));
    }

    /// <summary>The HUD's ranking button, then (once the panel has started) its daily turnover tab.</summary>
    static void OpenTurnoverTab()
    {
        GameObject.Find("UI Root/HUD/MarketHud/Rank").SendMessage("OnClick");
        Assert.True(Pump(() => RanklistPanel.instance != null));
        // Five 0.02 s frames let the newly started panel finish setting up before its tab gets the
        // click.
        for (int i = 0; i < 5; i++) EngineLoop.Frame(0.02f);
        GameObject.Find("UI Root/Dialogs/RanklistPanel/Container/Tabs/SuperMarketSell").SendMessage("OnClick");
    }

    [Fact]
    public void AHeartbeatGoesOutEachMinuteOnlineAndIsAnswered()
    {
        StartOnline();
        // heartBeatCount is private and static, so it is read by reflection; the asserts below
        // treat it as the number of beats sent but not yet answered.
        FieldInfo unanswered = typeof(SocketManager).GetField("heartBeatCount", BindingFlags.NonPublic | BindingFlags.Static);

        // Sixty one-second frames reach the one-minute mark, so exactly one beat is outstanding;
        // the count then returns to 0 once the reply has been handled.
        for (int i = 0; i < 60; i++) EngineLoop.Frame(1f);
        Assert.Equal(1, unanswered.GetValue(null));
        Assert.True(Pump(() => (int)unanswered.GetValue(null) == 0));
    }

    // The server stops and starts again on its ports: four unanswered beats drop the link, and the
    // game logs in anew with the id it was given (a guest's id is generated once).
    [Fact]
    public void AfterTheServerStopsAndStartsAgainTheHeartbeatsLogInAnew()
    {
        StartOnline();
        server.Stop();
        GameServer.Server again = GameServer.Server.Start(server.HttpPort, server.SocketPort);
        try
        {
            // 240 one-second frames cover four minutely beats, sent on a connection that the
            // restarted server no longer serves.
            for (int i = 0; i < 240; i++) EngineLoop.Frame(1f);
            // The new server's world starts out empty, so finding this saved id in it proves the
            // game logged in again with the same id.
            ulong me = ulong.Parse(PlayerPrefs.GetString("LtAddressKey", "0"));
            Assert.True(Pump(() => { lock (again.world) return again.world.Find(me) != null; }));
            Assert.True(Pump(() => SocketManager.socketState == SocketManager.SOCKET_ONLINE));
        }
        finally
        {
            again.Stop();
        }
    }

    [Fact]
    public void ADeletedLocalSaveComesBackFromTheServerWithTheName()
    {
        StartOnline();
        // The income is saved locally and then sent. The wait lasts until the server's stored
        // Memory JSON holds todayIncom 80, so the server has its own copy before the local file is
        // deleted.
        SuperMarketMgr.AddIncome(80);
        SVGameManager.Instance.SaveUserBlob();
        SocialNet.SendUserInfo();
        Assert.True(Pump(() => Me.Memory != null && Me.Memory.ToJsonString().Contains("\"todayIncom\":80")));
        EngineLoop.Quit();

        // The sign-in (PlayerPrefs) stays, the local save goes; the next start asks the server.
        File.Delete(Path.Combine(dir, "user_MarketRecord.blob"));
        EngineLoop.Reset();
        // The income is zeroed after Reset, so an 80 seen later can only have been restored from
        // the server's copy.
        SuperMarketMgr.Instance.mTodayIncome = 0;
        EngineLoop.LoadScene("Main");

        Assert.True(Pump(() => SuperMarketMgr.Instance.mTodayIncome == 80));
        Assert.True(File.Exists(Path.Combine(dir, "user_MarketRecord.blob")));
        // The server gave the guest its name, and the name held locally must match it after the
        // restore.
        Assert.StartsWith("Guest", Me.Name);
        Assert.Equal(Me.Name, GameRegister.getPlayerName());
    }

    [Fact]
    public void TheTurnoverTabRanksTodaysIncome()
    {
        StartOnline();
        SuperMarketMgr.AddIncome(80);
        // Settling the account is followed by a wait until the server's Money reaches 80, so the
        // ranking has a score before the panel opens.
        SuperMarket.Instance.SettleAccounts();
        Assert.True(Pump(() => Me.Money == 80));

        OpenTurnoverTab();
        Assert.True(Pump(() => GameObject.Find("UI Root/Dialogs/RanklistPanel/Container/OffRank/Score")?.GetComponent<UILabel>().text == "80"));
        // This player is the only one in the server's world, so its place is 1.
        Assert.Equal("1", GameObject.Find("UI Root/Dialogs/RanklistPanel/Container/OffRank/Place").GetComponent<UILabel>().text);
    }

    [Fact]
    public void WhenTheDayEndsTheServerSendsTheTurnoverRewardAndTheTabOffersItUntilCollectedAlsoAfterARestart()
    {
        StartOnline();
        SuperMarketMgr.AddIncome(80);
        SuperMarket.Instance.SettleAccounts();
        Assert.True(Pump(() => Me.Money == 80));

        // The server's clock jumps one day ahead, so the next SendUserInfo arrives after the day
        // with 80 income has ended.
        server.Clock = () => DateTime.UtcNow.AddDays(1);
        SocialNet.SendUserInfo();
        Assert.True(Pump(() => NotifyManager.Instance.GetRankMessageByType(RankType.MARKETSELL) != null));
        // The 5 and the 1 in this content come back below as the award's conf.type and as the
        // place formatted into its label.
        Assert.Equal("5|1", NotifyManager.Instance.GetRankMessageByType(RankType.MARKETSELL).content);
        // Not collected before quitting: the next start (a new process; the server pushes it only once) offers it.
        EngineLoop.Quit();
        // Nulling the private static instance throws away the message held in memory. The message
        // shown after the restart must therefore come from what was saved, because the server
        // pushes it only once.
        typeof(NotifyManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EngineLoop.Reset();
        StartOnline();

        OpenTurnoverTab();
        RankAwardPanle award = null;
        // The filter on conf.type 5 picks out this reward's panel among any others the tab shows.
        // The assignment inside the lambda keeps that panel for the asserts that follow.
        Assert.True(Pump(() => (award = UnityEngine.Object.FindObjectsOfType<RankAwardPanle>().FirstOrDefault(a => a.conf.type == 5)) != null));
        Assert.Equal(string.Format(LanguageConfManager.Instance.GetLanguageStrByKey("RankPlace"), 1), award.numlabel.text);
        award.transform.Find("Container/Collect").SendMessage("OnClick");
        // Collecting removes the message, so the tab no longer offers it.
        Assert.Null(NotifyManager.Instance.GetRankMessageByType(RankType.MARKETSELL));
    }

    [Fact]
    public void TheMailboxAsksThePhoneAndShowsItsAnswer()
    {
        StartOnline();
        MailBoxBtnOnUI mail = GameObject.Find("UI Root/HUD/MarketHud/MailBox").GetComponent<MailBoxBtnOnUI>();
        // A "?" that only an answer can overwrite, so reading "0" later proves a reply came back.
        mail.AlertCountText.text = "?";

        mail.SendMessage("OnClick");

        Assert.True(Pump(() => mail.AlertCountText.text == "0"));
        // With zero mails the alert badge stays hidden.
        Assert.False(mail.Alert.activeSelf);
    }

    [Fact]
    public void RemindersReachThePhoneUnderIdsUniqueAcrossLaunches()
    {
        EngineLoop.LoadScene("Main");
        // The wait lasts until the market exists and exactly two fixed reminders are registered.
        Assert.True(Pump(() => SuperMarket.Instance != null && MarketNotifyManager.instance.pushFixedIDs.Count == 2));
        int[] first = MarketNotifyManager.instance.pushFixedIDs.ToArray();
        // LocalNotifications.Scheduled is keyed by notification id, so each fixed id must be among
        // what was scheduled.
        Assert.All(first, id => Assert.True(com.lt.zdk.LocalNotifications.Scheduled.ContainsKey(id)));
        EngineLoop.Quit();

        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        Assert.True(Pump(() => SuperMarket.Instance != null));
        // Starting a stock order for good 1002 gives PushNotifyMsg a condition reminder to
        // schedule.
        StoreHouseManager.RaiseStockGoods(MarketConfManager.instance.GetGoodDataById(1002));
        MarketNotifyManager.instance.PushNotifyMsg();

        int next = MarketNotifyManager.instance.pushConditionIDs.Single();
        // The new id must not collide with the fixed ids from the previous launch, even though the
        // engine was reset in between.
        Assert.DoesNotContain(next, first);
        Assert.True(com.lt.zdk.LocalNotifications.Scheduled.ContainsKey(next));
    }
}
