/*
 * Checks that the market HUD's Friends button opens the friend panel, on a freshly loaded Main
 * scene.
 */
using System;
using UnityEngine;
using Xunit;

// The HUD's ways into the screens, on the engine's frame loop.
[Collection("engine")]
public class HudJobsTests : IDisposable
{
    public HudJobsTests()
    {
        EngineLoop.Reset();
        // Every test starts on Main, loaded after a reset and given one frame before any tap.
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }

    [Fact]
    public void HudFriendsButtonOpensTheFriendPanel()
    {
        GameObject.Find("HUD/MarketHud/Friends").SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineLoop.Frame(0.02f);
        Assert.NotNull(GameObject.Find("Dialogs/friendPanel/Container/Pages/FriendList"));
    }
}
