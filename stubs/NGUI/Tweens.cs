// Stand-in for NGUI's tweening (UITweener, TweenRotation) and IgnoreTimeScale: a tweener moves its
// value from its start to its end over `duration` seconds of the frame loop, once, looping or back
// and forth, and switches itself off when a single run is over.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    float mLastTime;
    bool mStarted;
    float mTimeDelta;

    /// <summary>Real (unscaled) seconds since the previous call; 0 on the first.</summary>
    public float realTimeDelta { get { return mTimeDelta; } }

    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        mTimeDelta = mStarted ? Mathf.Max(0f, now - mLastTime) : 0f;
        mStarted = true;
        mLastTime = now;
        return mTimeDelta;
    }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1f;

    float mFactor;
    float mDirection = 1f;

    void Update()
    {
        mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 1f);
        if (style == Style.Loop && mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        bool finished = style == Style.Once && mFactor >= 1f;
        Sample(Mathf.Clamp01(mFactor), finished);
        if (finished) enabled = false;
    }

    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Starts a tweener of type T on go (added if missing) from the beginning.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.enabled = true;
        return comp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
    }
}
