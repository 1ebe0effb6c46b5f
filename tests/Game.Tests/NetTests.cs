using System;
using System.Threading;
using AlnoLor;
using LTNet;
using UnityEngine;
using Xunit;

// The network layer against the game server stand-in, on the engine's frame loop.
[Collection("engine")]
public class NetTests : IDisposable
{
    readonly GameServer.Server server = GameServer.Server.Start();

    public NetTests()
    {
        EngineLoop.Reset();
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
    }

    public void Dispose()
    {
        server.Stop();
        EngineLoop.Reset();
    }

    static bool Pump(Func<bool> done)
    {
        for (int i = 0; i < 400 && !done(); i++)
        {
            EngineLoop.Frame(0.02f);
            Thread.Sleep(5);
        }
        return done();
    }

    bool LoggedIn(ulong uid)
    {
        lock (server.world) return server.world.Find(uid) != null;
    }

    Connector Login(Connector c, ulong uid)
    {
        c.BindSocket(new NetSocket("127.0.0.1", server.SocketPort));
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

        Assert.True(Pump(() => ChatManager.Instance.worldChats.Count > 0));
        ChatMsg got = ChatManager.Instance.worldChats[0];
        Assert.Equal(1002ul, got.srcUserId);
        Assert.Equal("Bea", got.srcName);
        Assert.Equal("hello market", got.msg);
        other.Disconnect();
    }
}
