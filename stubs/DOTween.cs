// Replacement for the DOTween tweening library (DG.Tweening), doing the real work: the tweens src/
// calls, ticked by the engine stand-in each frame. A tween takes its start value when it starts
// (after its delay) and ends exactly on its end value. Only the sine eases curve; others are linear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A tween with no SetEase is linear here, while DOTween's default ease is OutQuad.
    /// </summary>
    public enum Ease { Unset, InSine, OutSine, InOutSine, InFlash, OutBounce, OutElastic }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal object target, id;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onStart, onComplete;
        internal Action begin;
        internal Action<float> apply;
        internal bool started, killed;

        internal float Eased(float k)
        {
            switch (ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(k * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(k * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(Math.PI * k)) / 2;
                default: return k;
            }
        }

        internal void Complete()
        {
            killed = true;
            if (!started) begin();
            apply(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0 : 1);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => Add(null, duration, () => { }, k => setter(startValue + (endValue - startValue) * k));

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Add(null, duration, () => from = getter(), k => setter(Vector3.LerpUnclamped(from, endValue, k)));
        }

        internal static Tweener Add(object target, float duration, Action begin, Action<float> apply)
        {
            var tween = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static int Kill(object target, bool complete)
        {
            List<Tween> killed = tweens.Where(t => t.target == target && !t.killed).ToList();
            foreach (Tween t in killed)
            {
                tweens.Remove(t);
                if (complete) t.Complete();
                else t.killed = true;
            }
            return killed.Count;
        }

        internal static void Clear() => tweens.Clear();

        /// <summary>Moves every tween on by the frame's time; called by the engine each frame.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && !o)
                {
                    t.killed = true;
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += deltaTime;
                if (!t.started)
                {
                    if (t.elapsed < t.delay) continue;
                    t.elapsed -= t.delay;
                    t.started = true;
                    t.begin();
                    Safe(t.onStart);
                }
                if (t.loops >= 0 && t.elapsed >= t.duration * t.loops)
                {
                    tweens.Remove(t);
                    try { t.Complete(); }
                    catch (Exception e) { Debug.LogError(e); }
                    continue;
                }
                int loop = (int)(t.elapsed / t.duration);
                float k = t.elapsed / t.duration - loop;
                if (t.loopType == LoopType.Yoyo && loop % 2 == 1) k = 1 - k;
                t.apply(t.Eased(k));
            }
        }

        static void Safe(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogError(e); }
        }
    }

    /// <summary>Settings on a tween; each is safe on a null tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) { t.loops = loops; t.loopType = loopType; } return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    /// <summary>The Transform tweens.</summary>
    public static class ShortcutExtensions
    {
        static Tweener Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 from = Vector3.zero, to = Vector3.zero;
            return DOTween.Add(target, duration, () => { from = get(); to = end(from); }, k => set(Vector3.LerpUnclamped(from, to, k)));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => Vector(target, duration, () => target.position, v => target.position = v, from => endValue);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => Vector(target, duration, () => target.position, v => target.position = v, from => new Vector3(endValue, from.y, from.z));

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
            => Vector(target, duration, () => target.position, v => target.position = v, from => new Vector3(from.x, endValue, from.z));

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => Vector(target, duration, () => target.localPosition, v => target.localPosition = v, from => new Vector3(from.x, endValue, from.z));

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Vector(target, duration, () => target.localScale, v => target.localScale = v, from => endValue);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Moves to endValue while rising up to jumpPower and back, numJumps times.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // In DOTween, DOJump returns a Sequence and takes an optional snapping argument. Here
            // it is a single Tweener whose height each hop traces 4·jumpPower·h·(1−h), so at
            // mid-hop (h = 0.5) it reaches jumpPower.
            Vector3 from = Vector3.zero;
            return DOTween.Add(target, duration, () => from = target.position, k =>
            {
                float hop = k * numJumps % 1;
                target.position = Vector3.LerpUnclamped(from, endValue, k) + Vector3.up * (k >= 1 ? 0 : jumpPower * 4 * hop * (1 - hop));
            });
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
