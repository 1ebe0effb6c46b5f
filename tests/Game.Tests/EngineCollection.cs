using Xunit;

// Tests that run the engine stand-in's frame loop or touch its static state run one at a time.
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection : ICollectionFixture<TutorialDone> { }

/// <summary>The tests play a player past the market's tutorial, unless a test starts it again (MarketGuideManager.ClearAll).</summary>
public class TutorialDone
{
    public TutorialDone()
    {
        Apply();
    }

    public static void Apply()
    {
        foreach (string id in MarketGuideManager.MarketQuests) SVQuestManager.Instance.GetQuest(id).runtimeState = ProtoQuestState.Complete;
        FTUEManager.SetOnRails(false);
    }
}

public static class EngineFrames
{
    /// <summary>Runs frames of 0.1 s for the given game time, or until until holds.</summary>
    public static void Run(float seconds, System.Func<bool> until = null)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            UnityEngine.EngineLoop.Frame(0.1f);
            if (until != null && until()) return;
        }
    }

    /// <summary>A finger that goes down on from, moves dy pixels a frame of 0.1 s for five frames, then lifts.</summary>
    public static void Drag(UnityEngine.GameObject from, int dy)
    {
        UICamera.hoveredObject = from;
        for (int i = 0; i <= 5; i++)
        {
            UnityEngine.EngineLoop.SetTouch(0, new UnityEngine.Vector2(640, 360 + dy * i), i == 0 ? UnityEngine.TouchPhase.Began : UnityEngine.TouchPhase.Moved);
            Run(0.1f);
        }
        UnityEngine.EngineLoop.SetTouch(0, new UnityEngine.Vector2(640, 360 + dy * 5), UnityEngine.TouchPhase.Ended);
        Run(0.1f);
    }

    /// <summary>Runs frames until done holds, giving a server stand-in up to about ten seconds to answer.</summary>
    public static bool Pump(System.Func<bool> done)
    {
        for (int i = 0; i < 2000 && !done(); i++)
        {
            UnityEngine.EngineLoop.Frame(0.02f);
            System.Threading.Thread.Sleep(5);
        }
        return done();
    }

    /// <summary>Starts the game and runs frames until its save has loaded twice: the local save, then the login's record.</summary>
    public static bool StartThroughLoginRecord(System.Action start)
    {
        int loads = 0;
        System.Action counted = () => loads++;
        SVEntityChunkManager.LoadAddedEntitiesComplete += counted;
        try
        {
            start();
            return Pump(() => loads >= 2);
        }
        finally
        {
            SVEntityChunkManager.LoadAddedEntitiesComplete -= counted;
        }
    }
}

/// <summary>
/// A server stand-in of the test's own, with the game's socket (and, for web, CustomRequest) pointed at it;
/// Dispose puts the addresses back and stops it. A server that holds no cloud save of the player keeps the
/// login's record from reloading the game in the middle of a test.
/// </summary>
public sealed class OwnServer : System.IDisposable
{
    public readonly GameServer.Server Server = GameServer.Server.Start();
    readonly string addr = SocketManager.ESB_SERVER_ADDR, abroad = SocketManager.ESB_SERVER_ADDR_ABROAD, ip = CustomRequest.ip;

    public OwnServer(bool web = false)
    {
        SocketManager.ESB_SERVER_ADDR = SocketManager.ESB_SERVER_ADDR_ABROAD = "127.0.0.1:" + Server.SocketPort;
        if (web) CustomRequest.ip = Server.HttpUrl;
    }

    public void Dispose()
    {
        SocketManager.ESB_SERVER_ADDR = addr;
        SocketManager.ESB_SERVER_ADDR_ABROAD = abroad;
        CustomRequest.ip = ip;
        Server.Stop();
    }
}
