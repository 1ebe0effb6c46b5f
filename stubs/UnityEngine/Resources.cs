// Stand-in for Unity's Resources and its assets. Resources.Load(path) reads EngineLoop.ResourcesRoot/<path>.*:
//   .prefab       a view: a JSON GameObject tree (format: BRIEF.md 'Views'), built once as an asset (no messages)
//   .txt .xml .json .bytes .csv   a TextAsset
//   sound (.mp3 .wav .ogg, or none when the caller asks for an AudioClip or AnimationClip):
//                 a blank placeholder named after the path. The game loads no other art by itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    // Blank sound; an asset bundle that holds nothing.
    public class AudioClip : Object { public float length = 1; }
    public class AssetBundle : Object
    {
        public Object mainAsset;
        /// <summary>
        /// Always returns null, whatever the name, unlike Unity, which returns the named asset held
        /// in the bundle.
        /// </summary>
        public Object LoadAsset(string name) => null;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExts = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

        internal static void ClearCache() => cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            bool wantsComponent = typeof(Component).IsAssignableFrom(type);
            bool wantsView = wantsComponent || type == typeof(GameObject);
            Object asset = LoadAsset(path, wantsView ? typeof(GameObject) : type);
            // Logs a warning when no view is found, where Unity just returns null without logging.
            if (asset == null && wantsView) Debug.LogWarning("Resources.Load: no view " + path);
            if (asset is GameObject g && wantsComponent) return g.GetComponent(type);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object LoadAsset(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out var hit)) return hit;
            string file = FindFile(path, type);
            Object asset = null;
            // When no file matches, a blank AudioClip or AnimationClip is still made if that type
            // was asked for. Unity returns null for a missing resource.
            if (file != null)
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".prefab") asset = View.Build(File.ReadAllText(file), path);
                else if (Array.IndexOf(textExts, ext) >= 0) asset = new TextAsset(File.ReadAllBytes(file));
                else if (IsPlaceholderType(type)) asset = (Object)Activator.CreateInstance(type);
                else if (IsSound(ext)) asset = new AudioClip();
            }
            else if (IsPlaceholderType(type)) asset = (Object)Activator.CreateInstance(type);
            if (asset != null) asset.name = Path.GetFileName(path);
            return cache[key] = asset;
        }

        static bool IsSound(string ext) => ext == ".mp3" || ext == ".wav" || ext == ".ogg";
        static bool IsPlaceholderType(Type t) => t == typeof(AudioClip) || t == typeof(AnimationClip);

        static string FindFile(string path, Type type)
        {
            string full = Path.Combine(EngineLoop.ResourcesRoot, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir, name + ".*");
            if (files.Length == 0) return null;
            foreach (var f in files)
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                if (Path.GetFileNameWithoutExtension(f) != name || ext == ".meta") continue;
                if (type == typeof(GameObject) ? ext == ".prefab" : type == typeof(TextAsset) ? Array.IndexOf(textExts, ext) >= 0 : true) return f;
            }
            return null;
        }
    }

    /// <summary>Builds a view (BRIEF.md 'Views') into a GameObject tree outside the scene.</summary>
    public static class View
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static bool loadedReferences;

        public static GameObject Build(string json, string path = "")
        {
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var pending = new List<(object target, JsonElement fields)>();
            var root = Node(doc.RootElement, null, pending, path);
            foreach (var (target, fields) in pending) SetFields(target, fields, root, path);
            return root;
        }

        static GameObject Node(JsonElement e, Transform parent, List<(object, JsonElement)> pending, string path)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", false);
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            if (e.TryGetProperty("active", out var a)) go.activeSelfField = a.GetBoolean();
            if (e.TryGetProperty("layer", out var l)) go.layer = l.ValueKind == JsonValueKind.Number ? l.GetInt32() : LayerMask.NameToLayer(l.GetString());
            if (e.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
            if (e.TryGetProperty("position", out var p)) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3), null, path);
            if (e.TryGetProperty("rotation", out var r)) go.transform.localRotation = Quaternion.Euler((Vector3)Convert(r, typeof(Vector3), null, path));
            if (e.TryGetProperty("scale", out var s)) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3), null, path);
            if (e.TryGetProperty("components", out var cs))
                foreach (var c in cs.EnumerateArray())
                {
                    string tn = c.GetProperty("type").GetString();
                    var t = FindType(tn);
                    if (t == null) { Debug.LogError("view " + path + ": no component type " + tn); continue; }
                    var comp = t == typeof(Transform) ? go.transform : EngineLoop.AddComponent(go, t);
                    if (comp == null) continue;
                    if (comp is Behaviour b && c.TryGetProperty("enabled", out var en)) b.enabledField = en.GetBoolean();
                    if (c.TryGetProperty("fields", out var f)) pending.Add((comp, f));
                }
            if (e.TryGetProperty("children", out var ch))
                foreach (var c in ch.EnumerateArray()) Node(c, go.transform, pending, path);
            return go;
        }

        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static void SetFields(object target, JsonElement fields, GameObject root, string path)
        {
            var type = target.GetType();
            foreach (var p in fields.EnumerateObject())
            {
                FieldInfo f = null; PropertyInfo prop = null;
                for (var t = type; t != null && f == null; t = t.BaseType) f = t.GetField(p.Name, Members | BindingFlags.DeclaredOnly);
                if (f == null) prop = type.GetProperty(p.Name, Members);
                var mt = f?.FieldType ?? (prop != null && prop.CanWrite ? prop.PropertyType : null);
                if (mt == null) { Debug.LogError("view " + path + ": " + type.Name + " has no field " + p.Name); continue; }
                if (target is Component && type.Assembly != typeof(View).Assembly && (f != null ? !EngineLoop.SerializedFields(type).Contains(f) : true))
                    Debug.LogWarning("view " + path + ": " + type.Name + "." + p.Name + " isn't a serialized field (public or [SerializeField]); Instantiate won't copy it");
                try
                {
                    var v = Convert(p.Value, mt, root, path);
                    if (f != null) f.SetValue(target, v); else prop.SetValue(target, v);
                }
                catch (Exception ex) { Debug.LogError("view " + path + ": " + type.Name + "." + p.Name + ": " + ex.Message); }
            }
        }

        static float F(JsonElement a, int i, float d = 0) => i < a.GetArrayLength() ? a[i].GetSingle() : d;

        static object Convert(JsonElement v, Type t, GameObject root, string path)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (v.ValueKind == JsonValueKind.String)
            {
                string s = v.GetString();
                if (s.StartsWith("#") && root != null && (typeof(Object).IsAssignableFrom(t) || t == typeof(object)))
                {
                    string rel = s.Substring(1);
                    var tr = rel.Length == 0 ? root.transform : root.transform.Find(rel);
                    if (tr == null) { Debug.LogError("view " + path + ": no object " + s); return null; }
                    if (t == typeof(GameObject) || t == typeof(Object) || t == typeof(object)) return tr.go;
                    return tr.go.GetComponent(t);
                }
                if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), t == typeof(object) ? typeof(Object) : t);
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(string) || t == typeof(object)) return s;
                return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) return v.GetBoolean();
            if (v.ValueKind == JsonValueKind.Number)
            {
                if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
                if (t == typeof(object)) return v.GetDouble();
                return System.Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                if (t == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
                if (t == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
                if (t == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
                if (t == typeof(Quaternion)) return Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
                if (t == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), F(v, 3, 1));
                if (t == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
                if (t.IsArray)
                {
                    var et = t.GetElementType();
                    var arr = Array.CreateInstance(et, v.GetArrayLength());
                    int i = 0; foreach (var x in v.EnumerateArray()) arr.SetValue(Convert(x, et, root, path), i++);
                    return arr;
                }
                if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType)
                {
                    var et = t.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (var x in v.EnumerateArray()) list.Add(Convert(x, et, root, path));
                    return list;
                }
            }
            if (v.ValueKind == JsonValueKind.Object && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
            {
                var o = typeof(Object).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                SetFields(o, v, root, path);
                return o;
            }
            throw new FormatException("can't read " + v.GetRawText() + " as " + t.Name);
        }

        /// <summary>A class by short or full name from the loaded assemblies (and the ones they reference).</summary>
        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var hit)) return hit;
            var t = Search(name);
            if (t == null && !loadedReferences)
            {
                loadedReferences = true;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (var r in asm.GetReferencedAssemblies())
                        if (!r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft"))
                            try { Assembly.Load(r); } catch (Exception) { }
                t = Search(name);
            }
            return types[name] = t;
        }

        static Type Search(string name)
        {
            Type best = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, x => x != null); }
                foreach (var t in all)
                    if (t.FullName == name || (t.Name == name && t.IsClass))
                    {
                        if (t.FullName == name || typeof(Component).IsAssignableFrom(t)) return t;
                        best ??= t;
                    }
            }
            return best;
        }
    }
}
