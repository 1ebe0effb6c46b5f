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
    readonly GameServer.Server server = GameServer.Server.Start();

    public FamilyTests()
    {
        EngineLoop.Reset();
        new GameObject("NetworkManager").AddComponent<NetworkManager>();
        // As NetworkManager.Family registers them, while that file waits for the market's types.
        NetworkManager.Connector.Messages.Register<FamilyCreationResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, NetworkManager.FAMILY_CREATION_RESP);
        NetworkManager.Connector.Messages.Register<FamilyInfoResponse>(NetProtocols.STATELESS_MESSAGE_PROTOCOL, NetworkManager.FAMILY_INFO_RESP);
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

    Connector Login(Connector c, ulong uid, string name)
    {
        c.BindSocket(new NetSocket("127.0.0.1", server.SocketPort));
        c.UsingAsync = true;
        bool up = false;
        c.Connect(error => up = error == null);
        Assert.True(Pump(() => { c.Update(); return up; }));
        new LoginRequest(uid, "token").Send(c);
        Assert.True(Pump(() => { lock (server.world) return server.world.Find(uid) != null; }));
        lock (server.world) server.world.Get(uid).Name = name;
        return c;
    }

    [Fact]
    public void FamilyCreatedAndASecondPlayerAppliesToIt()
    {
        FamilyInfoMgr mgr = Singleton<FamilyInfoMgr>.Instance;
        mgr.mFamilyInfo = new FamilyInfo();
        Login(NetworkManager.Connector, 2001, "Ann");
        Connector other = Login(new Connector(), 2002, "Bea");

        new FamilyCreateRequest(new FamilyCreationRequestMsg("Night Owls")).Send();
        Assert.True(Pump(() => mgr.mFamilyInfo.name == "Night Owls"));
        Assert.Equal(2001ul, mgr.mFamilyInfo.leaderId);
        Assert.Equal("Ann", mgr.mFamilyInfo.leaderName);
        Assert.Equal(1, mgr.mFamilyInfo.memberAmount);

        // The second player applies to the family whose id the founder was sent; the founder
        // reads the application in the family's news.
        new FamilyApplyRequest(new FamilyApplyRequestMsg(mgr.mFamilyInfo.id)).Send(other);
        Assert.True(Pump(() => mgr.mFamilyInfo.familyNews.Count == 1));
        Assert.Equal("FamilyNewsApply|Bea", mgr.mFamilyInfo.familyNews[0]);
        lock (server.world) Assert.Equal(new[] { 2002ul }, server.families.Single().Applicants);
        other.Disconnect();
    }
}
