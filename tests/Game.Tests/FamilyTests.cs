/*
 * Tests the family, friend, ranking, search, rank-reward and mail features against a
 * GameServer.Server started for each test instance. Family tests log players in over sockets
 * through Connector and send request objects. The other tests load the Main scene and route web
 * calls through CustomRequest components, each bound to one uid. Tests switch the static
 * CustomRequest.Instance to choose which player the UI acts as. Every read or write of
 * server.world holds its lock, and each test waits through Pump until the expected state appears.
 */
using static EngineFrames;
using System;
using System.Linq;
using System.Threading;
using AlnoLor;
using DalsaVan;
using LTFamily;
using LTNet;
using UnityEngine;
using Xunit;

// Families, friends and rankings against the game server stand-in, on the engine's frame loop.
[Collection("engine")]
public class FamilyTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a freshly started server,
    /// which Dispose stops.
    /// </summary>
    readonly GameServer.Server server = GameServer.Server.Start();

    public FamilyTests()
    {
        // The engine is reset before NetworkManager is created, so the new manager and its
        // Connector replace whatever an earlier test left.
        EngineLoop.Reset();
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
    }

    public void Dispose()
    {
        server.Stop();
        EngineLoop.Reset();
    }

    /// <summary>
    /// Connects c to this test's server on loopback and logs uid in. It returns only after the
    /// server's world holds the player, and then it names that player.
    /// </summary>
    Connector Login(Connector c, ulong uid, string name)
    {
        c.BindSocket(new NetSocket("127.0.0.1", server.SocketPort));
        c.UsingAsync = true;
        bool up = false;
        // up turns true only when the callback reports no error, so a failed connect makes the
        // next assertion fail rather than hang.
        c.Connect(error => up = error == null);
        // Update is called inside the pump, so the connector is driven on each poll until the
        // connect callback has run.
        Assert.True(Pump(() => { c.Update(); return up; }));
        new LoginRequest(uid, "token").Send(c);
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(uid) != null; }));
        // The name can be set only after the login has arrived, because until then Find gives null
        // for this uid.
        lock (server.world) server.world.Get(uid).Name = name;
        return c;
    }

    [Fact]
    public void FamilyCreatedASecondPlayerAppliesAndTheFamilyChats()
    {
        // The singleton outlives each test, so its family info is replaced to keep a previous
        // test's family from satisfying the waits below.
        FamilyInfoMgr mgr = Singleton<FamilyInfoMgr>.Instance;
        mgr.mFamilyInfo = new FamilyInfo();
        // Ann uses the NetworkManager's own Connector, which the Send() calls without an argument
        // use. Bea's separate Connector is passed explicitly to Send(other).
        Login(NetworkManager.Connector, 2001, "Ann");
        Connector other = Login(new Connector(), 2002, "Bea");

        new FamilyCreateRequest(new FamilyCreationRequestMsg("Night Owls")).Send();
        // The name changes only when the server's answer reaches the client, so the wait confirms
        // the round trip.
        Assert.True(Pump(() => mgr.mFamilyInfo.name == "Night Owls"));
        Assert.Equal(2001ul, mgr.mFamilyInfo.leaderId);
        Assert.Equal("Ann", mgr.mFamilyInfo.leaderName);
        Assert.Equal(1, mgr.mFamilyInfo.memberAmount);

        // The second player applies to the family whose id the founder was sent; the founder
        // reads the application in the family's news.
        new FamilyApplyRequest(new FamilyApplyRequestMsg(mgr.mFamilyInfo.id)).Send(other);
        Assert.True(Pump(() => mgr.mFamilyInfo.familyNews.Count == 1));
        Assert.Equal("FamilyNewsApply|Bea", mgr.mFamilyInfo.familyNews[0]);
        // Single() also checks that creating the family made exactly one family on this fresh
        // server.
        lock (server.world) Assert.Equal(new[] { 2002ul }, server.families.Single().Applicants);

        // The founder's family chat comes back to the family's members.
        FamilyChatManager chat = new GameObject("FamilyChatManager").AddComponent<FamilyChatManager>();
        new FmChatRequest(new ChatMsg { srcUserId = 2001, srcName = "Ann", msg = "welcome" }).Send();
        Assert.True(Pump(() => chat.mFamilyChats.Count == 1));
        Assert.Equal("welcome", chat.mFamilyChats[0].msg);
        // Bea's separate connection is closed here. Ann's belongs to the NetworkManager that the
        // next engine reset replaces.
        other.Disconnect();
    }

    // The main view, with the web requests of one player (LtAddressKey) going to the stand-in.
    CustomRequest OpenMain()
    {
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        // ip is static, so from here every CustomRequest sends its web calls to this test's
        // server.
        CustomRequest.ip = server.HttpUrl;
        return Player(3001, "Ann");
    }

    CustomRequest Player(ulong uid, string name)
    {
        // The name is set before the component exists, so whatever the component fetches for this
        // uid already carries it.
        lock (server.world) server.world.Get(uid).Name = name;
        // The pref is written just before the component is added and a frame runs. The tests rely
        // on each CustomRequest keeping the uid that was current at that point, so a later Player
        // call does not change an earlier one.
        PlayerPrefs.SetString("LtAddressKey", uid.ToString());
        CustomRequest c = new GameObject("CustomRequest" + uid).AddComponent<CustomRequest>();
        EngineLoop.Frame(0.02f);
        return c;
    }

    static void Tap(string path)
    {
        GameObject go = GameObject.Find(path);
        Assert.NotNull(go);
        // DontRequireReceiver stops Unity from logging an error when nothing on the object handles
        // OnClick. The assertion above already guarantees the object exists.
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    [Fact]
    public void FriendRequestAcceptedTheFriendListedThenDeleted()
    {
        CustomRequest ann = OpenMain();
        CustomRequest bea = Player(3002, "Bea");

        // Ann sends Bea a friend request from the request dialog.
        CustomRequest.Instance = ann;
        bool sent = false;
        // The callback sets sent only when the request has completed, and the Pump below waits for
        // that.
        FriendQuestMessage.OpenPanel().Init(new MarketFriend("Bea", 3) { uid = 3002 }, () => sent = true);
        Tap("Dialogs/FriendQuestMessage/Container/Send");
        Assert.True(Pump(() => sent));

        // Bea opens her friends, accepts the invite and finds Ann on her list.
        CustomRequest.Instance = bea;
        FriendSystemManager.OpendFriendDialog();
        Tap("Dialogs/friendPanel/Container/Tabs/Invites");
        Assert.True(Pump(() => GameObject.Find("Dialogs/friendPanel/Container/Pages/Invite/Scroll/Grid/FriendSystemCell(Clone)") != null));
        Tap("Dialogs/friendPanel/Container/Pages/Invite/Scroll/Grid/FriendSystemCell(Clone)/InviteArea/Accept");
        // Accepting removes the invite from the client's list only after the server answers, so an
        // empty list means the accept went through.
        Assert.True(Pump(() => FriendSystemManager.InviteRequestList.Count == 0));

        Tap("Dialogs/friendPanel/Container/Tabs/Friends");
        Assert.True(Pump(() => FriendSystemManager.FriendList.Count == 2));   // Ann after the NPC friend
        Assert.Equal(3001ul, FriendSystemManager.FriendList[1].uid);
        FriendListContent list = GameObject.Find("Dialogs/friendPanel/Container/Pages/FriendList").GetComponent<FriendListContent>();
        Assert.Equal("Ann", list.itemList[1].nameText.text);
        // The label shows the current count and the limit joined by "|". Here that is the NPC plus
        // Ann, so 2.
        Assert.Equal("2|" + FriendSystemManager.frienCountLimit, list.friendCountText.text);

        // From Ann's details Bea deletes her again, after confirming.
        list.itemList[1].OnFriendDetails();
        // The details dialog's No label shows the friend's uid as text.
        Assert.Equal("3001", GameObject.Find("Dialogs/FriendDetails/Container/No").GetComponent<UILabel>().text);
        // As many stars as Ann's praise level row gives; below the first level (no row) none.
        MarketPriseLevelConf stars = MarketConfManager.instance.GetMarketPriseLevelConfByPriseLevel(FriendSystemManager.FriendList[1].marketLevel);
        // Math.Min caps the expected stars at 5. A row with smallLevel 7 therefore expects 5
        // active stars, and a row with smallLevel 3 expects 3.
        Assert.Equal(stars == null ? 0 : Math.Min(stars.smallLevel, 5), GameObject.Find("Dialogs/FriendDetails").GetComponent<FriendDetails>().market_level.Count(s => s.activeSelf));
        Tap("Dialogs/FriendDetails/Container/Delete");
        // Delete only opens a confirmation dialog; Button1 confirms it, and only then is the
        // removal sent.
        Tap("Dialogs/SVGenericMultifunctionDialog/Container/Button1");
        Assert.True(Pump(() => FriendSystemManager.FriendList.Count == 1));
        Assert.Single(list.itemList);
        // This checks that the removal also happened in the server's world, not only in the
        // client's list.
        lock (server.world) Assert.Empty(server.world.Get(3002).Friends);
    }

    [Fact]
    public void MarketRankingFetchedAndShownInOrder()
    {
        CustomRequest ann = OpenMain();
        // Ann's market reports its praise, as the market itself does; two other players with cloud
        // saves have more.
        long praise = SuperMarketMgr.Instance.mPrise;
        bool reported = false;
        // The callback's state must be 1 for reported to turn true, so a failed report fails the
        // Pump.
        ann.UpdateMarketLevel(praise.ToString(), (state, msg, text) => reported = state == 1);
        Assert.True(Pump(() => reported));
        lock (server.world)
        {
            foreach (var (uid, name, more) in new[] { (3002ul, "Bea", 300L), (3003ul, "Cy", 900L) })
            {
                GameServer.Player p = server.world.Get(uid);
                p.Name = name;
                // Both other players get more praise than Ann, so the expected order is Cy, Bea,
                // Ann. For example, with Ann at 100 the praise column reads 1000, 400, 100.
                p.Praise = praise + more;
                p.Role = new System.Text.Json.Nodes.JsonObject();
            }
        }

        // Opened from the market HUD, the rankings start on the market level tab.
        Tap("HUD/MarketHud/Rank");
        EngineLoop.Frame(0.02f);
        RanklistPanel panel = RanklistPanel.instance;
        // The rows are built from the server's answer, so the test waits until all three exist
        // before reading them.
        Assert.True(Pump(() => panel.grid.GetComponentsInChildren<RankTitle>().Length == 3));

        RankTitle[] rows = panel.grid.GetComponentsInChildren<RankTitle>();
        Assert.Equal(new[] { "Cy", "Bea", "Ann" }, rows.Select(r => r.tileJiazuming.text));
        Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.tilePaiming.text));
        Assert.Equal(new[] { praise + 900, praise + 300, praise }.Select(v => v.ToString()), rows.Select(r => r.tileFanrongdu.text));
        // offRank is the panel's own row for the current player. Ann is last of three.
        Assert.Equal("3", panel.offRank.tilePaiming.text);
    }

    [Fact]
    public void SearchByIdFindsAPlayerWithACloudSave()
    {
        CustomRequest.Instance = OpenMain();
        lock (server.world)
        {
            foreach (var (uid, name) in new[] { (3004ul, "Dee"), (3005ul, "Eve") })
            {
                server.world.Get(uid).Name = name;
                server.world.Get(uid).Role = new System.Text.Json.Nodes.JsonObject();
            }
        }

        // The tab opens on the recommended players; the search shows the one asked for.
        FriendSystemManager.OpendFriendDialog();
        Tap("Dialogs/friendPanel/Container/Tabs/Search");
        // The recommended list is expected to hold exactly the two players given a Role above.
        Assert.True(Pump(() => FriendSystemManager.SearchTempList.Count == 2));
        GameObject search = GameObject.Find("Dialogs/friendPanel/Container/Pages/Search");
        search.GetComponent<FriendSearchContent>().input.text = "3004";
        Tap("Dialogs/friendPanel/Container/Pages/Search/SearchBtn");

        // The search replaces the recommended list. The wait checks both the count and that the
        // one entry is uid 3004.
        Assert.True(Pump(() => FriendSystemManager.SearchTempList.Count == 1 && FriendSystemManager.SearchTempList[0].uid == 3004));
        Assert.Equal("Dee", search.GetComponent<FriendSearchContent>().itemList.Single().nameText.text);
    }

    [Fact]
    public void RankRewardOfTheLastSeasonIsCollectedOnce()
    {
        OpenMain();
        // The server's notice: second place of the market level ranking (RankType 4).
        NotifyManager.Instance.Add(new FmMessage(0, 3001, FmMessage.MSG_TYPE_RANK, "4|2"));
        // Balances are read before collecting, so the assertions below compare differences and not
        // absolute amounts.
        int coins = InventoryHelper.Currency.GetCount("coin");
        int keys = InventoryHelper.Currency.GetCount("key");

        SVUIManager.Instance.OpenDialog(Resources.Load<SVDialog>("uiprefabfolder/RanklistPanel"));
        EngineLoop.Frame(0.02f);
        Tap("Dialogs/RanklistPanel/Container/Tabs/SuperMarket");
        RankAwardPanle award = GameObject.Find("Dialogs/RankAwardPanle").GetComponent<RankAwardPanle>();
        Assert.True(award.tip2.activeSelf);
        // The two item labels give the reward of second place. Collecting below must add exactly
        // 10000 coins and 20 keys.
        Assert.Equal(new[] { "X10000", "X20" }, award.tip2.GetComponentsInChildren<RankAwardItem>().Select(i => i.numlabel.text));

        Tap("Dialogs/RankAwardPanle/Container/Collect");
        Assert.Equal(coins + 10000, InventoryHelper.Currency.GetCount("coin"));
        Assert.Equal(keys + 20, InventoryHelper.Currency.GetCount("key"));
        // Collecting removes the rank notice, so the reward cannot be taken a second time.
        Assert.Null(NotifyManager.Instance.GetRankMessageByType(RankType.MARKETLEVEL));
    }

    [Fact]
    public void MailsListedAndAllTheirAwardsTaken()
    {
        OpenMain();
        // A friend's shift in Ann's shop left her a mail with its pay.
        lock (server.world) server.world.Get(3001).Mails.Add(new GameServer.Mail { Id = "m1", Title = "work|Bea|", Coin = 300, CreateTime = GameServer.World.Now() });
        int coins = InventoryHelper.Currency.GetCount("coin");

        FriendSystemManager.OpendFriendDialog();
        Tap("Dialogs/friendPanel/Container/Tabs/Messages");
        SystemMsgContent mailbox = SystemMsgContent.instance;
        Assert.True(Pump(() => mailbox.gridDic.Count == 1));
        Assert.Equal("1", mailbox.lblMsgCount.text);
        // The cell's text is built from the mail's title, which names Bea.
        Assert.Contains("Bea", mailbox.gridDic["m1"].GetComponent<SystemMsgCell>().lblContent.text);

        Tap("Dialogs/friendPanel/Container/Pages/Messages/AllEarn");
        Assert.True(Pump(() => mailbox.gridDic.Count == 0));
        Assert.Equal(coins + 300, InventoryHelper.Currency.GetCount("coin"));
        // Taking the awards also deletes the mail in the server's world, not just in the client's
        // grid.
        lock (server.world) Assert.Empty(server.world.Get(3001).Mails);
    }
}
