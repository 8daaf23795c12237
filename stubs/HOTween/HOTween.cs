// Stand-in for HOTween's HOTween class: To() animates a named property of an object over time, driven
// by a hidden updater object it creates on demand, then calls the OnComplete callback.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        class Tween
        {
            public object target;
            public TweenParms parms;
            public float duration;
            public float elapsed;
            public object[] startValues;
            public bool started;
        }

        static List<Tween> tweens = new List<Tween>();
        static HOTweenUpdater updater;

        /// <summary>Tweens target's properties (Vector3 or float, field or property) to the values in parms.</summary>
        public static void To(object target, float duration, TweenParms parms)
        {
            if (updater == null)
            {
                // A new world: tweens of the old one are dropped.
                tweens.Clear();
                GameObject go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<HOTweenUpdater>();
            }
            // Unlike HOTween, whose To returns the Tweener that controls the tween, this returns
            // nothing, so a tween cannot be paused, killed or queried once added.
            Tween t = new Tween();
            t.target = target;
            t.parms = parms;
            t.duration = duration;
            tweens.Add(t);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                // A destroyed engine object compares equal to null.
                UnityEngine.Object uo = t.target as UnityEngine.Object;
                if (t.target == null || (!ReferenceEquals(uo, null) && uo == null))
                {
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += deltaTime;
                float time = t.elapsed - t.parms.delay;
                if (time < 0f)
                    continue;
                if (!t.started)
                {
                    // Start values are read when the delay is over.
                    t.started = true;
                    t.startValues = new object[t.parms.props.Count];
                    for (int i = 0; i < t.parms.props.Count; i++)
                        t.startValues[i] = GetValue(t.target, t.parms.props[i].name);
                }
                float f = t.duration > 0f ? Mathf.Clamp(time / t.duration, 0f, 1f) : 1f;
                float e = Ease(t.parms.easeType, f);
                for (int i = 0; i < t.parms.props.Count; i++)
                    SetValue(t.target, t.parms.props[i].name, Lerp(t.startValues[i], t.parms.props[i].endValue, e));
                if (f >= 1f)
                {
                    tweens.Remove(t);
                    if (t.parms.onComplete != null)
                        t.parms.onComplete();
                }
            }
        }

        /// <summary>
        /// Only Vector3 values are interpolated as vectors; any other value is converted to float,
        /// whereas HOTween also tweens types such as Color, Vector2 and Quaternion.
        /// </summary>
        static object Lerp(object a, object b, float f)
        {
            if (a is Vector3)
            {
                Vector3 va = (Vector3)a;
                Vector3 vb = (Vector3)b;
                return va + (vb - va) * f;
            }
            float fa = Convert.ToSingle(a);
            float fb = Convert.ToSingle(b);
            return fa + (fb - fa) * f;
        }

        static object GetValue(object target, string name)
        {
            PropertyInfo p = target.GetType().GetProperty(name);
            if (p != null)
                return p.GetValue(target, null);
            return target.GetType().GetField(name).GetValue(target);
        }

        static void SetValue(object target, string name, object value)
        {
            PropertyInfo p = target.GetType().GetProperty(name);
            if (p != null)
                p.SetValue(target, value, null);
            else
                target.GetType().GetField(name).SetValue(target, value);
        }

        /// <summary>Eased progress for linear progress f (0..1).</summary>
        static float Ease(EaseType type, float f)
        {
            switch (type)
            {
                case EaseType.EaseOutBounce:
                    return Bounce(f);
                case EaseType.EaseInOutElastic:
                    if (f <= 0f || f >= 1f)
                        return f;
                    float p = 0.45f;
                    float s = p / 4f;
                    float t = f * 2f - 1f;
                    if (t < 0f)
                        return -0.5f * (float)(Math.Pow(2, 10 * t) * Math.Sin((t - s) * 2 * Math.PI / p));
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - s) * 2 * Math.PI / p)) * 0.5f + 1f;
                default:
                    return f;
            }
        }

        static float Bounce(float f)
        {
            if (f < 1f / 2.75f)
                return 7.5625f * f * f;
            if (f < 2f / 2.75f)
            {
                f -= 1.5f / 2.75f;
                return 7.5625f * f * f + 0.75f;
            }
            if (f < 2.5f / 2.75f)
            {
                f -= 2.25f / 2.75f;
                return 7.5625f * f * f + 0.9375f;
            }
            f -= 2.625f / 2.75f;
            return 7.5625f * f * f + 0.984375f;
        }
    }

    /// <summary>The hidden object that advances the tweens each frame (scaled time).</summary>
    public class HOTweenUpdater : MonoBehaviour
    {
        void Update()
        {
            HOTween.Update(Time.deltaTime);
        }
    }
}
