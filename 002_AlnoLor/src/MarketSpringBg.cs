/*
 * Pans the background so a target ends up at x = y = 0 of the view. DoAction records the start and
 * end positions, and Update lerps between them over unscaled time, so the pan still runs while
 * time is scaled to zero. On arrival it sends the market-mask notice with false and runs the
 * callback once. If locked, it then keeps following the target every frame; otherwise it stops.
 */
using System;
using UnityEngine;

/// <summary>
/// 镜头跟随: added to the market's drag background; moves the background so that a target comes
/// to the middle of the view over some seconds, optionally zooming the HUD camera, then calls back.
/// </summary>
public class MarketSpringBg : MonoBehaviour
{
    public static MarketSpringBg instance;

    GameObject target;
    float duration, elapsed;
    bool lockTarget, changeCameraSize, moving, arrived;
    float fromSize, toSize;
    Vector3 fromPos, toPos;
    Action callback;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void DoAction(GameObject target)
    {
        DoAction(target, 0.5f, false);
    }

    public void DoAction(GameObject target, float second, bool lockTarget)
    {
        DoAction(target, second, lockTarget, null, false, 2f, 1.1f);
    }

    public void DoAction(GameObject target, float second, bool lockTarget, Action callback, bool changeCameraSize, float oldCameraSize, float targetCameraSize)
    {
        this.target = target;
        // The 0.01-second floor keeps the division in Update away from zero.
        this.duration = Mathf.Max(0.01f, second);
        this.lockTarget = lockTarget;
        this.callback = callback;
        this.changeCameraSize = changeCameraSize;
        fromSize = oldCameraSize;
        toSize = targetCameraSize;
        elapsed = 0;
        arrived = false;
        fromPos = transform.position;
        // The end is the start shifted back by the target's x and y. For example, a background at
        // (0,0,5) and a target at (3,-2,7) give (-3,2,5); z is kept.
        toPos = fromPos - (target.transform.position - new Vector3(0, 0, target.transform.position.z));
        toPos.z = fromPos.z;
        moving = true;
    }

    void Update()
    {
        if (!moving) return;
        elapsed += Time.unscaledDeltaTime;
        float t = Mathf.Clamp01(elapsed / duration);
        transform.position = Vector3.Lerp(fromPos, toPos, t);
        if (changeCameraSize && SVUIManager.Instance != null && SVUIManager.Instance.HudCamera != null)
        {
            SVUIManager.Instance.HudCamera.orthographicSize = Mathf.Lerp(fromSize, toSize, t);
        }
        if (t >= 1f)
        {
            // The callback is cleared before it runs, so it fires only once even while locked.
            // arrived makes the mask notice go out once when no callback was given.
            if (callback != null || !arrived)
            {
                arrived = true;
                MarketNotifications.RaiseMarketMask(false);
                Action done = callback;
                callback = null;
                if (done != null) done();
            }
            if (lockTarget && target != null)
            {
                // Keeps the target in the middle while it moves.
                Vector3 p = transform.position - target.transform.position;
                // Both ends are set to the new spot, so the next frame's lerp at t = 1 lands on it
                // exactly.
                toPos = new Vector3(p.x, p.y, transform.position.z);
                fromPos = toPos;
            }
            else
            {
                moving = false;
            }
        }
    }
}
