// Stand-in for Unity's built-in components: cameras, renderers, colliders, animation, audio and particles keep the
// state the scripts set and read and draw or play nothing. Animation plays clips by game time (placeholder clips
// last one second unless a view gives their length). Physics raycasts against BoxColliders as plain geometry.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float orthographicSize = 1;
        public bool orthographic = true;
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public CameraClearFlags clearFlags = CameraClearFlags.Depth;
        public Color backgroundColor = Color.black;
        public RenderTexture targetTexture;
        public bool useOcclusionCulling;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled);
        public static int allCamerasCount => allCameras.Length;

        public float aspect => (Screen.width * rect.width) / Math.Max(1f, Screen.height * rect.height);
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);

        // An orthographic view: viewport (0..1, 0..1) spans 2*size*aspect by 2*size around the camera.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var t = transform;
            return t.position + t.right * ((v.x - 0.5f) * 2 * orthographicSize * aspect) + t.up * ((v.y - 0.5f) * 2 * orthographicSize) + t.forward * v.z;
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var t = transform; Vector3 d = w - t.position;
            return new Vector3(Vector3.Dot(d, t.right) / (2 * orthographicSize * aspect) + 0.5f, Vector3.Dot(d, t.up) / (2 * orthographicSize) + 0.5f, Vector3.Dot(d, t.forward));
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3((s.x - pixelRect.x) / pixelWidth, (s.y - pixelRect.y) / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
        public Ray ViewportPointToRay(Vector3 v) => new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0)), transform.forward);
        public void Render() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active;
        public bool Create() => true;
        public void Release() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material, sharedMaterial;
        public Material[] materials = new Material[0], sharedMaterials = new Material[0];
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; }
    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
        internal override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            var w2l = transform.worldToLocalMatrix;
            Vector3 o = w2l.MultiplyPoint(ray.origin), d = w2l.MultiplyVector(ray.direction);
            Vector3 mn = center - size * 0.5f, mx = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
                float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            if (tmax < Math.Max(tmin, 0)) return false;
            Vector3 local = o + d * Math.Max(tmin, 0);
            hit.point = transform.TransformPoint(local);
            hit.distance = Vector3.Distance(ray.origin, hit.point);
            hit.collider = this;
            return hit.distance <= maxDistance;
        }
    }
    public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
    public class BoxCollider2D : Collider { public Vector2 size = Vector2.one; public Vector2 offset; }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
        public Vector3 velocity;
        public float mass = 1;
    }

    public struct LayerMask
    {
        public int value;
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        // Unity's built-in layers, and the game's own ones numbered from 8 as they are first asked for.
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = names.IndexOf(name);
            if (i >= 0) return i;
            while (names.Count < 8) names.Add("");
            if (names.Count >= 32) return -1;
            names.Add(name);
            return names.Count - 1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Count ? names[layer] : "";
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => RaycastAll(ray, maxDistance, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out var h, maxDistance)) hits.Add(h);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hit = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public class AnimationClip : Object
    {
        public float length = 1;
        public float frameRate = 30;
        public WrapMode wrapMode;
        public bool legacy = true;
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        internal Animation owner;
        public AnimationClip clip;
        public string name;
        public float time, speed = 1, weight, normalizedSpeed = 1;
        public bool enabled;
        public WrapMode wrapMode;
        public int layer;
        public AnimationBlendMode blendMode;
        public float length => clip.length;
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool animatePhysics;
        [NonSerialized] readonly List<AnimationState> states = new List<AnimationState>();

        AnimationState State(string name, bool create)
        {
            foreach (var s in states) if (s.name == name) return s;
            if (!create) return null;
            AnimationClip c = clip != null && clip.name == name ? clip : Array.Find(clips ?? new AnimationClip[0], x => x != null && x.name == name);
            if (c == null) { c = new AnimationClip { name = name }; }
            var st = new AnimationState { owner = this, clip = c, name = name, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
            states.Add(st);
            return st;
        }
        void AllStates()
        {
            if (clip != null) State(clip.name, true);
            if (clips != null) foreach (var c in clips) if (c != null) State(c.name, true);
        }

        public AnimationState this[string name] => State(name, true);
        public IEnumerator GetEnumerator() { AllStates(); return states.ToArray().GetEnumerator(); }
        public int GetClipCount() { AllStates(); return states.Count; }
        public AnimationClip GetClip(string name) => State(name, true).clip;
        public void AddClip(AnimationClip c, string newName) { var s = State(newName, true); s.clip = c; }
        public void RemoveClip(string name) => states.RemoveAll(s => s.name == name);

        public bool isPlaying => states.Exists(s => s.enabled);
        public bool IsPlaying(string name) { var s = State(name, false); return s != null && s.enabled; }
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
        public bool Play(string name, PlayMode mode)
        {
            var st = State(name, true);
            foreach (var s in states) if (s != st) { s.enabled = false; s.time = 0; }
            st.enabled = true; st.weight = 1;
            if (st.time >= st.length && st.speed > 0) st.time = 0;
            return true;
        }
        public void CrossFade(string name) => Play(name);
        public void CrossFade(string name, float fadeLength) => Play(name);
        public void CrossFade(string name, float fadeLength, PlayMode mode) => Play(name);
        public AnimationState PlayQueued(string name) { Play(name); return State(name, true); }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { var s = State(name, false); if (s != null) { s.enabled = false; s.time = 0; } }
        public void Rewind() { foreach (var s in states) s.time = 0; }
        public void Rewind(string name) { var s = State(name, false); if (s != null) s.time = 0; }
        public void Sample() { }

        void Start() { if (playAutomatically && clip != null) Play(); }

        // Plays by game time: a Once/Default clip ends at its length, Loop/PingPong/ClampForever go on.
        void Update()
        {
            foreach (var s in states)
            {
                if (!s.enabled) continue;
                s.time += Time.deltaTime * s.speed;
                var wm = s.wrapMode;
                if ((wm == WrapMode.Once || wm == WrapMode.Default) && s.time >= s.length) { s.enabled = false; s.time = 0; }
            }
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length => keys.Length;
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => Linear(t0, v0, t1, v1);
        // Piecewise linear between the keys.
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    return b.time > a.time ? a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class AudioListener : Behaviour { public static float volume = 1; public static bool pause; }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, time;
        public bool loop, mute, playOnAwake = true;
        [NonSerialized] float endsAt = -1;
        public bool isPlaying => endsAt >= 0 && (loop || Time.time < endsAt);
        public void Play() { endsAt = Time.time + (clip != null ? clip.length / Math.Max(0.01f, Math.Abs(pitch)) : 0); }
        public void Play(ulong delay) => Play();
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { endsAt = -1; }
        public void Pause() { endsAt = -1; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
    }

    public class ParticleSystem : Component
    {
        public bool loop, playOnAwake = true;
        public float duration = 1, startDelay, startSpeed, startSize = 1, startLifetime = 1;
        public Color startColor = Color.white;
        [NonSerialized] bool playing, paused;
        public bool isPlaying => playing;
        public bool isStopped => !playing && !paused;
        public bool isPaused => paused;
        public int particleCount => 0;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true; paused = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false; paused = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
        }
        public void Pause() { paused = playing; playing = false; }
        public void Clear() { }
        public void Simulate(float t) { }
        public bool IsAlive() => playing;
    }

    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1; }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // Immediate-mode GUI: nothing is drawn and no button is ever pressed.
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }
    public class GUIStyle { public int fontSize; public GUIStyle() { } public GUIStyle(GUIStyle other) { } }
    public class GUIContent { public string text; public GUIContent(string text) { this.text = text; } }
    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
    }
    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static bool Button(Rect r, string text) => false;
        public static void Label(Rect r, string text) { }
    }
}
