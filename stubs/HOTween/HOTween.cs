// Stand-in for the HOTween tween plug-in (Holoville.HOTween): HOTween.To moves the named public
// properties or fields of a target (a Transform's localScale, localPosition...) from their current
// values to the given ones over a duration, eased, and then calls OnComplete. A hidden GameObject's
// component steps every tween in Update, so the engine's frame loop drives them.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}

namespace Holoville.HOTween
{
    /// <summary>
    /// Only three ease types exist here, while HOTween itself offers the full set of Penner-style
    /// curves.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseOutSine,
        EaseOutBack,
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        /// <summary>
        /// New parameters ease linearly unless Ease is called. HOTween itself starts from its
        /// default ease type, EaseOutExpo.
        /// </summary>
        internal EaseType ease = EaseType.Linear;
        internal TweenDelegate.TweenCallback onComplete;

        public bool hasProps { get { return props.Count > 0; } }

        public TweenParms Prop(string propName, object endVal)
        {
            props.Add(new KeyValuePair<string, object>(propName, endVal));
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback function)
        {
            onComplete = function;
            return this;
        }
    }

    public class Tweener
    {
        class Member
        {
            public PropertyInfo property;
            public FieldInfo field;
            public object from;
            public object to;
        }

        readonly object target;
        readonly float duration;
        readonly EaseType ease;
        readonly TweenDelegate.TweenCallback onComplete;
        readonly List<Member> members = new List<Member>();
        float elapsed;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            ease = parms.ease;
            onComplete = parms.onComplete;
            Type type = target.GetType();
            foreach (KeyValuePair<string, object> p in parms.props)
            {
                var m = new Member { property = type.GetProperty(p.Key, BindingFlags.Public | BindingFlags.Instance), to = p.Value };
                if (m.property == null) m.field = type.GetField(p.Key, BindingFlags.Public | BindingFlags.Instance);
                if (m.property == null && m.field == null) throw new ArgumentException(type.Name + " has no property " + p.Key);
                m.from = m.property != null ? m.property.GetValue(target) : m.field.GetValue(target);
                members.Add(m);
            }
        }

        bool TargetGone { get { UnityEngine.Object o = target as UnityEngine.Object; return o is UnityEngine.Object && o == null; } }

        /// <summary>Advances by deltaTime; true when the tween is over (or its target destroyed).</summary>
        internal bool Step(float deltaTime)
        {
            if (TargetGone) return true;
            elapsed += deltaTime;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            float k = Ease(ease, t);
            foreach (Member m in members)
            {
                object value = Lerp(m.from, m.to, k);
                if (m.property != null) m.property.SetValue(target, value);
                else m.field.SetValue(target, value);
            }
            return t >= 1f;
        }

        internal void Complete()
        {
            if (onComplete != null && !TargetGone) onComplete();
        }

        /// <summary>
        /// Only Vector3 and float end values can be tweened here; any other type throws
        /// NotSupportedException on the first Step. HOTween itself has plugins for more types, such
        /// as Vector2, Color and int.
        /// </summary>
        static object Lerp(object from, object to, float k)
        {
            if (to is Vector3) { Vector3 a = (Vector3)from, b = (Vector3)to; return a + (b - a) * k; }
            if (to is float) { float a = (float)from, b = (float)to; return a + (b - a) * k; }
            throw new NotSupportedException("cannot tween a " + to.GetType().Name);
        }

        static float Ease(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.EaseOutSine:
                    return Mathf.Sin(t * Mathf.PI * 0.5f);
                case EaseType.EaseOutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                default:
                    return t;
            }
        }
    }

    public class HOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();
        static HOTweenComponent driver;

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (driver == null)
            {
                var go = new GameObject("HOTween");
                go.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<HOTweenComponent>();
            }
            var tweener = new Tweener(target, duration, parms);
            tweens.Add(tweener);
            return tweener;
        }

        public static Tweener To(object target, float duration, string propName, object endVal)
        {
            return To(target, duration, new TweenParms().Prop(propName, endVal));
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tweener t in tweens.ToArray())
                if (t.Step(deltaTime))
                {
                    tweens.Remove(t);
                    t.Complete();
                }
        }
    }

    /// <summary>The hidden object's component that steps the tweens every frame.</summary>
    public class HOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            HOTween.Step(Time.deltaTime);
        }
    }
}
