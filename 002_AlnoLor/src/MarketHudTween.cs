/*
 * Moves, scales or shows HUD elements between a default layout and a deployed layout when
 * MarketHUDTweenManager broadcasts. Each instance subscribes in Start, unsubscribes in OnDestroy,
 * and reacts only to events whose HUDTweenType equals its own type. RaiseTween and RaiseReset are
 * the static entry points. They do nothing while the app is quitting, while no manager exists or
 * while MomentarilyPreventOtherTweens is set, and they pass fixed half-second durations. OnTween
 * builds a HOTween toward the deploy targets; OnReset builds one toward the default targets.
 */
using UnityEngine;
using Holoville.HOTween;

public class MarketHudTween : MonoBehaviour
{
    /// <summary>
    /// While true, RaiseTween and RaiseReset do nothing, so one caller can hold the HUD in place.
    /// It is static and shared by every instance.
    /// </summary>
    public static bool MomentarilyPreventOtherTweens = false;

    public HUDTweenType type;
    private const float deployDuration = .5f;
    private const float retractDuration = .5f;
    public bool performPositionTransition = true;
    public bool isPositionLocal;
    public Transform defaultPosition;
    public Transform deployPosition;
    public bool performScaleTransition;
    /// <summary>
    /// When a caller passes an offset vector, this flag makes the offset take priority over the
    /// deploy and default transforms.
    /// </summary>
    public bool useOverrideVectorIfSupplied = true;
    public Vector3 defaultScale = Vector3.one;
    public Vector3 deployScale = Vector3.one;
    /// <summary>
    /// Toggles widget visibility: deploy shows the inverse of defaultActivation, and reset restores
    /// defaultActivation.
    /// </summary>
    public bool performActivationToggle;

    public bool defaultActivation = true;

    public EaseType deployEase = EaseType.EaseOutBack;
    public EaseType retractEase = EaseType.EaseOutBack;

    /// <summary>
    /// Set on quit, so the static raisers stop calling into the manager while the scene is torn
    /// down.
    /// </summary>
    public static bool isQuitting;

    void OnApplicationQuit()
    {
        // http://answers.unity3d.com/questions/8713/how-to-capture-an-application-quit-event-on-ios.html
        isQuitting = true;
    }

    void OnDestroy()
    {
        MarketHUDTweenManager.Tween -= OnTween;
        MarketHUDTweenManager.Reset -= OnReset;
    }

    private void OnReset(HUDTweenType t, float duration, Vector2? vector)
    {
        if (t == type)
        {
            var parms = new TweenParms().Ease(retractEase);

            if (performPositionTransition)
            {
                Vector3 curPosition = new Vector3();

                // The offset is relative: a local position of (10, 20, 0) with offset (5, -5)
                // gives a target of (15, 15, 0), and z is never changed.
                if (vector.HasValue && useOverrideVectorIfSupplied)
                {
                    Vector2 offset = (Vector2)vector;
                    curPosition = transform.localPosition;
                    curPosition.x += offset.x;
                    curPosition.y += offset.y;

                    parms = parms.Prop("localPosition", curPosition);
                }
                else if (isPositionLocal)
                {
                    parms = parms.Prop("localPosition", defaultPosition.localPosition);
                }
                else
                {
                    parms = parms.Prop("position", defaultPosition.position);
                }
            }

            if (performScaleTransition)
            {
                parms.Prop("localScale", defaultScale);
            }

            if (performActivationToggle)
            {
                UIHelper.SetWidgetsVisible(gameObject, defaultActivation);
            }

            // A tween is started only when some property was added. The activation toggle above
            // still applies even when none was.
            if (parms.hasProps)
            {
                HOTween.To(transform, duration, parms);
            }
        }
    }

    private void OnTween(HUDTweenType t, float duration, Vector2? vector)
    {
        if (t == type)
        {
            var parms = new TweenParms().Ease(deployEase);

            if (performPositionTransition)
            {
                Vector3 curPosition = new Vector3();

                if (vector.HasValue && useOverrideVectorIfSupplied)
                {
                    Vector2 offset = (Vector2)vector;
                    curPosition = transform.localPosition;
                    curPosition.x += offset.x;
                    curPosition.y += offset.y;

                    parms = parms.Prop("localPosition", curPosition);
                }
                else if (isPositionLocal)
                {
                    parms = parms.Prop("localPosition", deployPosition.localPosition);
                }
                else
                {
                    parms = parms.Prop("position", deployPosition.position);
                }
            }

            if (performScaleTransition)
            {
                parms = parms.Prop("localScale", deployScale);
            }

            if (performActivationToggle)
            {
                UIHelper.SetWidgetsVisible(gameObject, !defaultActivation);
            }

            if (parms.hasProps)
            {
                HOTween.To(transform, duration, parms);
            }
        }
    }

    /// <summary>
    /// Static entry point for the retract. When a vector is given, it is an offset added to each
    /// matching element's local position.
    /// </summary>
    public static void RaiseReset(HUDTweenType t, Vector2? vector = null)
    {
        if (!isQuitting)
        {
            var manager = MarketHUDTweenManager.Instance;

            if (manager != null && !MarketHudTween.MomentarilyPreventOtherTweens)
            {
                manager.RaiseReset(t, retractDuration, vector);
            }
        }
    }

    public static void RaiseTween(HUDTweenType t, Vector2? vector = null)
    {
        if (!isQuitting)
        {
            var manager = MarketHUDTweenManager.Instance;

            if (manager != null && !MarketHudTween.MomentarilyPreventOtherTweens)
            {
                manager.RaiseTween(t, deployDuration, vector);
            }
        }
    }

    void Start()
    {
        MarketHUDTweenManager.Tween += OnTween;
        MarketHUDTweenManager.Reset += OnReset;
    }
}
