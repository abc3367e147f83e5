// Stand-in for the DOTween package (DG.Tweening): tweens, sequences and the shortcuts the
// scripts call, advanced by the engine loop each frame in scaled or unscaled time.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutCubic, InOutSine, InBack, OutBack }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal object id, target;
        internal TweenCallback onStart, onComplete;
        internal bool unscaled, started, complete, killed, nested;

        internal Tween(float duration)
        {
            this.duration = duration;
            DOTween.running.Add(this);
        }

        internal float Length => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal void Advance(float dt)
        {
            elapsed += dt;
            Goto(elapsed);
        }

        /// <summary>Places the tween at time t from its creation (delay included).</summary>
        internal void Goto(float t)
        {
            if (complete || killed || t < delay) return;
            if (!started)
            {
                started = true;
                Begin();
                onStart?.Invoke();
            }
            t -= delay;
            bool done = t >= Length - delay;
            float local;
            int loop;
            if (duration <= 0f) { loop = Math.Max(loops - 1, 0); local = 1f; }
            else if (done) { loop = loops - 1; local = 1f; }
            else { loop = (int)(t / duration); local = t / duration - loop; }
            Render(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - local : local);
            if (!done) return;
            complete = true;
            onComplete?.Invoke();
        }

        internal abstract void Begin();
        internal abstract void Render(float fraction);

        internal static float Eased(Ease ease, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
                default: return t;
            }
        }
    }

    /// <summary>Reads its start value when it starts, then sets the value for each eased fraction.</summary>
    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        internal Tweener(float duration, object target, Func<Action<float>> setup) : base(duration)
        {
            this.target = target;
            this.setup = setup;
        }

        internal override void Begin() => apply = setup();
        internal override void Render(float fraction) => apply(Eased(ease, fraction));
    }

    /// <summary>Tweens, callbacks and intervals on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback call)> items = new List<(float, Tween, TweenCallback)>();
        /// <summary>
        /// called lets each callback run only once for the Sequence's whole life, so a looping or
        /// rewound Sequence fires a callback only the first time its point is passed. DOTween runs
        /// Sequence callbacks again on each loop.
        /// </summary>
        readonly HashSet<int> called = new HashSet<int>();
        internal float lastStart;

        internal Sequence() : base(0f) => ease = Ease.Linear;

        internal void Place(float at, Tween tween, TweenCallback call)
        {
            if (tween != null)
            {
                tween.nested = true;
                DOTween.running.Remove(tween);
                duration = Math.Max(duration, at + tween.Length);
            }
            items.Add((at, tween, call));
        }

        internal override void Begin() { }

        internal override void Render(float fraction)
        {
            float t = Eased(ease, fraction) * duration;
            for (int i = 0; i < items.Count; i++)
            {
                var (at, tween, call) = items[i];
                if (t < at) continue;
                if (tween != null) tween.Goto(t - at);
                else if (called.Add(i)) call();
            }
        }
    }

    public class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new Tweener(duration, null, () => { float s = getter(); return e => setter(s + (endValue - s) * e); });

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the tweens with that id or target; answers how many.</summary>
        public static int Kill(object targetOrId) => KillWhere(t => Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId), false);

        internal static int KillWhere(Func<Tween, bool> match, bool complete)
        {
            var list = running.Where(t => !t.killed && match(t)).ToList();
            foreach (var t in list)
            {
                if (complete) t.Goto(float.MaxValue);
                t.Kill();
            }
            return list.Count;
        }

        internal static void Step(float scaled, float unscaled)
        {
            foreach (var t in running.ToList())
            {
                if (t.killed || t.nested) continue;
                if (t.target is UnityEngine.Object o && o == null) t.Kill();
                else t.Advance(t.unscaled ? unscaled : scaled);
            }
            running.RemoveAll(t => t.killed || t.complete || t.nested);
        }

        internal static void Clear() => running.Clear();
    }

    public static class DOVirtual
    {
        /// <summary>
        /// This DelayedCall counts in scaled time, since unscaled stays false. DOTween's
        /// DelayedCall takes an ignoreTimeScale argument that defaults to true, so there it keeps
        /// running while Time.timeScale is 0.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
            => new Tweener(delay, null, () => e => { }) { onComplete = callback };
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            t.killed = true;
            DOTween.running.Remove(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, string stringId) where T : Tween { t.id = stringId; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.lastStart = s.duration;
            s.Place(s.duration, t, null);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Place(s.lastStart, t, null);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Place(s.duration, null, callback);
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Material target, float endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.color; return e => target.color = Faded(s, endValue, e); });

        internal static Color Faded(Color c, float endAlpha, float e)
        {
            c.a += (endAlpha - c.a) * e;
            return c;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.position; return e => target.position = Vector3.LerpUnclamped(s, endValue, e); });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.localPosition; return e => target.localPosition = Vector3.LerpUnclamped(s, endValue, e); });

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, false, endValue, duration, mode);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.rotation; return e => target.rotation = Quaternion.Slerp(s, endValue, e); });

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, true, endValue, duration, mode);

        /// <summary>Fast takes the shortest way; FastBeyond360 turns through every degree between the angles.</summary>
        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode)
            => new Tweener(duration, target, () =>
            {
                void Set(Quaternion r) { if (local) target.localRotation = r; else target.rotation = r; }
                var q = local ? target.localRotation : target.rotation;
                var s = q.eulerAngles;
                if (mode == RotateMode.FastBeyond360) return e => Set(Quaternion.Euler(Vector3.LerpUnclamped(s, endValue, e)));
                return e => Set(Quaternion.Slerp(q, Quaternion.Euler(endValue), e));
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.localScale; return e => target.localScale = Vector3.LerpUnclamped(s, endValue, e); });

        /// <summary>Swings vibrato times around the start rotation, fading, and ends there.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
            => new Tweener(duration, target, () =>
            {
                var s = target.localRotation;
                // elasticity is ignored here, and the swing follows a fading sine. In DOTween,
                // elasticity (0 to 1) sets how far each swing goes back past the start rotation.
                return e => target.localRotation = e >= 1f ? s : s * Quaternion.Euler(punch * (Mathf.Sin(e * vibrato * Mathf.PI) * (1f - e)));
            });

        /// <summary>Jumps to random offsets up to strength, vibrato times, and ends where it began.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
            => new Tweener(duration, target, () =>
            {
                var s = target.localPosition;
                // randomness and snapping are ignored here: offsets point anywhere in the sphere
                // and are not rounded. DOTween limits each change of direction by randomness (0 to
                // 180 degrees) and rounds to whole units when snapping is true.
                var offsets = Enumerable.Range(0, Math.Max(vibrato, 1)).Select(_ => UnityEngine.Random.insideUnitSphere * strength).ToArray();
                return e => target.localPosition = e >= 1f ? s : s + offsets[Math.Min((int)(e * offsets.Length), offsets.Length - 1)] * (fadeOut ? 1f - e : 1f);
            });

        /// <summary>Moves to endValue while rising and falling numJumps times by jumpPower.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            var move = new Tweener(duration, target, () =>
            {
                var s = target.position;
                return e =>
                {
                    float f = e * numJumps % 1f;
                    target.position = Vector3.LerpUnclamped(s, endValue, e) + Vector3.up * (e >= 1f ? 0f : jumpPower * 4f * f * (1f - f));
                };
            }) { ease = Ease.Linear };
            var jump = DOTween.Sequence().Append(move);
            jump.target = target;
            return jump;
        }

        public static int DOKill(this Component target, bool complete = false)
            => DOTween.KillWhere(t => ReferenceEquals(t.target, target), complete);

        public static int DOKill(this Material target, bool complete)
            => DOTween.KillWhere(t => ReferenceEquals(t.target, target), complete);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.color; return e => target.color = Color.LerpUnclamped(s, endValue, e); });
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.color; return e => target.color = Color.LerpUnclamped(s, endValue, e); });

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
            => new Tweener(duration, target, () => { var s = target.color; return e => target.color = ShortcutExtensions.Faded(s, endValue, e); });
    }
}
