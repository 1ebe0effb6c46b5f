// The start: does Unity's part and no more. Starts the game server stand-in (StartServer, host/GameServerStart.cs),
// loads the main view Scenes/Main, runs frames at a fixed step of 1/30 s of game time (kept level with the clock)
// and reads commands from standard input, one per frame:
//   tap PATH    taps the active object at PATH the way NGUI's UICamera does: SendMessage("OnClick"); refused, as
//               by NGUI, when its collider is disabled (also `press`). A PATH goes
//               from a root down; NAME#N is the N-th active object of that name under one parent
//   show        prints the screen as text: every active object's path, with the text of its labels and a camera's size
//   show PATH   the same for the object at PATH and below, with where each is on the screen
//   press PATH / release   a finger goes down on the object at PATH and stays (Unity's touch, which NGUI's UICamera
//               hands to it: OnPress(true), OnPress(false) and OnClick); `frames N` between them holds it
//   drag PATH DX DY        the finger moves DX, DY pixels (OnDrag; the game's touch manager sees a drag)
//   pinch D     two fingers move D pixels apart (the game's touch manager sees a pinch: the market zooms)
//   scroll PATH D          the mouse wheel turns D over the object at PATH (OnScroll)
//   type PATH TEXT         types TEXT into the input at PATH (UICamera's OnSelect, then OnInput)
//   frames N    runs N frames at once
//   pause / resume   the phone sends the app to the background and back (OnApplicationPause); no frame
//               runs while paused, real time goes on (`sleep` in the input)
//   quit        (or the end of input) ends the run as Unity does: OnApplicationQuit to all, then exit 0
// Settings (command line): `--data DIR` the player's data folder (Application.persistentDataPath); the
// server settings and `serve` are in host/GameServerStart.cs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

static partial class Program
{
    const float Step = 1f / 30;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double gameTime;
    static bool paused;

    static partial void StartServer();

    static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "serve") return Serve(args);
        string data = Setting(args, "--data");
        if (data != null) EngineLoop.PersistentDataPath = System.IO.Path.GetFullPath(data);
        StartServer();
        EngineLoop.LoadScene("Main");
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string l;
            while ((l = Console.In.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        while (true)
        {
            if (!paused)
            {
                EngineLoop.Frame(Step);
                gameTime += Step;
            }
            double ahead = gameTime - clock.Elapsed.TotalSeconds;
            if (lines.TryTake(out var line, paused ? Timeout.Infinite : ahead > 0 ? (int)(ahead * 1000) : 0))
            {
                if (!Command(line.Trim())) break;
            }
            else if (lines.IsCompleted) break;
        }
        EngineLoop.Quit();
        Console.Out.Flush();
        return 0;
    }

    static bool Command(string line)
    {
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        GameObject go;
        if (paused && cmd != "resume" && cmd != "show" && cmd != "quit" && cmd != "")
        {
            Console.WriteLine(cmd + ": the app is paused, nothing runs until resume");
            return true;
        }
        switch (cmd)
        {
            case "": break;
            case "quit": return false;
            case "show" when arg.Length > 0:
                go = Find(cmd, arg);
                if (go != null) Print(go.transform, go.transform.parent == null ? "" : PathOf(go.transform.parent), true);
                break;
            case "show": Show(); break;
            case "press":
                go = Find(cmd, arg);
                if (go != null && Touchable(cmd, go)) Press(go);
                break;
            case "release":
                if (Input.touchCount == 0) Console.WriteLine("release: no finger is down");
                else EngineLoop.SetTouch(0, Input.GetTouch(0).position, TouchPhase.Ended);
                break;
            case "drag":
                // PATH DX DY: the finger moves DX, DY pixels over a third of a second, on the object it
                // holds (press) or on PATH, which it then lifts from.
                string[] d = arg.Split(' ');
                if (d.Length < 3 || !float.TryParse(d[^2], out float dx) || !float.TryParse(d[^1], out float dy)) { Console.WriteLine("drag PATH DX DY"); break; }
                bool held = Input.touchCount > 0;
                if (!held)
                {
                    go = Find(cmd, string.Join(" ", d, 0, d.Length - 2));
                    if (go == null) break;
                    Press(go);
                    EngineLoop.Frame(Step);
                }
                Vector2 at = Input.GetTouch(0).position;
                for (int i = 1; i <= 10; i++)
                {
                    EngineLoop.SetTouch(0, at + new Vector2(dx, dy) * (i / 10f), TouchPhase.Moved);
                    EngineLoop.Frame(Step);
                }
                if (!held) EngineLoop.SetTouch(0, Input.GetTouch(0).position, TouchPhase.Ended);
                break;
            case "pinch":
                // D: two fingers around the screen's middle move D pixels apart (D < 0: together).
                if (!float.TryParse(arg, out float spread)) { Console.WriteLine("pinch D"); break; }
                UICamera.hoveredObject = null;
                var middle = new Vector2(Screen.width / 2, Screen.height / 2);
                for (int i = 0; i <= 10; i++)
                {
                    var half = new Vector2(100 + spread * i / 20f, 0);
                    EngineLoop.SetTouch(0, middle - half, i == 0 ? TouchPhase.Began : TouchPhase.Moved);
                    EngineLoop.SetTouch(1, middle + half, i == 0 ? TouchPhase.Began : TouchPhase.Moved);
                    EngineLoop.Frame(Step);
                }
                EngineLoop.SetTouch(0, Input.GetTouch(0).position, TouchPhase.Ended);
                EngineLoop.SetTouch(1, Input.GetTouch(1).position, TouchPhase.Ended);
                break;
            case "scroll":
                // PATH D: the mouse wheel turns D over the object at PATH.
                int sp2 = arg.LastIndexOf(' ');
                if (sp2 < 0 || !float.TryParse(arg.Substring(sp2 + 1), out float wheel)) { Console.WriteLine("scroll PATH D"); break; }
                go = Find(cmd, arg.Substring(0, sp2));
                if (go == null) break;
                UICamera.hoveredObject = go;
                EngineLoop.Scroll(wheel);
                break;
            case "tap":
                go = Find(cmd, arg);
                if (go != null && Touchable(cmd, go)) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                break;
            case "type":
                // The longest start of the line that names an object is the path; the rest is the text.
                int cut = arg.Length;
                while (cut > 0 && Find(null, arg.Substring(0, cut)) == null) cut = arg.LastIndexOf(' ', cut - 1);
                go = Find(cmd, cut > 0 ? arg.Substring(0, cut) : arg);
                if (go == null) break;
                go.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnInput", arg.Substring(Math.Min(arg.Length, cut + 1)), SendMessageOptions.DontRequireReceiver);
                break;
            case "pause":
                paused = true;
                EngineLoop.Pause(true);
                break;
            case "resume":
                paused = false;
                gameTime = clock.Elapsed.TotalSeconds;
                EngineLoop.Pause(false);
                break;
            case "frames":
                int n = int.TryParse(arg, out var k) ? k : 1;
                for (int i = 0; i < n; i++) EngineLoop.Frame(Step);
                break;
            default: Console.WriteLine("unknown command: " + line + " (tap, press, release, drag, pinch, scroll, type, show, frames N, pause, resume, quit)"); break;
        }
        return true;
    }

    /// <summary>The active object at PATH, from a root down; NAME#N is the N-th active object of that name
    /// under the same parent. A path without #N that isn't found so is looked up as GameObject.Find does.</summary>
    static GameObject Find(string cmd, string path)
    {
        GameObject found = null;
        var level = new List<Transform>();
        foreach (var r in EngineLoop.Roots()) level.Add(r.transform);
        foreach (string part in path.Split('/'))
        {
            int hash = part.LastIndexOf('#'), n = 1;
            string name = hash > 0 && int.TryParse(part.Substring(hash + 1), out n) ? part.Substring(0, hash) : part;
            if (name == part) n = 1;
            found = null;
            foreach (var t in level)
                if (t.name == name && t.gameObject.activeSelf && --n == 0) { found = t.gameObject; break; }
            if (found == null) break;
            level.Clear();
            for (int i = 0; i < found.transform.childCount; i++) level.Add(found.transform.GetChild(i));
        }
        if (found == null && path.IndexOf('#') < 0) found = GameObject.Find(path);
        if (found == null && cmd != null) Console.WriteLine(cmd + ": no active object " + path);
        return found;
    }

    /// <summary>NGUI's raycast hits no disabled collider, so an object whose collider is disabled takes no touch.</summary>
    static bool Touchable(string cmd, GameObject go)
    {
        Collider c = go.GetComponent<Collider>();
        if (c == null || c.enabled) return true;
        Console.WriteLine(cmd + ": the collider of " + PathOf(go.transform) + " is disabled");
        return false;
    }

    /// <summary>A finger goes down on go, at its place on the screen as the UI's event camera sees it.</summary>
    static void Press(GameObject go)
    {
        UICamera.hoveredObject = go;
        EngineLoop.SetTouch(0, ScreenPoint(go.transform), TouchPhase.Began);
    }

    static Vector2 ScreenPoint(Transform t)
    {
        Vector3 v = UICamera.currentCamera.WorldToViewportPoint(t.position);
        return new Vector2(v.x * Screen.width, v.y * Screen.height);
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    static void Show()
    {
        Console.WriteLine("-- screen, frame " + Time.frameCount + " --");
        foreach (var root in EngineLoop.Roots()) Print(root.transform, "");
        Console.WriteLine("--");
    }

    /// <summary>An active object's path with its labels' texts and a camera's size; with `at`, also where it
    /// is on the screen (pixels, as the UI's event camera sees it).</summary>
    static void Print(Transform t, string parentPath, bool at = false)
    {
        if (!t.gameObject.activeSelf) return;
        string path = parentPath.Length == 0 ? t.name : parentPath + "/" + t.name;
        var texts = new List<string>();
        foreach (var c in t.GetComponents<Component>())
        {
            var text = TextOf(c);
            if (text != null) texts.Add("\"" + text.Replace("\n", "\\n") + "\"");
            if (c is Camera cam) texts.Add("camera size " + cam.orthographicSize.ToString("0.###"));
        }
        if (at) texts.Add("at " + ScreenPoint(t).x.ToString("0") + "," + ScreenPoint(t).y.ToString("0"));
        Console.WriteLine(texts.Count == 0 ? path : path + "  " + string.Join(" ", texts));
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), path, at);
    }

    // A component's public string `text` (NGUI's UILabel), found by reflection.
    static readonly Dictionary<Type, MemberInfo> textMembers = new Dictionary<Type, MemberInfo>();
    static string TextOf(Component c)
    {
        var type = c.GetType();
        if (!textMembers.TryGetValue(type, out var m))
        {
            m = (MemberInfo)type.GetProperty("text", BindingFlags.Public | BindingFlags.Instance) ?? type.GetField("text", BindingFlags.Public | BindingFlags.Instance);
            if (m is PropertyInfo p && (p.PropertyType != typeof(string) || !p.CanRead || p.GetIndexParameters().Length > 0)) m = null;
            if (m is FieldInfo f && f.FieldType != typeof(string)) m = null;
            textMembers[type] = m;
        }
        try { return m is PropertyInfo pi ? (string)pi.GetValue(c) : m is FieldInfo fi ? (string)fi.GetValue(c) : null; }
        catch (Exception) { return null; }
    }
}
