using System;
using UnityEngine;

/// <summary>
/// 超市HUD动画: hands RaiseTween/RaiseReset on to every MarketHudTween of the HUD through its two
/// events.
/// </summary>
public class MarketHUDTweenManager : MonoBehaviour
{
    public static MarketHUDTweenManager Instance;

    public static event Action<HUDTweenType, float, Vector2?> Tween;
    public static event Action<HUDTweenType, float, Vector2?> Reset;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    public void RaiseTween(HUDTweenType type, float duration, Vector2? vector)
    {
        if (Tween != null) Tween(type, duration, vector);
    }

    public void RaiseReset(HUDTweenType type, float duration, Vector2? vector)
    {
        if (Reset != null) Reset(type, duration, vector);
    }
}
