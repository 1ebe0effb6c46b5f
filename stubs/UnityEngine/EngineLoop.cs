// EngineLoop: the engine stand-in's own entry points (not a Unity type), used by the host and the tests.
//   EngineLoop.Frame(dt)          runs one frame: FixedUpdate, pending Start, Update, Invoke, coroutines,
//                                 LateUpdate, WaitForEndOfFrame, then Destroy and a pending LoadLevel.
//   EngineLoop.LoadScene(name)    loads the view Scenes/<name> now (the view root's children become the
//                                 scene's root objects; DontDestroyOnLoad objects stay).
//   EngineLoop.Pause(paused)      the phone sends the app to the background (true) or back (false):
//                                 OnApplicationPause(paused) and OnApplicationFocus(!paused) to all.
//   EngineLoop.Quit()             OnApplicationQuit to all, then everything is destroyed and PlayerPrefs saved.
//   EngineLoop.SetTouch(finger, pos, phase) / Scroll(delta)   the player's finger on the screen (pixels) and the
//                                 mouse wheel, read by Input in the next frame.
//   EngineLoop.Reset()            destroys the scene and clears time, coroutines, invokes and caches (tests).
//   EngineLoop.ResourcesRoot / PersistentDataPath / Identifier   settable paths and the app id.
// Messages (Awake, OnEnable, Start, Update, ...) are found by reflection, private ones too, in Unity's order.
// An exception in a message is logged (as Unity does) and counted in ErrorCount; the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the imitation engine from a set of static lists that every entry point shares: root
    /// objects, awoken behaviours, behaviours waiting for Start, coroutines, timed invokes and
    /// destroy queues. A behaviour joins the behaviours list when its Awake runs and joins
    /// startPending once OnEnable has run. Frame then walks those lists in a fixed order, working
    /// on copies so that a message may add or destroy objects mid-loop. Destroy only queues
    /// objects, and DestroyNow empties the queue near the end of the frame, before a level
    /// requested by LoadLevel is loaded. Messages are found by reflection and cached per type and
    /// name. Because all of this state is static, it carries from one test to the next unless Reset
    /// clears it.
    /// </summary>
    public static class EngineLoop
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Behaviour> startPending = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> delayedDestroy = new List<(Object, float)>();
        static string pendingScene;
        public static int ErrorCount;
        public static string LoadedScene { get; private set; } = "";
        public static bool Quitting { get; private set; }

        static string resourcesRoot, persistentPath;
        /// <summary>The folder Resources.Load reads: 002_AlnoLor/Resources, found above the current directory or the app's folder.</summary>
        public static string ResourcesRoot
        {
            get => resourcesRoot ??= FindResources();
            set { resourcesRoot = value; Resources.ClearCache(); }
        }
        /// <summary>Application.persistentDataPath; PlayerPrefs live in a file there.</summary>
        public static string PersistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    persistentPath = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, "AlnoLor");
                }
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; PlayerPrefs.Reload(); }
        }
        public static string Identifier = "com.my.sim.supermarket";

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "002_AlnoLor", "Resources");
                    if (Directory.Exists(p)) return p;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "002_AlnoLor", "Resources");
        }

        // ---------------- the frame ----------------
        public static void Frame(float dt)
        {
            Time.Advance(dt);
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                foreach (var b in behaviours.ToArray()) if (Live(b)) Call(b, "FixedUpdate");
            }
            RunStarts();
            foreach (var b in behaviours.ToArray())
            {
                if (!Live(b)) continue;
                if (!b.started) { b.started = true; Call(b, "Start"); if (!Live(b)) continue; }
                Call(b, "Update");
            }
            RunInvokes();
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner.go.activeInHierarchy || c.owner.destroyed) { c.done = true; continue; }
                bool ready = c.kind switch
                {
                    WaitKind.NextFrame => Time.frameCount > c.frame,
                    WaitKind.Seconds => Time.frameCount > c.frame && Time.time >= c.resumeAt,
                    WaitKind.Poll => c.ready(),
                    _ => false
                };
                if (ready) Step(c);
            }
            foreach (var b in behaviours.ToArray()) if (Live(b) && b.started) Call(b, "LateUpdate");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.kind == WaitKind.EndOfFrame)
                {
                    if (!c.owner.go.activeInHierarchy || c.owner.destroyed) c.done = true; else Step(c);
                }
            coroutines.RemoveAll(c => c.done);
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
                if (Time.time >= delayedDestroy[i].at) { destroyQueue.Add(delayedDestroy[i].obj); delayedDestroy.RemoveAt(i); }
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray(); destroyQueue.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
            Input.EndFrame();
        }

        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase) => Input.Set(fingerId, position, phase);
        public static void Scroll(float delta) { Input.scrollWheel = delta; }

        static bool Live(Behaviour b) => !b.destroyed && b.enableCalled && b.isActiveAndEnabled;

        static void RunStarts()
        {
            while (startPending.Count > 0)
            {
                var list = startPending.ToArray(); startPending.Clear();
                foreach (var b in list)
                    if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
            }
        }

        // ---------------- scenes ----------------
        public static void LoadLevel(string name) { pendingScene = name; }

        public static void LoadScene(string name)
        {
            var view = Resources.Load("Scenes/" + name) as GameObject;
            if (view == null) { Debug.LogError("Scene '" + name + "' couldn't be loaded: no view Scenes/" + name); return; }
            foreach (var r in roots.ToArray()) if (!r.dontDestroy) DestroyNow(r);
            LoadedScene = name;
            var copy = (GameObject)Clone(view, null, false, null, false);
            var top = new List<Transform>(copy.transform.children);
            roots.Remove(copy);
            foreach (var t in top) { t.Reparent(null, false); AddRoot(t.go); }
            copy.destroyed = true;
            foreach (var t in top) Activate(t.go);
        }

        public static void Quit()
        {
            if (Quitting) return;
            Quitting = true;
            foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.awoken) Call(b, "OnApplicationQuit");
            foreach (var r in roots.ToArray()) DestroyNow(r);
            PlayerPrefs.Save();
        }

        public static void Pause(bool paused)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.awoken)
                {
                    var m = FindMethod(b.GetType(), "OnApplicationPause", paused);
                    if (m != null) Run(m, b, m.GetParameters().Length == 0 ? null : new object[] { paused });
                    m = FindMethod(b.GetType(), "OnApplicationFocus", !paused);
                    if (m != null) Run(m, b, m.GetParameters().Length == 0 ? null : new object[] { !paused });
                }
            if (paused) PlayerPrefs.Save();
        }

        public static void Reset()
        {
            foreach (var r in roots.ToArray()) DestroyNow(r);
            roots.Clear(); behaviours.Clear(); startPending.Clear(); coroutines.Clear(); invokes.Clear();
            destroyQueue.Clear(); delayedDestroy.Clear();
            pendingScene = null; LoadedScene = ""; Quitting = false; ErrorCount = 0;
            Time.ResetClock();
            Input.current.Clear();
            Resources.ClearCache();
            PlayerPrefs.Reload();
        }

        // ---------------- tree and lifecycle ----------------
        internal static void AddRoot(GameObject g) { if (!roots.Contains(g)) roots.Add(g); }
        public static List<GameObject> Roots() => roots.FindAll(r => !r.destroyed);

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type");
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is Behaviour b && go.inScene && go.activeInHierarchy) Awaken(b);
            return c;
        }

        static void Awaken(Behaviour b)
        {
            if (b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                Call(b, "Awake");
                if (b.destroyed || !b.go.activeInHierarchy) return;
            }
            if (b.enabledField && !b.enableCalled)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
            if (!b.started && b.enableCalled) startPending.Add(b);
        }

        // Awake/OnEnable for every active object of a tree, top down, component by component.
        internal static void Activate(GameObject root)
        {
            if (!root.inScene) return;
            var all = new List<GameObject>();
            root.Walk(false, all.Add);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b) Awaken(b);
        }

        static void Deactivate(List<GameObject> gone)
        {
            foreach (var g in gone)
                foreach (var c in g.components.ToArray())
                    if (c is Behaviour b)
                    {
                        if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                        if (b is MonoBehaviour m) StopCoroutines(m, x => true);
                    }
        }

        static List<GameObject> ActiveTree(GameObject g) { var l = new List<GameObject>(); g.Walk(false, l.Add); return l; }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfField == value) return;
            if (!go.inScene || go.destroyed) { go.activeSelfField = value; return; }
            var before = value ? null : ActiveTree(go);
            go.activeSelfField = value;
            if (value) Activate(go); else Deactivate(before);
        }

        internal static void SetParent(Transform t, Transform p, bool worldPositionStays)
        {
            var go = t.go;
            var before = go.inScene ? ActiveTree(go) : null;
            t.Reparent(p, worldPositionStays);
            if (p == null) { if (go.inScene) AddRoot(go); } else roots.Remove(go);
            if (!go.inScene) return;
            if (go.activeInHierarchy) Activate(go);
            else if (before.Count > 0) Deactivate(before);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.go.inScene || b.destroyed || !b.go.activeInHierarchy) return;
            if (b.enabledField) Awaken(b);
            else if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.go;
            if (go != null) go.transform.root.go.dontDestroy = true;
        }

        internal static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (t > 0) delayedDestroy.Add((obj, Time.time + t)); else destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                go.Walk(true, all.Add);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is Behaviour b && b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                foreach (var g in all) { foreach (var c in g.components) Forget(c); g.destroyed = true; }
                go.transform.parentT?.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                }
                Forget(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is Behaviour b) behaviours.Remove(b);
            if (c is MonoBehaviour m) { StopCoroutines(m, x => true); invokes.RemoveAll(i => i.owner == m); }
        }

        // Active objects by name, or a path ("A/B", "/Root/A") whose last part is the object.
        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.StartsWith("/"))
            {
                var parts = name.Substring(1).Split(new[] { '/' }, 2);
                foreach (var r in Roots())
                    if (r.activeInHierarchy && r.name == parts[0])
                    {
                        var t = parts.Length > 1 ? r.transform.Find(parts[1]) : r.transform;
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            GameObject found = null;
            foreach (var r in Roots())
            {
                r.Walk(false, g =>
                {
                    if (found != null || g.name != first) return;
                    var t = slash < 0 ? g.transform : g.transform.Find(name.Substring(slash + 1));
                    if (t != null && t.go.activeInHierarchy) found = t.go;
                });
                if (found != null) break;
            }
            return found;
        }

        internal static List<Object> FindObjects(Type type)
        {
            var l = new List<Object>();
            foreach (var r in Roots())
                r.Walk(false, g =>
                {
                    if (type.IsInstanceOfType(g)) l.Add(g);
                    foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
                });
            return l;
        }

        // ---------------- messages ----------------
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // A method of the name with no parameter, or with one parameter that takes the value.
        public static MethodInfo FindMethod(Type type, string name, object value)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var m in t.GetMethods(AnyInstance))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            return null;
        }

        static MethodInfo Message(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            m = null;
            for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
                foreach (var x in t.GetMethods(AnyInstance)) if (x.Name == name && x.GetParameters().Length == 0) { m = x; break; }
            return messageCache[(type, name)] = m;
        }

        static void Call(Behaviour b, string name)
        {
            var m = Message(b.GetType(), name);
            if (m == null) return;
            var r = Run(m, b, null);
            if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e, null);
        }

        static object Run(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        public static void LogException(Exception e)
        {
            ErrorCount++;
            Debug.LogException(e);
        }

        internal static bool SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool any = false;
            if (go.activeInHierarchy)
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = FindMethod(c.GetType(), name, value);
                    if (m == null) continue;
                    any = true;
                    var ps = m.GetParameters();
                    object arg = ps.Length == 0 ? null : value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null);
                    var r = Run(m, c, ps.Length == 0 ? null : new[] { arg });
                    if (r is IEnumerator e) StartCoroutine((MonoBehaviour)c, e, null);
                }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }

        // ---------------- Invoke ----------------
        class InvokeEntry { public MonoBehaviour owner; public string name; public MethodInfo method; public float at, rate; }

        internal static void Invoke(MonoBehaviour owner, string name, float time, float rate)
        {
            var m = Message(owner.GetType(), name);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { owner = owner, name = name, method = m, at = Time.time + time, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name) => invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        internal static bool IsInvoking(MonoBehaviour owner, string name) => invokes.Exists(i => i.owner == owner && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.at) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0) i.at += i.rate; else invokes.Remove(i);
                Run(i.method, i.owner, null);
            }
        }

        // ---------------- coroutines ----------------
        internal enum WaitKind { NextFrame, Seconds, EndOfFrame, Child, Poll }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (c.owner == owner && !c.done && which(c)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.frame = Time.frameCount;
            c.kind = WaitKind.NextFrame;
            switch (y)
            {
                case WaitForSeconds w: c.kind = WaitKind.Seconds; c.resumeAt = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: c.kind = WaitKind.EndOfFrame; break;
                case Coroutine child: WaitFor(c, child); break;
                case CustomYieldInstruction cy: c.kind = WaitKind.Poll; c.ready = () => !cy.keepWaiting; break;
                case AsyncOperation op: c.kind = WaitKind.Poll; c.ready = () => op.isDone; break;
                case IEnumerator nested: WaitFor(c, StartCoroutine(c.owner, nested, null)); break;
            }
        }

        static void WaitFor(Coroutine c, Coroutine child)
        {
            if (child == null || child.done) return;
            c.kind = WaitKind.Child;
            child.waiter = c;
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            var w = c.waiter;
            c.waiter = null;
            if (w != null && !w.done && w.kind == WaitKind.Child) Step(w);
        }

        // ---------------- Instantiate ----------------
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? at)
            => Clone(original, parent, worldStays, at, true);

        static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at, bool activate)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null) return (Object)CloneValue(original, original.GetType(), null, 0, true);
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            var all = new List<GameObject>();
            copy.Walk(true, all.Add);
            foreach (var g in all) g.inScene = true;
            if (parent != null) copy.transform.Reparent(parent, worldStays);
            else AddRoot(copy);
            if (at != null) { copy.transform.position = at.Value.pos; copy.transform.rotation = at.Value.rot; }
            if (activate) Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false)
            {
                activeSelfField = src.activeSelfField, layer = src.layer, tag = src.tag
            };
            var st = src.transform;
            g.transform.localPosition = st.localPosition; g.transform.localRotation = st.localRotation; g.transform.localScale = st.localScale;
            map[src] = g; map[st] = g.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (c is Behaviour b) ((Behaviour)n).enabledField = b.enabledField;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in st.children)
            {
                if (child.go.destroyed) continue;
                var cg = CloneTree(child.go, map);
                cg.transform.parentT = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static readonly Assembly stubsAssembly = typeof(EngineLoop).Assembly;

        // The fields Unity would serialize: public or [SerializeField], not [NonSerialized] or readonly, no delegates.
        // A stand-in (a type of this assembly) keeps its private fields too.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var l)) return l;
            l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == stubsAssembly) l.Add(f);
                }
            return fieldCache[type] = l;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = f.GetValue(src);
                var n = CloneValue(v, f.FieldType, map, depth, false);
                if (!ReferenceEquals(n, Skip)) f.SetValue(dst, n);
            }
        }

        static readonly object Skip = new object();

        static object CloneValue(object v, Type type, Dictionary<Object, Object> map, int depth, bool asRoot)
        {
            if (v == null) return null;
            if (v is Object o && !asRoot) return map != null && map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Array a)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { var e = CloneValue(a.GetValue(i), et, map, depth + 1, false); na.SetValue(ReferenceEquals(e, Skip) ? a.GetValue(i) : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var e = CloneValue(x, et, map, depth + 1, false); nl.Add(ReferenceEquals(e, Skip) ? x : e); }
                return nl;
            }
            if (depth < 8 && (asRoot || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(IEnumerable).IsAssignableFrom(t))))
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                // Instantiating a plain Object that is neither a GameObject nor a Component copies
                // every field by reference here, private and NonSerialized ones included, so its
                // lists and arrays stay shared with the original; Unity instead copies such an
                // object through serialization, with only serialized fields and fresh collections.
                if (asRoot) { foreach (var f in AllFields(t)) f.SetValue(n, f.GetValue(v)); return n; }
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance)) yield return f;
        }
    }
}
