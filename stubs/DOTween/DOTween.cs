// Stand-in for the DOTween plug-in: tweens and sequences that move a value over their duration, advanced once per host frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear, OutQuad, OutCubic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A value change over time; loops -1 repeat for ever.</summary>
    public abstract class Tween
    {
        public object id;
        public object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float elapsed;
        internal bool started;
        internal bool killed;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal virtual void Begin()
        {
        }

        /// <summary>Shows the tween at a fraction of one loop (0 = start, 1 = end).</summary>
        internal abstract void Apply(float fraction);

        /// <summary>Moves to the given time from the start; true once the last loop has ended.</summary>
        internal bool Goto(float time)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            if (duration <= 0f || time >= FullDuration)
            {
                Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f);
                return true;
            }
            int loop = (int)(time / duration);
            float local = (time - loop * duration) / duration;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - local : local);
            return false;
        }
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;

        internal override void Begin() => begin();

        internal override void Apply(float fraction) => apply(DOTween.Evaluate(ease, fraction));
    }

    /// <summary>Tweens played one after another.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();

        internal Sequence() => ease = Ease.Linear;

        public Sequence Append(Tween t)
        {
            DOTween.running.Remove(t);
            items.Add(t);
            duration += t.FullDuration;
            return this;
        }

        internal override void Apply(float fraction)
        {
            float time = fraction * duration;
            float offset = 0f;
            foreach (var t in items)
            {
                if (time >= offset || t.started)
                {
                    t.Goto(Math.Max(0f, Math.Min(time - offset, t.FullDuration)));
                }
                offset += t.FullDuration;
            }
        }
    }

    /// <summary>The running tweens; Host.Step advances them once per frame.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            running.Add(t);
            return t;
        }

        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            return Add(new Tweener
            {
                target = target,
                duration = duration,
                begin = () => start = get(),
                apply = f => set(lerp(start, end, f)),
            });
        }

        public static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration) => Make(null, () => getter(), v => setter(v), endValue, duration, Lerp<T>());

        private static Func<T, T, float, T> Lerp<T>()
        {
            object f;
            if (typeof(T) == typeof(float))
            {
                f = (Func<float, float, float, float>)((a, b, t) => a + (b - a) * t);
            }
            else if (typeof(T) == typeof(Vector2))
            {
                f = (Func<Vector2, Vector2, float, Vector2>)((a, b, t) => a + (b - a) * t);
            }
            else if (typeof(T) == typeof(Vector3))
            {
                f = (Func<Vector3, Vector3, float, Vector3>)Vector3.LerpUnclamped;
            }
            else if (typeof(T) == typeof(Color))
            {
                f = (Func<Color, Color, float, Color>)ColorLerp;
            }
            else
            {
                // Any other type holds its start value until the end, then jumps to the end value.
                // The real DOTween interpolates the other types it supports, such as int and
                // double.
                f = (Func<T, T, float, T>)((a, b, t) => t < 1f ? a : b);
            }
            return (Func<T, T, float, T>)f;
        }

        internal static Color ColorLerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>Kills the tweens with that id or target, first moving them to their end if complete.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = running.Where(t => Same(t.id, targetOrId) || Same(t.target, targetOrId)).ToList();
            foreach (var t in found)
            {
                t.Kill(complete);
            }
            return found.Count;
        }

        private static bool Same(object a, object b) => a is UnityEngine.Object || b is UnityEngine.Object ? ReferenceEquals(a, b) : Equals(a, b);

        internal static void Update(float deltaTime)
        {
            foreach (var t in running.ToList())
            {
                if (t.killed)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object o && !o)
                {
                    t.Kill();
                    continue;
                }
                t.elapsed += deltaTime;
                if (t.Goto(t.elapsed))
                {
                    t.Kill();
                }
            }
        }

        internal static void Clear() => running.Clear();

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    /// <summary>Settings chained on a tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed)
            {
                return;
            }
            if (complete && t.loops >= 0)
            {
                t.Goto(t.FullDuration);
            }
            t.killed = true;
            DOTween.running.Remove(t);
        }
    }

    /// <summary>The DO* shortcuts on engine objects.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => DOTween.Make(t, () => t.position, v => t.position = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration) => DOTween.Make(t, () => t.position.y, v => t.position = new Vector3(t.position.x, v, t.position.z), endValue, duration, (a, b, f) => a + (b - a) * f);

        /// <summary>
        /// Each Euler angle is lerped as a plain number, so going from 350 to 10 degrees turns back
        /// through 180. The real DORotate, in its default Fast mode, takes the shortest way.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) => DOTween.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => DOTween.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) => DOTween.Make(g, () => g.color, v => g.color = v, endValue, duration, DOTween.ColorLerp);
    }
}
