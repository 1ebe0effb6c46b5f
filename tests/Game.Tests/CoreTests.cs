/*
 * Drives the game's own managers through the EngineLoop host, with each test given a fresh temp
 * folder as persistent data path and a reset engine. Some tests start a manager or the Main scene,
 * change game data, save the user blob, reset and start again to see what comes back. Others check
 * the currency's refusal of overdraws, the dialog layer and its queue, and the enter and exit
 * order of the game-state stack. Frames are stepped by hand, so every check sees exactly the
 * frames run before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit never runs tests of one collection in parallel, which these need because EngineLoop and
/// the game's singletons are static and shared.
/// </summary>
[Collection("engine")]
public class CoreTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));

    public CoreTests()
    {
        Directory.CreateDirectory(dir);
        // Set before Reset, so the reset engine starts against this test's own empty folder.
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        // Reset first so the next test in the collection does not inherit this test's objects.
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    /// <summary>A start of the game: the manager wakes, and once all have started the user blob loads.</summary>
    static T Start<T>() where T : MonoBehaviour
    {
        T manager = new GameObject(typeof(T).Name).AddComponent<T>();
        // Following the summary, the first frame wakes and starts the manager and the second loads
        // the user blob, so callers should not read blob data before both have run.
        EngineLoop.Frame(0.02f);
        EngineLoop.Frame(0.02f);
        return manager;
    }

    [Fact]
    public void ASaveBeforeTheBlobHasLoadedKeepsTheSavedGame()
    {
        Start<FreeVideoManager>();
        FreeVideoManager.LastCollectCount = 5;
        SVGameManager.Instance.SaveUserBlob();

        EngineLoop.Reset();
        new GameObject("FreeVideoManager").AddComponent<FreeVideoManager>();
        // The manager exists but no frame has run, so the blob is not loaded yet; this save must
        // not overwrite the file with fresh defaults, which the check for 5 after the two frames
        // proves.
        SVGameManager.Instance.SaveUserBlob();
        EngineLoop.Frame(0.02f);
        EngineLoop.Frame(0.02f);

        Assert.Equal(5, FreeVideoManager.LastCollectCount);
    }

    [Fact]
    public void SpendingMoreThanTheBalanceLeavesItUntouched()
    {
        SVInventory currency = InventoryHelper.Currency;
        currency.Add("coin", 100, "test");
        int before = currency.GetCount("coin");
        var changes = new List<int>();
        SVEngineNotifications.InventoryCurrencyChangedHandler handler = (reason, item, delta) => changes.Add(delta);
        // Subscribed only after the Add above, so the list records just the removals; the finally
        // unsubscribes even when an assert fails, since the event is static and would stay hooked
        // into later tests.
        SVEngineNotifications.InventoryCurrencyChangedEvent += handler;
        try
        {
            Assert.False(currency.Remove("coin", before + 1, "test"));
            Assert.True(currency.Remove("coin", 40, "test"));
        }
        finally
        {
            SVEngineNotifications.InventoryCurrencyChangedEvent -= handler;
        }
        Assert.Equal(before - 40, currency.GetCount("coin"));
        // Only the successful removal raises the event, with a delta of -40; the refused removal
        // of before + 1 raises nothing and leaves the count unchanged.
        Assert.Equal(new List<int> { -40 }, changes);
    }

    [Fact]
    public void MainViewStartsTheManagersAndDialogsOpenAboveTheHud()
    {
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        Assert.NotNull(SVUIManager.Instance);
        Assert.NotNull(GlobalConfigSingleton.config);
        Assert.NotNull(FreeVideoManager.instance);

        bool confirmed = false;
        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open("Title", "Sure?", new[] { "Cancel", "OK" });
        dialog.DismissOnAnyButton = true;
        dialog.SetButtonCallbacks(() => { }, () => confirmed = true);
        Assert.Same(SVUIManager.Instance.dialogRoot, dialog.transform.parent);
        Assert.True(SVUIManager.Instance.AnyOpenDialogs());

        // Button1 is the second button, labelled OK, whose callback is the second one passed to
        // SetButtonCallbacks; the frame after the click lets the dismissed dialog's destruction
        // complete before it is looked for.
        GameObject.Find("Dialogs/SVGenericMultifunctionDialog/Container/Button1").SendMessage("OnClick");
        EngineLoop.Frame(0.02f);

        Assert.True(confirmed);
        Assert.False(SVUIManager.Instance.AnyOpenDialogs());
        Assert.Null(GameObject.Find("Dialogs/SVGenericMultifunctionDialog"));
    }

    class LoggedState : SVGameState
    {
        public static readonly List<string> log = new List<string>();
        public override void OnEnterState() { log.Add(name + " enter"); }
        public override void OnExitState() { log.Add(name + " exit"); }
    }

    [Fact]
    public void PoppingTheTopStateEntersTheOneBelowAgain()
    {
        LoggedState.log.Clear();
        var play = new GameObject("play").AddComponent<LoggedState>();
        var market = new GameObject("market").AddComponent<LoggedState>();
        SVGameStateManager states = new SVGameStateManager();

        states.PushGameState(play);
        states.PushGameState(market);
        // Popping play while market is on top changes nothing: the log below has no entry for it
        // and market stays current.
        states.PopGameState(play);
        Assert.Same(market, states.CurrentState());
        states.PopGameState(market);

        Assert.Same(play, states.CurrentState());
        // Pushing exits the state below before entering the new one, and popping the top re-enters
        // the one beneath.
        Assert.Equal(new[] { "play enter", "play exit", "market enter", "market exit", "play enter" }, LoggedState.log);
    }

    [Fact]
    public void QueuedDialogOpensWhenTheOpenOneCloses()
    {
        EngineLoop.LoadScene("Main");
        EngineLoop.Frame(0.02f);
        SVDialog view = Resources.Load<SVDialog>(SVGenericMultifunctionDialog.ViewPath);
        GameObject first = SVUIManager.Instance.OpenDialog(view);
        GameObject queued = null;

        SVUIManager.Instance.QueueDialog(view, go => queued = go);
        Assert.Null(queued);
        // No frame runs between the close and the checks, so the queued dialog is opened during
        // CloseDialog itself.
        SVUIManager.Instance.CloseDialog(first, false, false);

        Assert.NotNull(queued);
        Assert.Same(SVUIManager.Instance.dialogRoot, queued.transform.parent);
    }

    /// <summary>The game starts from the main view; the frames run until the user blob has loaded.</summary>
    static void StartGame()
    {
        EngineLoop.LoadScene("Main");
        for (int i = 0; i < 5; i++) EngineLoop.Frame(0.1f);
    }

    [Fact]
    public void MissionProgressIsRestoredAtTheNextStart()
    {
        StartGame();
        MarketMission mission = MarketConfManager.instance.marketMisssionList[0];
        mission.level = 2;
        mission.missonCompleteNum = 7;
        mission.isCollect0 = true;
        SVGameManager.Instance.SaveUserBlob();

        EngineLoop.Reset();
        StartGame();

        MarketMission restored = MarketMissionManager.instance.GetMissionById(mission.id);
        // A different instance holding the changed values shows the progress came back from the
        // saved blob, not from the object edited above.
        Assert.NotSame(mission, restored);
        Assert.Equal(2, restored.level);
        Assert.Equal(7, restored.missonCompleteNum);
        Assert.True(restored.isCollect0);
    }
}
