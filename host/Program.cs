// The start: does Unity's part and no more. Starts the game server stand-in (StartServer, host/GameServerStart.cs),
// loads the main view Scenes/Main, runs frames at a fixed step of 1/30 s of game time (kept level with the clock)
// and reads commands from standard input, one per frame:
//   tap PATH    taps the active object at PATH (as GameObject.Find) the way NGUI's UICamera does: SendMessage("OnClick")
//   show        prints the screen as text: every active object's path, with the text of its labels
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
        switch (cmd)
        {
            case "": break;
            case "quit": return false;
            case "show": Show(); break;
            case "tap":
                var go = Find(cmd, arg);
                if (go != null) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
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
            case "frames" when paused: Console.WriteLine("frames: paused, no frame runs until resume"); break;
            case "frames":
                int n = int.TryParse(arg, out var k) ? k : 1;
                for (int i = 0; i < n; i++) EngineLoop.Frame(Step);
                break;
            default: Console.WriteLine("unknown command: " + line + " (tap PATH, show, frames N, pause, resume, quit)"); break;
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

    static void Show()
    {
        Console.WriteLine("-- screen, frame " + Time.frameCount + " --");
        foreach (var root in EngineLoop.Roots()) Print(root.transform, "");
        Console.WriteLine("--");
    }

    static void Print(Transform t, string parentPath)
    {
        if (!t.gameObject.activeSelf) return;
        string path = parentPath.Length == 0 ? t.name : parentPath + "/" + t.name;
        var texts = new List<string>();
        foreach (var c in t.GetComponents<Component>())
        {
            var text = TextOf(c);
            if (text != null) texts.Add("\"" + text.Replace("\n", "\\n") + "\"");
        }
        Console.WriteLine(texts.Count == 0 ? path : path + "  " + string.Join(" ", texts));
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), path);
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
