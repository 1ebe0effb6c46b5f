// Stand-in for NGUI's input side (UICamera, UIEventListener, UIButtonMessage, UIForwardEvents).
// A tap reaches an object as Unity's SendMessage("OnClick"), as NGUI's camera sends it; these
// components turn it into the delegate call or message the game set up. UICamera keeps the static
// touch state the game reads; the camera it sits on is the current camera. Each frame it hands
// Unity's touches to the object under them: OnPress(true) when a finger goes down, OnDrag(delta)
// while it moves, OnPress(false) when it lifts, then OnClick unless it moved further than a
// click allows; the mouse wheel gives OnScroll(delta). NGUI finds the object under a finger by a
// raycast; here it is hoveredObject, which the host sets to the object it touches.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification
    {
        None,
        Always,
        BasedOnDelta,
    }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject pressed;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static RaycastHit lastHit;
    public static GameObject hoveredObject;
    public static float touchClickThreshold = 40f;
    static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();

    /// <summary>The camera this sits on sends the UI's events, so it is the current one.</summary>
    void Awake()
    {
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
    }

    void Update()
    {
        if (currentCamera != GetComponent<Camera>()) return;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            if (!touches.TryGetValue(t.fingerId, out MouseOrTouch touch)) touches[t.fingerId] = touch = new MouseOrTouch();
            currentTouch = touch;
            touch.pos = t.position;
            touch.delta = t.deltaPosition;
            if (t.phase == TouchPhase.Began)
            {
                touch.pressed = hoveredObject;
                touch.totalDelta = Vector2.zero;
                touch.clickNotification = ClickNotification.Always;
                if (touch.pressed == null) continue;
                // The point where the finger meets the pressed object.
                Ray ray = currentCamera.ScreenPointToRay(t.position);
                lastHit = new RaycastHit { point = ray.GetPoint(Vector3.Dot(touch.pressed.transform.position - ray.origin, ray.direction)), collider = touch.pressed.GetComponent<Collider>() };
                touch.pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            }
            else if (t.phase == TouchPhase.Moved && touch.pressed != null)
            {
                touch.totalDelta += t.deltaPosition;
                touch.pressed.SendMessage("OnDrag", t.deltaPosition, SendMessageOptions.DontRequireReceiver);
            }
            else if ((t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && touch.pressed != null)
            {
                GameObject pressed = touch.pressed;
                touch.pressed = null;
                touches.Remove(t.fingerId);
                pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                bool click = touch.clickNotification == ClickNotification.Always ||
                    touch.clickNotification == ClickNotification.BasedOnDelta && touch.totalDelta.magnitude < touchClickThreshold;
                if (t.phase == TouchPhase.Ended && click) pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0 && hoveredObject != null) hoveredObject.SendMessage("OnScroll", scroll, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

/// <summary>On a click, sends functionName (with this object) to target, or to target and every object below it.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public bool includeChildren;

    void OnClick()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        if (target == null) target = gameObject;
        if (includeChildren)
        {
            foreach (Transform child in target.GetComponentsInChildren<Transform>())
                child.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/// <summary>Hands the chosen events on to target.</summary>
public class UIForwardEvents : MonoBehaviour
{
    public GameObject target;
    public bool onClick;
    public bool onPress;
    public bool onDrag;

    void OnClick()
    {
        if (onClick && target != null) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    void OnPress(bool pressed)
    {
        if (onPress && target != null) target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag && target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }
}
