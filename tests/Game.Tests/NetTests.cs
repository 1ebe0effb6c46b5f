/*
 * Tests the network layer against GameServer.Server: raw Connector logins, world chat between
 * players, SocketManager's login with chat history, and CustomRequest HTTP calls. TestServer's
 * module initializer starts the host's server before any test runs. Each NetTests instance also
 * starts its own server and restores the global socket and HTTP addresses in Dispose. Login binds
 * a Connector to the local socket, connects, sends a LoginRequest, and waits until the server's
 * world holds the uid.
 */
using static EngineFrames;
using System;
using System.Threading;
using AlnoLor;
using LitJson;
using LTNet;
using UnityEngine;
using Xunit;

// Every test run has the game server stand-in up and the game's server settings pointing at it,
// as the host does at start, so no test calls the hosts the code names.
static class TestServer
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Start()
    {
        // Program sits in the Host assembly and StartServer is private static, so both are found
        // by name and called by reflection; if either is missing, loading the module throws.
        Type.GetType("Program, Host").GetMethod("StartServer", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
    }
}

// The network layer against the game server stand-in, on the engine's frame loop.
[Collection("engine")]
public class NetTests : IDisposable
{
    readonly GameServer.Server server = GameServer.Server.Start();
    /// <summary>
    /// Read before any test changes them, so Dispose can put all three back.
    /// </summary>
    readonly string socketAddr = SocketManager.ESB_SERVER_ADDR, socketAbroad = SocketManager.ESB_SERVER_ADDR_ABROAD, webAddr = CustomRequest.ip;

    public NetTests()
    {
        EngineLoop.Reset();
        // Provides NetworkManager.Connector, which the chat test uses as player 1001's connection.
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
    }

    public void Dispose()
    {
        SocketManager.ESB_SERVER_ADDR = socketAddr;
        SocketManager.ESB_SERVER_ADDR_ABROAD = socketAbroad;
        CustomRequest.ip = webAddr;
        server.Stop();
        EngineLoop.Reset();
    }

    bool LoggedIn(ulong uid)
    {
        lock (server.world) return server.world.Find(uid) != null;
    }

    Connector Login(Connector c, ulong uid)
    {
        c.BindSocket(new NetSocket("127.0.0.1", server.SocketPort));
        // up turns true only when Connect reports no error. c.Update() runs at every pump step,
        // giving the connector the chance to process its pending work.
        c.UsingAsync = true;
        bool up = false;
        c.Connect(error => up = error == null);
        Assert.True(Pump(() => { c.Update(); return up; }));
        new LoginRequest(uid, "token").Send(c);
        Assert.True(Pump(() => LoggedIn(uid)));
        return c;
    }

    [Fact]
    public void WorldChatSentByOnePlayerReachesAnother()
    {
        ChatManager.Instance.ClearChatData();
        Login(NetworkManager.Connector, 1001);
        Connector other = Login(new Connector(), 1002);

        new ChatBroardcastRequest
        {
            groupId = "world",
            content = new ChatMsg { srcUserId = 1002, srcName = "Bea", msg = "hello market" }
        }.Send(other);

        // 1001 logged in through NetworkManager's connector, and the chat it receives ends up in
        // ChatManager's worldChats.
        Assert.True(Pump(() => ChatManager.Instance.worldChats.Count > 0));
        ChatMsg got = ChatManager.Instance.worldChats[0];
        Assert.Equal(1002ul, got.srcUserId);
        Assert.Equal("Bea", got.srcName);
        Assert.Equal("hello market", got.msg);
        other.Disconnect();
    }

    // Game code joined: SocketManager logs in to the stand-in (gate login, then the game logic
    // server's) and goes online; the world chat's history then replaces what ChatManager held.
    [Fact]
    public void SocketManagerConnectsAndLogsIn()
    {
        Connector other = Login(new Connector(), 1002);
        new ChatBroardcastRequest { groupId = "world", content = new ChatMsg { srcUserId = 1002, msg = "hiring" } }.Send(other);
        // The message is stored in the server's world chat before the game logs in, so it can only
        // reach the game as history.
        Assert.True(Pump(() => { lock (server.world) return server.world.Chat("world").Count == 1; }));
        ChatManager.Instance.ClearChatData();
        // A local entry that the history has to replace.
        ChatManager.Instance.AddWorldChat(new ChatMsg { msg = "old" });

        SocketManager.ESB_SERVER_ADDR = "127.0.0.1:" + server.SocketPort;
        SocketManager.ESB_SERVER_ADDR_ABROAD = SocketManager.ESB_SERVER_ADDR;
        var center = new GameObject("GameCenter");
        // The object is inactive when the component is added, so Unity does not run the
        // component's Awake while joyId and token are still unset.
        center.SetActive(false);
        GameCenter.Instance = center.AddComponent<GameCenter>();
        GameCenter.Instance.joyId = 1001;
        GameCenter.Instance.token = "token";
        new GameObject("SocketManager").AddComponent<SocketManager>();
        // One frame lets SocketManager start before Connect is called.
        EngineLoop.Frame(0.02f);

        // CON_FREE stands for "no result yet" until the callback overwrites it.
        int result = SocketManager.CON_FREE;
        SocketManager.Instance.Connect(r => result = r);

        Assert.True(Pump(() => result != SocketManager.CON_FREE));
        Assert.Equal(SocketManager.CON_SUCCESS, result);
        Assert.True(SocketManager.Game_Enter_Server_Response);
        Assert.Equal("world", ChatManager.Instance.GroupId);
        Assert.True(Pump(() => ChatManager.Instance.worldChats.Exists(m => m.msg == "hiring")));
        // Exactly the server's one message remains; "old" has been replaced.
        Assert.Equal(new[] { "hiring" }, ChatManager.Instance.worldChats.ConvertAll(m => m.msg));
        other.Disconnect();
    }

    // A CustomRequest call goes out over HTTP and its answer reaches the caller: player 1002 asks
    // 1001 to be friends, 1001 accepts, and 1001's friend list holds 1002.
    [Fact]
    public void FriendListAfterAnAcceptedInvite()
    {
        CustomRequest.ip = server.HttpUrl;
        new GameObject("CustomRequest").AddComponent<CustomRequest>();
        JsonData answer = null;
        // Each answer's raw text is parsed as JSON for the asserts.
        Action<int, string, string> got = (state, msg, text) => answer = JsonMapper.ToObject(text);
        void As(ulong uid, Action<Action<int, string, string>> call)
        {
            // Switches the acting player by rewriting LtAddressKey and calling Start again so
            // CustomRequest picks up the new id. It then clears answer and waits for the reply.
            PlayerPrefs.SetString("LtAddressKey", uid.ToString());
            CustomRequest.Instance.Start();
            answer = null;
            call(got);
            Assert.True(Pump(() => answer != null));
        }

        As(1001, cb => CustomRequest.Instance.GetFriendList(cb));
        Assert.Equal(1, answer["data"]["friend"].Count);   // the NPC friend alone
        Assert.True((bool)answer["data"]["friend"][0]["isNpc"]);
        As(1002, cb => CustomRequest.Instance.SendAddFriendMsg("1001", cb));
        // The same invite is sent twice, and the status checked is the one returned by the second.
        As(1002, cb => CustomRequest.Instance.SendAddFriendMsg("1001", cb));
        Assert.Equal((int)CustomRequest.RequestResult.FriendRequests, (int)answer["status"]);
        As(1001, cb => CustomRequest.Instance.HandleFriendRequest("1002", 1, cb));
        As(1001, cb => CustomRequest.Instance.GetFriendList(cb));
        // Index 1, because the NPC friend stays at index 0.
        Assert.Equal(1002ul, ulong.Parse(answer["data"]["friend"][1]["joyId"].ToString()));
    }
}
