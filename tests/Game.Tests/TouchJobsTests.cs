/*
 * Runs the "Main" scene frame by frame with simulated touches. It checks that a one-finger drag
 * over the market background moves the market right and ends dragging, and that two spreading
 * fingers shrink the HUD camera's orthographic size. Each test gets its own temporary data folder
 * and a freshly reset engine.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// By the player's fingers: Unity's touches reach the market through NGUI's UICamera (OnPress/OnDrag
// to the background) and the game's SVTouchManager (drag and pinch gestures to SuperMarket).
[Collection("engine")]
public class TouchJobsTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "touch-tests-" + Guid.NewGuid().ToString("N"));

    public TouchJobsTests()
    {
        Directory.CreateDirectory(dir);
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.Reset();
        EngineLoop.LoadScene("Main");
        // Waits up to 60 frames (3 simulated seconds) for SuperMarket to appear, stopping early
        // once it does.
        for (int i = 0; i < 60 && SuperMarket.Instance == null; i++) EngineLoop.Frame(0.05f);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Frame(0.05f);
    }

    [Fact]
    public void OneFingerPansTheMarketAndTwoFingersZoomIt()
    {
        Transform market = SuperMarket.Instance.transform;
        Vector3 before = market.localPosition;
        // The press only reaches the market through the hovered background object.
        UICamera.hoveredObject = GameObject.FindObjectOfType<MarketDragBg>().gameObject;
        EngineLoop.SetTouch(0, new Vector2(640, 360), TouchPhase.Began);
        Frames(1);
        for (int i = 1; i <= 5; i++)
        {
            // Moves 12 px right per frame, reaching 700 at i=5, the same spot the touch ends on.
            EngineLoop.SetTouch(0, new Vector2(640 + 12 * i, 360), TouchPhase.Moved);
            Frames(1);
        }
        EngineLoop.SetTouch(0, new Vector2(700, 360), TouchPhase.Ended);
        Frames(1);
        Assert.True(market.localPosition.x > before.x);
        Assert.False(SuperMarket.Instance.isDragging);

        // Fingers apart zoom in from the market's starting size (the view's, inside the zoom range).
        Camera hud = SVUIManager.Instance.HudCamera;
        float start = hud.orthographicSize;
        // Cleared so the two-finger gesture is not sent to the background as a drag.
        UICamera.hoveredObject = null;
        for (int i = 0; i <= 5; i++)
        {
            // The fingers start 40 px apart (620 and 660) and end 240 px apart (520 and 760).
            EngineLoop.SetTouch(0, new Vector2(620 - 20 * i, 360), i == 0 ? TouchPhase.Began : TouchPhase.Moved);
            EngineLoop.SetTouch(1, new Vector2(660 + 20 * i, 360), i == 0 ? TouchPhase.Began : TouchPhase.Moved);
            Frames(1);
        }
        Frames(10);
        Assert.True(hud.orthographicSize < start);
    }
}
