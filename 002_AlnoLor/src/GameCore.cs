using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Runs a callback after some frames, some seconds or at the end of the frame.</summary>
public class CoroutineHelper : MonoBehaviour
{
    static CoroutineHelper runner;

    static CoroutineHelper Runner
    {
        get
        {
            if (runner == null)
            {
                GameObject go = new GameObject("CoroutineHelper");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<CoroutineHelper>();
            }
            return runner;
        }
    }

    public static Coroutine StartYieldWaitFramesCallback(float frames, Action callback)
    {
        return Runner.StartCoroutine(WaitFrames((int)frames, callback));
    }

    public static Coroutine StartYieldWaitSecondsCallback(float seconds, Action callback)
    {
        return Runner.StartCoroutine(WaitSeconds(seconds, callback));
    }

    public static Coroutine StartYieldWaitFrameEndCallback(Action callback)
    {
        return Runner.StartCoroutine(WaitFrameEnd(callback));
    }

    static IEnumerator WaitFrames(int frames, Action callback)
    {
        for (int i = 0; i < frames; i++) yield return null;
        callback();
    }

    static IEnumerator WaitSeconds(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    static IEnumerator WaitFrameEnd(Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }
}

/// <summary>The build's channel: the Google Play build, not a debug build.</summary>
public static class GoogleSymble
{
    public static bool isGoogle = true;
    public static bool isDebug = false;
}

/// <summary>The first-time user experience: while on rails the tutorial leads.</summary>
public static class FTUEManager
{
    static bool onRails;

    public static bool IsOnRails()
    {
        return onRails;
    }

    public static void SetOnRails(bool value)
    {
        onRails = value;
    }
}

/// <summary>The local player's registration: name, birthday, and the register keys.</summary>
public static class GameRegister
{
    public const string PLAYERKEY_ROLESUIT = "PlayerRoleSuit";
    public const string isBuyedXSA = "isBuyedXSA";

    public static int NextConstructMarketLevel
    {
        get { return PlayerPrefs.GetInt("NextConstructMarketLevel", 1); }
        set { PlayerPrefs.SetInt("NextConstructMarketLevel", value); }
    }

    public static string PlayerBirthday
    {
        get { return PlayerPrefs.GetString("LtBirthday", string.Empty); }
        set { PlayerPrefs.SetString("LtBirthday", value); }
    }

    public static string getPlayerName()
    {
        return WWW.UnEscapeURL(PlayerPrefs.GetString("LtName", string.Empty));
    }

    /// <summary>Registers this device's player as a local guest (named once) and goes on.</summary>
    public static void PlayerRegister(Action done)
    {
        if (string.IsNullOrEmpty(getPlayerName()))
        {
            PlayerPrefs.SetString("LtName", WWW.EscapeURL("Guest" + UnityEngine.Random.Range(100000, 999999)));
            PlayerPrefs.Save();
        }
        if (done != null) done();
    }
}

/// <summary>A value that tells when it changes, and declares each value it is given.</summary>
public class BindableProperty<T>
{
    T value;

    /// <summary>Old and new value, on each change.</summary>
    public event Action<T, T> OnChanged;
    /// <summary>The new value, on each set, the same value again too: a view drawn from it
    /// (the worker popup's status, set by HudInit) is drawn anew.</summary>
    public event Action<T> OnDeclare;

    public T Value
    {
        get { return value; }
        set
        {
            T old = this.value;
            this.value = value;
            if (OnChanged != null && !EqualityComparer<T>.Default.Equals(old, value)) OnChanged(old, value);
            if (OnDeclare != null) OnDeclare(value);
        }
    }
}

/// <summary>Reusable objects by key; a new copy of the template when none is free.</summary>
public class Pool<T> where T : UnityEngine.Object
{
    readonly Dictionary<string, Stack<T>> free = new Dictionary<string, Stack<T>>();
    int size = int.MaxValue;

    public void SetSize(int size)
    {
        this.size = size;
    }

    public T Pop(string key, T template)
    {
        Stack<T> stack;
        if (free.TryGetValue(key, out stack) && stack.Count > 0) return stack.Pop();
        return UnityEngine.Object.Instantiate(template);
    }

    public void Push(string key, T item)
    {
        Stack<T> stack;
        if (!free.TryGetValue(key, out stack))
        {
            stack = new Stack<T>();
            free[key] = stack;
        }
        if (stack.Count < size) stack.Push(item);
        else UnityEngine.Object.Destroy(item);
    }

    public void Clear()
    {
        foreach (Stack<T> stack in free.Values)
        {
            foreach (T item in stack) UnityEngine.Object.Destroy(item);
        }
        free.Clear();
    }
}

/// <summary>A range of floats to draw from.</summary>
[Serializable]
public class RangeFloat
{
    public float min;
    public float max;

    public RangeFloat()
    {
    }

    public RangeFloat(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float getRandom()
    {
        return UnityEngine.Random.Range(min, max);
    }
}

/// <summary>The Chinese name of a field, shown in the editor.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class CNName : Attribute
{
    public string name;
    public bool show;

    public CNName(string name, bool show = true)
    {
        this.name = name;
        this.show = show;
    }
}

/// <summary>What a spending is for, in the consume log.</summary>
public enum ConsumeType
{
    Authorize,
    Expand,
    Unlock,
    Upgrade
}

public enum ItemUseType
{
    IUT_Expand = 2
}

/// <summary>The gender of a user icon row (UserIcons.xml @gender, an int): 0 boy, 1 girl, 2 both.</summary>
public static class GenderType
{
    public const int MALE = 0;
    public const int FEMALE = 1;
    public const int ALL = 2;
}

namespace SvGame
{
    /// <summary>Kinds of statistics the game records.</summary>
    public static class GameStat
    {
        public static class StatTypes
        {
            public const int NewDecorationPurchaseTimes = 31;
        }
    }
}

/// <summary>Loads assets by resource path.</summary>
public static class SVAssetManager
{
    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        return Resources.Load<T>(path);
    }
}

/// <summary>Plays sound events by name (the last one played is kept).</summary>
public class SVSoundManager : MonoBehaviour
{
    public static SVSoundManager Instance;
    public string lastSoundEvent;

    void Awake()
    {
        Instance = this;
    }

    public void PlaySoundEvent(string soundEvent)
    {
        lastSoundEvent = soundEvent;
    }
}

/// <summary>Puts an instance of a particle effect under a parent.</summary>
public class SVParticleEffectManager : MonoBehaviour
{
    public static SVParticleEffectManager Instance;

    void Awake()
    {
        Instance = this;
    }

    public GameObject Play(Transform parent, GameObject effect, Vector3 localPosition)
    {
        if (effect == null) return null;
        GameObject go = Instantiate(effect, parent);
        go.transform.localPosition = localPosition;
        return go;
    }
}

/// <summary>Whether the loading screen has gone.</summary>
public static class LoadingScreenController
{
    public static bool loadingClosed = true;
}
