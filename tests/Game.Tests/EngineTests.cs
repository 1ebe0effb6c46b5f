/*
 * Checks the EngineLoop host itself against Unity's behaviour: scene switching, the order of
 * MonoBehaviour messages, coroutine timing and Instantiate. Each test points both ResourcesRoot
 * and PersistentDataPath at its own temp folder, so the JSON views written by View are exactly
 * what LoadScene and Resources.Load read, and Dispose puts the previous root back. Time moves only
 * through EngineLoop.Frame, so frame counts and elapsed seconds in the assertions can be traced
 * frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[Collection("engine")]
public class EngineTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initialisers run before the constructor body, so this holds the root in use before the
    /// constructor swaps in the temp folder.
    /// </summary>
    readonly string oldRoot = EngineLoop.ResourcesRoot;

    public EngineTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "Scenes"));
        EngineLoop.PersistentDataPath = dir;
        EngineLoop.ResourcesRoot = dir;
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        EngineLoop.ResourcesRoot = oldRoot;
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Writes the JSON as the path plus .prefab under the temp root; LoadScene looks under Scenes
    /// and Resources.Load by the bare path.
    /// </summary>
    void View(string path, string json) => File.WriteAllText(Path.Combine(dir, path + ".prefab"), json);

    [Fact]
    public void SplashScreenLoadsTheNextSceneAfterItsDuration()
    {
        View("Scenes/Splash", "{ \"children\": [ { \"name\": \"Splash\", \"components\": [ { \"type\": \"SplashScreen\", \"fields\": { \"LoadScenes\": \"Next\", \"duration\": 0.5 } } ] } ] }");
        View("Scenes/Next", "{ \"children\": [ { \"name\": \"Market\" } ] }");
        EngineLoop.LoadScene("Splash");
        EngineLoop.Frame(0.05f);
        Assert.NotNull(GameObject.Find("Splash"));
        // Two frames of 0.05 seconds add up to only 0.1 of the 0.5-second duration, so the scene
        // change after the 600 ms sleep shows the splash counts real time rather than frame
        // deltas.
        System.Threading.Thread.Sleep(600);
        EngineLoop.Frame(0.05f);
        Assert.Null(GameObject.Find("Splash"));
        Assert.NotNull(GameObject.Find("Market"));
        Assert.Equal("Next", Application.loadedLevelName);
    }

    /// <summary>
    /// Subclassed only to read parkTimes from outside.
    /// </summary>
    public class ParkTimer : MarketParkTimer { public int Times => parkTimes; }

    [Fact]
    public void ParkTimerCountsWholeSecondsUpToItsMax()
    {
        var timer = new GameObject("park").AddComponent<ParkTimer>();
        timer.ParkTimer(3);
        for (int i = 0; i < 29; i++) EngineLoop.Frame(0.1f);
        // 29 frames of 0.1 seconds make 2.9 seconds, which counts as 2 whole seconds; 20 more
        // reach 4.9 seconds, but the count stops at the max of 3.
        Assert.Equal(2, timer.Times);
        for (int i = 0; i < 20; i++) EngineLoop.Frame(0.1f);
        Assert.Equal(3, timer.Times);
    }

    public class Probe : MonoBehaviour
    {
        public static List<string> log = new List<string>();
        public string tag2 = "";
        void Awake() => log.Add(tag2 + "Awake");
        void OnEnable() => log.Add(tag2 + "OnEnable");
        void Start() => log.Add(tag2 + "Start");
        void Update() => log.Add(tag2 + "Update");
        void LateUpdate() => log.Add(tag2 + "LateUpdate");
        void OnDisable() => log.Add(tag2 + "OnDisable");
        void OnDestroy() => log.Add(tag2 + "OnDestroy");
    }

    [Fact]
    public void MessagesComeInUnitysOrderAndDestroyWaitsForTheEndOfTheFrame()
    {
        Probe.log.Clear();
        var go = new GameObject("probe");
        go.SetActive(false);
        var p = go.AddComponent<Probe>();
        Assert.Empty(Probe.log);                     // an inactive object isn't woken
        go.SetActive(true);
        EngineLoop.Frame(0.1f);
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate" }, Probe.log);
        Probe.log.Clear();
        Object.Destroy(go);
        Assert.True(go != null);                     // still there until the frame ends
        EngineLoop.Frame(0.1f);
        // The destroyed object still gets Update and LateUpdate in that frame; OnDisable and
        // OnDestroy come after them.
        Assert.Equal(new[] { "Update", "LateUpdate", "OnDisable", "OnDestroy" }, Probe.log);
        // After the frame both references compare equal to null, as with Unity's overloaded
        // equality for destroyed objects.
        Assert.True(go == null && p == null);
    }

    public class Runner : MonoBehaviour
    {
        public List<string> log = new List<string>();
        public IEnumerator Outer()
        {
            log.Add("outer " + Time.frameCount);
            yield return Inner();
            log.Add("after inner " + Time.frameCount);
            yield return new WaitForEndOfFrame();
            log.Add("end of frame " + Time.frameCount);
        }
        IEnumerator Inner()
        {
            yield return null;
            log.Add("inner " + Time.frameCount);
            yield return new WaitForSeconds(0.25f);
            log.Add("waited " + Time.frameCount);
        }
        IEnumerator Forever() { while (true) { log.Add("tick"); yield return null; } }
    }

    [Fact]
    public void CoroutinesWaitForFramesSecondsAndNestedRoutinesAndStop()
    {
        var r = new GameObject("runner").AddComponent<Runner>();
        r.StartCoroutine(r.Outer());
        r.StartCoroutine("Forever");
        for (int i = 0; i < 5; i++) EngineLoop.Frame(0.1f);
        // Outer runs at once up to Inner's first yield on frame 0; yield null resumes Inner on
        // frame 1; the 0.25-second wait counted from there passes on frame 4, after 0.3 seconds,
        // and Outer then reaches its end of frame within that same frame 4.
        Assert.Equal(new[] { "outer 0", "inner 1", "waited 4", "after inner 4", "end of frame 4" }, r.log.FindAll(s => s != "tick"));
        // Forever ticks once when started and once in each of the 5 frames: 6.
        Assert.Equal(6, r.log.FindAll(s => s == "tick").Count);
        r.StopCoroutine("Forever");
        EngineLoop.Frame(0.1f);
        Assert.Equal(6, r.log.FindAll(s => s == "tick").Count);
        r.StartCoroutine("Forever");
        r.gameObject.SetActive(false);              // deactivating stops coroutines too
        r.gameObject.SetActive(true);
        EngineLoop.Frame(0.1f);
        // The restart ticks once straight away, making 7, and the deactivation stops it before the
        // next frame adds any.
        Assert.Equal(7, r.log.FindAll(s => s == "tick").Count);
    }

    public class Cell : MonoBehaviour
    {
        public GameObject icon;
        public Cell[] neighbours;
        public Transform outside;
        public List<Vector3> points;
        public int price;
        int awakeCount;
        void Awake() => awakeCount++;
        public int Woken => awakeCount;
    }

    [Fact]
    public void InstantiateCopiesTheTreeWithReferencesIntoTheCopy()
    {
        var outside = new GameObject("outside").transform;
        // In fields, # names the root and #Icon or #Icon/Inner a path below it; price and points
        // are plain values.
        View("cell", "{ \"name\": \"Cell\", \"components\": [ { \"type\": \"EngineTests+Cell\", \"fields\": { \"icon\": \"#Icon\", \"neighbours\": [\"#\", \"#Icon/Inner\"], \"price\": 30, \"points\": [[1,2,3]] } } ]," +
                     " \"children\": [ { \"name\": \"Icon\", \"children\": [ { \"name\": \"Inner\", \"components\": [ { \"type\": \"EngineTests+Cell\" } ] } ] } ] }");
        var prefab = Resources.Load<Cell>("cell");
        prefab.outside = outside;
        Assert.Equal(0, prefab.Woken);              // an asset gets no messages
        var copy = Object.Instantiate(prefab);
        Assert.Equal("cell(Clone)", copy.name);          // a prefab is named after its file
        Assert.Equal(1, copy.Woken);
        // References into the prefab's own tree are redirected into the copy, while the reference
        // to an object outside it stays as it is.
        Assert.Same(copy.transform.Find("Icon").gameObject, copy.icon);
        Assert.Same(copy, copy.neighbours[0]);
        Assert.Same(copy.transform.Find("Icon/Inner").GetComponent<Cell>(), copy.neighbours[1]);
        Assert.Same(outside, copy.outside);
        Assert.Equal(30, copy.price);
        // The list is a new one holding the same values, not shared with the prefab.
        Assert.NotSame(prefab.points, copy.points);
        Assert.Equal(new Vector3(1, 2, 3), copy.points[0]);
        // The prefab's own references still point into the prefab, so Instantiate left the source
        // as it was.
        Assert.Same(prefab.transform.Find("Icon").gameObject, prefab.icon);
    }
}
