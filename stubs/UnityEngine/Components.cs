// Stand-in for Unity's built-in components: cameras, renderers, colliders, animation, audio and particles keep the
// state the scripts set and read and draw or play nothing. Animation plays clips by game time (placeholder clips
// last one second unless a view gives their length). Physics raycasts against BoxColliders as plain geometry.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 1;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera))) if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float aspect => (Screen.width * rect.width) / Math.Max(1f, Screen.height * rect.height);

        // An orthographic view: viewport (0..1, 0..1) spans 2*size*aspect by 2*size around the camera.
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            // Only an orthographic projection is computed, even for a camera meant to have
            // perspective; in Unity a perspective camera's viewport x and y shrink with distance
            // along forward.
            var t = transform; Vector3 d = w - t.position;
            return new Vector3(Vector3.Dot(d, t.right) / (2 * orthographicSize * aspect) + 0.5f, Vector3.Dot(d, t.up) / (2 * orthographicSize) + 0.5f, Vector3.Dot(d, t.forward));
        }
        /// <summary>
        /// Every ray runs parallel to the camera's forward axis from a point on its plane, as an
        /// orthographic camera's would; Unity's perspective cameras cast rays that fan out from the
        /// camera position.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 s)
        {
            var t = transform;
            float vx = (s.x / Screen.width - rect.x) / rect.width, vy = (s.y / Screen.height - rect.y) / rect.height;
            Vector3 origin = t.position + t.right * ((vx - 0.5f) * 2 * orthographicSize * aspect) + t.up * ((vy - 0.5f) * 2 * orthographicSize);
            return new Ray(origin, t.forward);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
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
            // A ray that starts inside the box hits at its own origin with distance 0, while
            // Unity's Physics.Raycast reports no hit on a collider that contains the ray's origin.
            Vector3 local = o + d * Math.Max(tmin, 0);
            hit.point = transform.TransformPoint(local);
            hit.distance = Vector3.Distance(ray.origin, hit.point);
            hit.collider = this;
            return hit.distance <= maxDistance;
        }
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

    public class AnimationClip : Object
    {
        public float length = 1;
        public WrapMode wrapMode;
        /// <summary>
        /// Leaves the object as it is; in Unity this poses the object at the given time of the
        /// clip.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        internal Animation owner;
        public AnimationClip clip;
        public string name;
        public float time, speed = 1;
        public bool enabled;
        public WrapMode wrapMode;
        public float length => clip.length;
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [NonSerialized] readonly List<AnimationState> states = new List<AnimationState>();

        AnimationState State(string name, bool create)
        {
            foreach (var s in states) if (s.name == name) return s;
            if (!create) return null;
            AnimationClip c = clip != null && clip.name == name ? clip : Array.Find(clips ?? new AnimationClip[0], x => x != null && x.name == name);
            // An unknown name gets an empty clip here, so the indexer, GetClip and Play all
            // succeed; in Unity the indexer and GetClip give null and Play gives false.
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

        public bool isPlaying => states.Exists(s => s.enabled);
        public bool IsPlaying(string name) { var s = State(name, false); return s != null && s.enabled; }
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
        public bool Play(string name, PlayMode mode)
        {
            var st = State(name, true);
            foreach (var s in states) if (s != st) { s.enabled = false; s.time = 0; }
            st.enabled = true;
            if (st.time >= st.length && st.speed > 0) st.time = 0;
            return true;
        }
        /// <summary>
        /// Switches at once with no blend; Unity fades the weights over fadeLength, 0.3 seconds
        /// when no length is given.
        /// </summary>
        public void CrossFade(string name) => Play(name);
        public void CrossFade(string name, float fadeLength) => Play(name);
        public void Sample() { }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { var s = State(name, false); if (s != null) { s.enabled = false; s.time = 0; } }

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

    // Kept as the serialized field it is; nothing evaluates it.
    [Serializable]
    public class AnimationCurve { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, time;
        public bool loop, mute;
        [NonSerialized] float endsAt = -1;
        public bool isPlaying => endsAt >= 0 && (loop || Time.time < endsAt);
        public void Play() { endsAt = Time.time + (clip != null ? clip.length / Math.Max(0.01f, Math.Abs(pitch)) : 0); }
        /// <summary>
        /// The delay is ignored; Unity's Play(ulong) waits that many samples before starting.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() { endsAt = -1; }
        public void Pause() { endsAt = -1; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    // Immediate-mode GUI: nothing is drawn and no button is ever pressed.
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }
    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
        public static bool Button(string text, params GUILayoutOption[] options) => false;
    }
}
