// Stand-in for NGUI's input side (UICamera, UIEventListener, UIButtonMessage, UIForwardEvents).
// A tap reaches an object as Unity's SendMessage("OnClick"), as NGUI's camera sends it; these
// components turn it into the delegate call or message the game set up. UICamera keeps the static
// touch state the game reads; the camera it sits on is the current camera.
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
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static RaycastHit lastHit;

    /// <summary>The camera this sits on sends the UI's events, so it is the current one.</summary>
    void Awake()
    {
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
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
