/*
 * Drives the UI widgets through scenes built from inline prefab JSON. Each test writes a scene
 * into a temporary resources folder, loads it, steps EngineLoop frames and checks what the widgets
 * did. The constructor points EngineLoop.ResourcesRoot at the fresh folder and Dispose restores
 * the previous root. The tests share the "engine" collection, so that static state is never
 * changed by two tests at once. Taps go through SendMessage("OnClick") or the host's command entry
 * point, and time moves only through explicit Frame calls, so every tween and spring advances by
 * exactly the seconds the test passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class NguiTests : IDisposable
{
    /// <summary>
    /// A GUID-named folder under the temp path, so separate runs don't share scene files.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "ngui-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body replaces the root, so this holds the
    /// value Dispose must put back.
    /// </summary>
    readonly string oldRoot = EngineLoop.ResourcesRoot;

    public NguiTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "Scenes"));
        EngineLoop.ResourcesRoot = dir;
        // Reset comes after the root is changed, so the test starts from the engine's reset state
        // on the new folder.
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        // The engine is reset first, then the shared root is restored, then the folder is removed
        // recursively with every scene the test wrote.
        EngineLoop.Reset();
        EngineLoop.ResourcesRoot = oldRoot;
        Directory.Delete(dir, true);
    }

    void Scene(string name, string json)
    {
        // Scenes are written as <root>/Scenes/<name>.prefab, the layout the constructor created
        // for LoadScene(name).
        File.WriteAllText(Path.Combine(dir, "Scenes", name + ".prefab"), json);
        EngineLoop.LoadScene(name);
        // One short 0.02 s frame lets the loaded components run their start-up before the test
        // touches them.
        EngineLoop.Frame(0.02f);
    }

    // What the host's `tap` does.
    static void Tap(string path) => GameObject.Find(path).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);

    [Fact]
    public void TappingTheOkButtonRunsTheCommentDialogsHandler()
    {
        // The OK child's UIButtonMessage names the Comment object as its target and OnOK as its
        // function, so a tap on OK reaches the dialog's OnOK, which the test sees through the onOK
        // callback.
        Scene("Comment", "{ \"children\": [ { \"name\": \"Comment\", \"components\": [ { \"type\": \"iOSCommentDialog\" } ], \"children\": [" +
            " { \"name\": \"OK\", \"components\": [ { \"type\": \"UIButtonMessage\", \"fields\": { \"target\": \"#Comment\", \"functionName\": \"OnOK\" } } ] } ] } ] }");
        int ok = 0;
        GameObject.Find("Comment").GetComponent<iOSCommentDialog>().onOK = () => ok++;
        Tap("Comment/OK");
        Assert.Equal(1, ok);
    }

    [Fact]
    public void TheHostTapsAndPressesNoButtonWhoseColliderIsDisabled()
    {
        Scene("Comment", "{ \"children\": [ { \"name\": \"Comment\", \"components\": [ { \"type\": \"iOSCommentDialog\" } ], \"children\": [ { \"name\": \"OK\", \"components\": [" +
            " { \"type\": \"BoxCollider\", \"fields\": { \"enabled\": false } }, { \"type\": \"UIButtonMessage\", \"fields\": { \"target\": \"#Comment\", \"functionName\": \"OnOK\" } } ] } ] } ] }");
        int ok = 0;
        GameObject.Find("Comment").GetComponent<iOSCommentDialog>().onOK = () => ok++;
        // The host's non-public static Command is found by reflection and fed command lines as its
        // console would be; a missing type or method makes this line throw.
        var host = Type.GetType("Program, Host").GetMethod("Command", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        host.Invoke(null, new object[] { "tap Comment/OK" });
        host.Invoke(null, new object[] { "press Comment/OK" });
        // With the OK collider disabled, neither the tap nor the press reached the handler, and
        // the press left no touch in Input.touchCount.
        Assert.Equal(0, ok);
        Assert.Equal(0, Input.touchCount);
        // Re-enabling the collider on the same object shows that the earlier refusal came from the
        // collider alone.
        GameObject.Find("Comment/OK").GetComponent<BoxCollider>().enabled = true;
        host.Invoke(null, new object[] { "tap Comment/OK" });
        Assert.Equal(1, ok);
    }

    /// <summary>
    /// Builds one tab's JSON: a UITab whose select, deSelect and clickListener point by path at its
    /// own On, Off and Button children. Tab("B", 1) references #Tabs/B/On, #Tabs/B/Off and
    /// #Tabs/B/Button, so the parent object must be named Tabs.
    /// </summary>
    static string Tab(string name, int id) =>
        "{ \"name\": \"" + name + "\", \"components\": [ { \"type\": \"UITab\", \"fields\": { \"id\": " + id + ", \"select\": \"#Tabs/" + name + "/On\"," +
        " \"deSelect\": \"#Tabs/" + name + "/Off\", \"clickListener\": \"#Tabs/" + name + "/Button\" } } ], \"children\": [ { \"name\": \"On\" }, { \"name\": \"Off\" }," +
        " { \"name\": \"Button\", \"components\": [ { \"type\": \"UIEventListener\" } ] } ] }";

    [Fact]
    public void TappingATabSelectsItThroughItsController()
    {
        Scene("Tabs", "{ \"children\": [ { \"name\": \"Tabs\", \"components\": [ { \"type\": \"TabController\", \"fields\": { \"childTabs\": [] } } ]," +
            " \"children\": [ " + Tab("A", 0) + ", " + Tab("B", 1) + " ] } ] }");
        var log = new List<string>();
        var a = GameObject.Find("Tabs/A").GetComponent<UITab>();
        var b = GameObject.Find("Tabs/B").GetComponent<UITab>();
        a.onClick = () => log.Add("A click");
        a.nonClick = () => log.Add("A non");
        b.onClick = () => log.Add("B click");
        b.nonClick = () => log.Add("B non");
        Tap("Tabs/B/Button");
        // Order matters: the other tab's nonClick runs before the tapped tab's onClick.
        Assert.Equal(new[] { "A non", "B click" }, log);
        Assert.True(b.select.activeSelf);
        Assert.False(b.deSelect.activeSelf);
        Assert.False(a.select.activeSelf);
        Assert.True(a.deSelect.activeSelf);
        Assert.Equal(0, EngineLoop.ErrorCount);
    }

    [Fact]
    public void TweenTextCountsTheLabelUpOverItsDurationAndStops()
    {
        Scene("Count", "{ \"children\": [ { \"name\": \"Coins\", \"components\": [ { \"type\": \"UILabel\", \"fields\": { \"text\": \"0\" } } ] } ] }");
        var label = GameObject.Find("Coins").GetComponent<UILabel>();
        // The label counts to 100 over 1 s; five 0.1 s frames reach 0.5 s, so the label reads 50.
        var tween = TweenText.Begin(label, 1f, 100);
        for (int i = 0; i < 5; i++) EngineLoop.Frame(0.1f);
        Assert.Equal("50", label.text);
        // Six more frames reach 1.1 s, past the duration, so the label holds the final 100 and the
        // tween has disabled itself.
        for (int i = 0; i < 6; i++) EngineLoop.Frame(0.1f);
        Assert.Equal("100", label.text);
        Assert.False(tween.enabled);
    }

    [Fact]
    public void HudElementTweensToItsDeployedPlaceAndScaleInTheFrameLoop()
    {
        Scene("Hud", "{ \"children\": [ { \"name\": \"Tweens\", \"components\": [ { \"type\": \"MarketHUDTweenManager\" } ] }," +
            " { \"name\": \"Coins\", \"components\": [ { \"type\": \"MarketHudTween\", \"fields\": { \"isPositionLocal\": true, \"performScaleTransition\": true," +
            " \"deployScale\": [2, 2, 1], \"defaultPosition\": \"#Home\", \"deployPosition\": \"#Away\", \"deployEase\": \"EaseOutSine\" } } ] }," +
            " { \"name\": \"Home\" }, { \"name\": \"Away\", \"position\": [0, 100, 0] } ] }");
        var coins = GameObject.Find("Coins").transform;
        MarketHudTween.RaiseTween(HUDTweenType.disperse);
        // Five 0.05 s frames make 0.25 s, the point the assert treats as half the tween; an
        // ease-out sine there gives 100·sin(π/4) ≈ 70.71, compared to two decimals.
        for (int i = 0; i < 5; i++) EngineLoop.Frame(0.05f);
        Assert.Equal(100f * Mathf.Sin(Mathf.PI / 4), coins.localPosition.y, 2);   // half way, eased out
        // Six more frames reach 0.55 s, past the end, so the position and the deploy scale [2, 2,
        // 1] are exact.
        for (int i = 0; i < 6; i++) EngineLoop.Frame(0.05f);
        Assert.Equal(new Vector3(0, 100, 0), coins.localPosition);
        Assert.Equal(new Vector3(2, 2, 1), coins.localScale);
    }

    [Fact]
    public void SpringPanelItemCenterScrollsTheItemToTheMiddleButNotPastTheContentsEnd()
    {
        var cells = new List<string>();
        // Six cells 100 wide at x = 0, 100, …, 500, so the content spans -50 to 550 inside a clip
        // 200 wide centred on 0.
        for (int i = 0; i < 6; i++)
            cells.Add("{ \"name\": \"C" + i + "\", \"position\": [" + i * 100 + ", 0, 0], \"scale\": [100, 100, 1], \"components\": [ { \"type\": \"UISprite\" } ] }");
        Scene("List", "{ \"children\": [ { \"name\": \"Panel\", \"components\": [ { \"type\": \"UIPanel\", \"fields\": { \"clipping\": \"SoftClip\", \"clipRange\": [0, 0, 200, 100] } }," +
            " { \"type\": \"UIDraggablePanel\", \"fields\": { \"restrictHorizontally\": true, \"restrictVertically\": false } } ], \"children\": [ " + string.Join(", ", cells) + " ] } ] }");
        var drag = GameObject.Find("Panel").GetComponent<UIDraggablePanel>();
        var panel = drag.GetComponent<UIPanel>();

        // Centring C3 at x 300 moves the panel to -300 and shifts the clip centre to +300 to
        // match; 60 frames of 0.05 s give the spring 3 s to settle.
        drag.SpringPanelItemCenter(GameObject.Find("Panel/C3").transform);
        for (int i = 0; i < 60; i++) EngineLoop.Frame(0.05f);
        Assert.Equal(-300f, panel.transform.localPosition.x, 2);
        Assert.Equal(300f, panel.clipRange.x, 2);

        // Centring C5 at 500 would put the clip's right edge at 600, past the content's end at
        // 550, so the horizontal restriction stops the clip centre at 550 − 100 = 450.
        drag.SpringPanelItemCenter(GameObject.Find("Panel/C5").transform);
        for (int i = 0; i < 60; i++) EngineLoop.Frame(0.05f);
        Assert.Equal(-450f, panel.transform.localPosition.x, 2);   // the last cell's right edge (550) on the clip's right edge
        Assert.Equal(450f, panel.clipRange.x, 2);
    }
}
