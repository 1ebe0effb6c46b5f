using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The HUD's ways into the screens, and the tutorial quests, on the engine's frame loop.
[Collection("engine")]
public class HudJobsTests : IDisposable
{
    public HudJobsTests()
    {
        EngineLoop.Reset();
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

    [Fact]
    public void TutorialQuestsStartInTurnAndComplete()
    {
        MarketGuideManager.ClearAll();
        Assert.False(SVQuestManager.isQuestCompleted("QST_FTUE_SuperMarket_04"));
        for (int i = 0; i < 30; i++) EngineLoop.Frame(0.02f);
        // The robot-end quest is dropped once the robot is bought (another test may have bought it).
        Assert.All(MarketGuideManager.MarketQuests.Where(id => id != "QST_FTUE_SuperMarket_RobotEnd"), id => Assert.True(SVQuestManager.isQuestCompleted(id), id));
        Assert.False(FTUEManager.IsOnRails());
    }
}
