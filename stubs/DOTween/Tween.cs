// Stand-in for DOTween's core (DG.Tweening: Tween, Tweener, Sequence, DOTween, settings): a small tween engine ticked by the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InCubic, OutCubic, InOutCubic, OutExpo, InBack, OutBack, InOutBack }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, started, completed, sequenced;
        internal TweenCallback onStart, onUpdate, onComplete;

        protected Tween() { DOTween.Add(this); }

        internal float FullDuration => delay + duration * Math.Max(loops, 1);

        internal virtual void Startup() { }
        internal abstract void Render(float local, bool end);

        // Moves the tween to p seconds after its creation (delay included); fires its callbacks.
        internal void Goto(float p)
        {
            position = p;
            if (!active || completed || p < delay) return;
            if (target is UnityEngine.Object o && o == null) { active = false; return; }
            if (!started) { started = true; Startup(); DOTween.Fire(onStart); }
            float local = p - delay;
            bool end = loops >= 0 && local >= duration * Math.Max(loops, 1);
            Render(end ? duration * Math.Max(loops, 1) : local, end);
            DOTween.Fire(onUpdate);
            if (!end) return;
            completed = true;
            DOTween.Fire(onComplete);
            if (!sequenced) active = false;
        }

        internal void DoKill(bool complete)
        {
            if (complete && active && loops >= 0) Goto(FullDuration);
            active = false;
        }
    }

    // A tween of a value held as a Vector3 (floats use x): curve(start, end, eased) gives the value.
    public class Tweener : Tween
    {
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 start, end;
        internal bool fixedStart;
        internal Func<Vector3, Vector3, float, Vector3> curve = (a, b, t) => a + (b - a) * t;

        internal override void Startup() { if (!fixedStart) start = getter(); }

        internal override void Render(float local, bool end)
        {
            int k = Math.Max(loops, 1) - 1;
            float t = 1;
            if (!end && duration > 0) { k = (int)(local / duration); t = local / duration - k; }
            if (loopType == LoopType.Yoyo && k % 2 == 1) t = 1 - t;
            float e = DOTween.Evaluate(ease, t);
            setter(curve(start, this.end, loopType == LoopType.Incremental ? k + e : e));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Item> items = new List<Item>();

        internal Sequence Add(float at, Tween t, TweenCallback callback)
        {
            if (t != null) { t.sequenced = true; if (t.loops < 0) t.loops = 1; }
            items.Add(new Item { at = at, tween = t, callback = callback });
            duration = Math.Max(duration, at + (t?.FullDuration ?? 0));
            return this;
        }

        /// <summary>
        /// A Sequence's own ease and loops have no effect in this stub: items run on unscaled time,
        /// and finished children and callbacks are not replayed, so a looping Sequence plays once
        /// and then idles; DOTween eases the whole timeline and replays it on each loop.
        /// </summary>
        internal override void Render(float local, bool end)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var it = items[i];
                if (local < it.at) continue;
                if (it.tween != null) it.tween.Goto(local - it.at);
                else if (!it.done) { it.done = true; DOTween.Fire(it.callback); }
            }
        }
    }

    public static class DOTween
    {
        sealed class Driver : MonoBehaviour
        {
            void Update() => Tick(Time.deltaTime);
        }

        static readonly List<Tween> tweens = new List<Tween>();
        static Driver driver;

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<Driver>();
            }
            tweens.Add(t);
        }

        static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.sequenced || !t.playing) continue;
                try { t.Goto(t.position + dt); }
                catch (Exception e) { Debug.LogException(e); t.active = false; }
            }
            tweens.RemoveAll(t => !t.active || t.sequenced);
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && !t.sequenced && t.target == target) { t.DoKill(complete); n++; }
            return n;
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration) =>
            new Tweener
            {
                getter = () => Vector3.zero, setter = v => setter(v.x), start = new Vector3(startValue, 0, 0),
                end = new Vector3(endValue, 0, 0), fixedStart = true, duration = duration
            };

        internal static float Evaluate(Ease ease, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1;
            float u = t - 1;
            switch (ease)
            {
                case Ease.OutQuad: return 1 - u * u;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 + u * u * u;
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * u * u * u;
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * u * u * u + c1 * u * u;
                case Ease.InOutBack:
                    return t < 0.5f
                        ? 2 * t * 2 * t * ((c2 + 1) * 2 * t - c2) / 2
                        : (2 * u * 2 * u * ((c2 + 1) * 2 * u + c2) + 2) / 2;
                default: return t;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        // Tweens from the given value to the current one; the target jumps to the given value now.
        public static Tweener From(this Tweener t)
        {
            var given = t.end;
            t.end = t.getter();
            t.start = given;
            t.fixedStart = true;
            t.setter(given);
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s.Add(s.duration, t, null);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t, null);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Add(s.duration, null, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.Add(atPosition, null, callback);

        // Control calls tolerate a null tween (GameOverAdRewardUI pauses a tween it never made).
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static void Kill(this Tween t, bool complete = false) { t?.DoKill(complete); }
    }
}
