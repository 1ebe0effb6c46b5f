/*
 * Keeps a stack of game states and routes touch input to the one on top. SVTouchManager reads
 * touches each frame and builds tap, drag or pinch events. SendGesture hands each event to the
 * current state, which offers it to its listeners from newest to oldest until one handles it.
 * Pushing a state exits the old top and enters the new one, which shows its HUD; popping does the
 * reverse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A state of the game (play, market, placement): shows its HUD while on top and hands gestures to its listeners.</summary>
public class SVGameState : MonoBehaviour
{
    public GameObject HudPrefab;

    readonly List<IGestureListener> listeners = new List<IGestureListener>();

    protected virtual GameObject GetHUDPrefab()
    {
        return HudPrefab;
    }

    public virtual void OnEnterState()
    {
        GameObject hud = GetHUDPrefab();
        if (hud != null && SVUIManager.Instance != null)
        {
            SVUIManager.Instance.ShowHud(hud);
        }
    }

    public virtual void OnExitState()
    {
    }

    public virtual void Setup()
    {
    }

    public void AddListener(IGestureListener listener)
    {
        // Null and duplicate listeners are ignored, so each listener is offered a gesture at most
        // once.
        if (listener != null && !listeners.Contains(listener)) listeners.Add(listener);
    }

    public void RemoveListener(IGestureListener listener)
    {
        listeners.Remove(listener);
    }

    /// <summary>The newest listener first; the first that handles the gesture ends it.</summary>
    public bool HandleGesture(SVGestureEvent gesture)
    {
        for (int i = listeners.Count - 1; i >= 0; i--)
        {
            if (listeners[i].HandleGesture(gesture)) return true;
        }
        return false;
    }
}

/// <summary>The stack of game states: the top one is current.</summary>
public class SVGameStateManager
{
    static SVGameStateManager instance;
    public static SVGameStateManager Instance
    {
        get
        {
            if (instance == null) instance = new SVGameStateManager();
            return instance;
        }
    }

    readonly List<SVGameState> stack = new List<SVGameState>();

    public SVGameState CurrentState()
    {
        // An empty stack has no current state, and gestures then go nowhere.
        return stack.Count > 0 ? stack[stack.Count - 1] : null;
    }

    public void PushGameState(SVGameState state)
    {
        SVGameState current = CurrentState();
        // Pushing the state already on top does nothing, so it is not exited and entered again.
        if (current == state) return;
        if (current != null) current.OnExitState();
        // A state already lower in the stack is moved to the top rather than added twice; the old
        // top stays below it.
        stack.Remove(state);
        stack.Add(state);
        state.OnEnterState();
    }

    /// <summary>Pops state when it is on top: it exits and the one below enters again.</summary>
    public void PopGameState(SVGameState state)
    {
        if (state == null || CurrentState() != state) return;
        stack.RemoveAt(stack.Count - 1);
        // The state is removed before its exit runs, so during OnExitState, CurrentState already
        // returns the one below.
        state.OnExitState();
        SVGameState current = CurrentState();
        if (current != null) current.OnEnterState();
    }

    public void RemoveStateFromStack(SVGameState state)
    {
        // Removes the state without calling exit or enter, even when it is on top, so the new top
        // is not entered.
        stack.Remove(state);
    }
}

public interface IGestureListener
{
    bool HandleGesture(SVGestureEvent gesture);
}

public enum GesturePhase
{
    Start,
    Update,
    Expire
}

public class SVGestureEvent
{
    public GesturePhase Phase;
}

public class SVTapEvent : SVGestureEvent
{
    public Vector2 Position;
}

public class SVDragEvent : SVGestureEvent
{
    public Vector2 Position;
    public Vector2 Delta;
}

public class SVPinchEvent : SVGestureEvent
{
    public float CurrentDistance;
    public float DistanceDelta;
}

/// <summary>Turns the screen's touches into gestures (one finger: a tap or a drag; two: a pinch) and hands
/// them to the current game state, unless the GUI swallows them.</summary>
public class SVTouchManager : MonoBehaviour
{
    public static SVTouchManager Instance;
    public bool guiTouchSwallow;

    bool dragging;
    float pinchDistance;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (Input.touchCount >= 2)
        {
            Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
            float distance = Vector2.Distance(a.position, b.position);
            // The base distance resets whenever either finger lands. Later frames send the change
            // since the previous frame: going from 200 to 230 pixels gives a delta of 30, and the
            // base becomes 230.
            if (a.phase == TouchPhase.Began || b.phase == TouchPhase.Began) pinchDistance = distance;
            else if (distance != pinchDistance)
            {
                SendGesture(new SVPinchEvent { Phase = GesturePhase.Update, CurrentDistance = distance, DistanceDelta = distance - pinchDistance });
                pinchDistance = distance;
            }
            // With two or more fingers, only the pinch is handled that frame.
            return;
        }
        if (Input.touchCount == 0) return;
        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Moved)
        {
            // The first moved frame starts a drag and later ones update it; the delta is the
            // finger's movement since the last frame.
            SendGesture(new SVDragEvent { Phase = dragging ? GesturePhase.Update : GesturePhase.Start, Position = touch.position, Delta = touch.deltaPosition });
            dragging = true;
        }
        else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            // Lifting the finger after a drag ends the drag, and lifting without moving is a tap.
            // A canceled touch that never moved sends nothing.
            if (dragging) SendGesture(new SVDragEvent { Phase = GesturePhase.Expire, Position = touch.position });
            else if (touch.phase == TouchPhase.Ended) SendGesture(new SVTapEvent { Phase = GesturePhase.Start, Position = touch.position });
            dragging = false;
        }
    }

    public bool SendGesture(SVGestureEvent gesture)
    {
        SVGameState state = SVGameStateManager.Instance.CurrentState();
        // While guiTouchSwallow is set, every gesture is dropped and reported as unhandled.
        return !guiTouchSwallow && state != null && state.HandleGesture(gesture);
    }
}

/// <summary>Passes taps of the play state on to whoever listens.</summary>
public class PlayStateTapGestureHandler : IGestureListener
{
    static PlayStateTapGestureHandler instance;
    public static PlayStateTapGestureHandler Instance
    {
        get
        {
            if (instance == null) instance = new PlayStateTapGestureHandler();
            return instance;
        }
    }

    public event Action<SVGestureEvent> hanlers;

    public bool HandleGesture(SVGestureEvent gesture)
    {
        // Only taps are taken, and only while something subscribes. The gesture is then marked
        // handled whatever the subscribers do.
        if (!(gesture is SVTapEvent) || hanlers == null) return false;
        hanlers(gesture);
        return true;
    }
}

/// <summary>The camera over the map: pans to a point.</summary>
public class SVRtsCameraController : MonoBehaviour, IGestureListener
{
    /// <summary>
    /// The camera jumps at once to the target's x and y, keeping its z, and onArrived runs in the
    /// same call.
    /// </summary>
    public static void FocusCameraAt(Vector3 target, float zoom, Action onArrived, float duration)
    {
        Camera camera = Camera.main;
        if (camera != null)
        {
            camera.transform.position = new Vector3(target.x, target.y, camera.transform.position.z);
        }
        if (onArrived != null) onArrived();
    }

    public bool HandleGesture(SVGestureEvent gesture)
    {
        SVDragEvent drag = gesture as SVDragEvent;
        // Start and update phases move this object by minus the finger's delta, so a delta of
        // (5,0) moves it 5 units left. An expired drag is left unhandled.
        if (drag == null || drag.Phase == GesturePhase.Expire) return false;
        transform.position -= new Vector3(drag.Delta.x, drag.Delta.y, 0);
        return true;
    }
}
