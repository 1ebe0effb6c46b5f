// Stand-in for Unity's Application, Time, Screen, Input, SystemInfo, PlayerPrefs, Debug, the yield
// instructions and the attributes. The phone is an Android one: isEditor is false, platform Android.
// Time moves only when the host (or a test) runs EngineLoop.Frame(dt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values, so the editor is never reported and the platform is always
        /// Android, whatever machine runs this.
        /// </summary>
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string identifier => EngineLoop.Identifier;
        public static string persistentDataPath => EngineLoop.PersistentDataPath;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(EngineLoop.ResourcesRoot, "StreamingAssets");
        public static string loadedLevelName => EngineLoop.LoadedScene;
        public static void LoadLevel(string name) => EngineLoop.LoadLevel(name);
        /// <summary>
        /// This only logs the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => EngineLoop.Quit();
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This is not smoothed here and equals this frame's deltaTime, where Unity averages over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            // Real time also moves only by dt here, unlike Unity, where realtimeSinceStartup
            // follows the wall clock even while frames stall.
            unscaledDeltaTime = dt; realtimeSinceStartup += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0;
            frameCount = 0; timeScale = 1;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1280 by 720 unless code assigns these fields; in Unity they are
        /// read-only and give the real display size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>The touch screen (and a mouse wheel): this frame's touches, as the host puts fingers down,
    /// moves and lifts them (EngineLoop.SetTouch, EngineLoop.Scroll). After a frame a lifted finger is gone
    /// and the others stay where they are (Stationary).</summary>
    public static class Input
    {
        internal static readonly List<Touch> current = new List<Touch>();
        internal static float scrollWheel;
        public static int touchCount => current.Count;
        public static Touch GetTouch(int index) => current[index];
        public static Touch[] touches => current.ToArray();
        /// <summary>
        /// Every axis but Mouse ScrollWheel reads 0 here; Unity reads its configured axes and
        /// throws for a name it doesn't know.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scrollWheel : 0;

        internal static void Set(int fingerId, Vector2 position, TouchPhase phase)
        {
            int i = current.FindIndex(t => t.fingerId == fingerId);
            Vector2 delta = i < 0 || phase == TouchPhase.Began ? Vector2.zero : position - current[i].position;
            var touch = new Touch { fingerId = fingerId, position = position, deltaPosition = delta, phase = phase };
            if (i < 0) current.Add(touch); else current[i] = touch;
        }

        internal static void EndFrame()
        {
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++)
                current[i] = new Touch { fingerId = current[i].fingerId, position = current[i].position, phase = TouchPhase.Stationary };
            scrollWheel = 0;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fixed 4096 MB, whatever the host has.
        /// </summary>
        public static int systemMemorySize => 4096;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        /// <summary>
        /// Output goes to standard error, and the context object is dropped.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) { Console.Error.WriteLine("warning: " + message); }
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) { Console.Error.WriteLine("exception: " + e); }
    }

    /// <summary>Key-value store kept in a JSON file (playerprefs.json: ints, floats, strings) under
    /// Application.persistentDataPath; written on Save and on quit.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store data;
        static string File => Path.Combine(EngineLoop.PersistentDataPath, "playerprefs.json");
        /// <summary>
        /// Prefs live in this JSON file, read on first use, where Unity on Android keeps them in
        /// the app's shared preferences.
        /// </summary>
        static Store Data => data ??= System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(File)) : new Store();
        internal static void Reload() { data = null; }
        static void Drop(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        public static void SetInt(string key, int value) { Drop(key); Data.ints[key] = value; }
        public static void SetFloat(string key, float value) { Drop(key); Data.floats[key] = value; }
        public static void SetString(string key, string value) { Drop(key); Data.strings[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void Save()
        {
            if (data != null) System.IO.File.WriteAllText(File, JsonSerializer.Serialize(data));
        }
    }

    // ---- yield instructions ----
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner; internal IEnumerator routine; internal string methodName;
        internal bool done; internal EngineLoop.WaitKind kind; internal int frame; internal float resumeAt;
        internal Func<bool> ready; internal Coroutine waiter;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    // ---- attributes (kept for the fields and classes that carry them; the views and Instantiate read SerializeField) ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t2) { m_Type0 = t; m_Type1 = t2; }
        public RequireComponent(Type t, Type t2, Type t3) { m_Type0 = t; m_Type1 = t2; m_Type2 = t3; }
    }
}
