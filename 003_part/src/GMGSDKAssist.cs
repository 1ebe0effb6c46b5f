using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Helpers of the SDK: rewarded videos through the ad SDK (Push), and the server's switches.</summary>
public static class GMGSDKAssist
{
    static Push mPush;

    static Push push
    {
        get
        {
            if (mPush == null)
                mPush = new Push();
            return mPush;
        }
    }

    /// <summary>Shows the video of the position; onSuccess runs only when it was watched to the end.</summary>
    public static void ShowCommonDomobVideo(int position, Action onSuccess = null, string rewardTip = null)
    {
        push.ShowAdAndVideo(position, delegate(bool result, PushType type, AdPlayResultCode reason, int time)
        {
            if (result && onSuccess != null)
                onSuccess();
        });
    }

    /// <summary>Whether the ad SDK has videos to show.</summary>
    public static bool shouldHaveVideo()
    {
        return push.hasAdType(PushType.Video);
    }

    /// <summary>The switch of the key in the server's parameters, or defaultValue when it has none.</summary>
    public static T getServerParams<T>(Dictionary<string, object> param, string key, T defaultValue)
    {
        object value;
        if (param == null || !param.TryGetValue(key, out value) || value == null)
            return defaultValue;
        try
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }
}
