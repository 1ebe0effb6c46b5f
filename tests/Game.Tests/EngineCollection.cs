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
    }
}

public static class EngineFrames
{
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
}
