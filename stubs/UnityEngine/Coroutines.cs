// Stand-in for Unity's coroutine scheduler, Invoke timers and yield instructions (WaitForSeconds, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction {
        readonly float until;
        /// <summary>
        /// The end time is fixed in the constructor, so yielding the same instance again after it
        /// has finished does not wait, unlike Unity's class, which starts timing at its first
        /// keepWaiting check and resets once done, so an instance can be reused.
        /// </summary>
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }
    public class AsyncOperation : YieldInstruction {
        volatile bool done;
        float prog;
        Action<AsyncOperation> onCompleted;
        public virtual bool isDone => done;
        public virtual float progress => done ? 1f : prog;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed {
            add { if (isDone) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        protected void SetProgress(float value) => prog = value;
        // Marks the operation done (from any thread); `completed` is raised on the main thread.
        protected void SetDone() {
            if (done) return;
            done = true;
            Engine.Post(() => { var c = onCompleted; onCompleted = null; try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); } });
        }
        internal void MarkDone() => SetDone();
    }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal IEnumerator root;
        internal bool done;
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal Coroutine() { }
    }

    internal static class Coroutines {
        internal enum Phase { Update, EndOfFrame }
        static readonly List<Coroutine> running = new List<Coroutine>();
        static Phase current = Phase.Update;

        internal static void Clear() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            // A null routine is logged and gives null in this stub, unlike Unity, which throws a
            // NullReferenceException.
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!owner.go.Live) {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co) {
            while (!co.done) {
                if (co.owner.destroyed) { co.done = true; break; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (!more) {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
                else if (y is WaitForEndOfFrame && current == Phase.EndOfFrame) co.yieldFrame = Time.frameCount; // next frame's end
                else if (y is WaitForEndOfFrame) co.yieldFrame = Time.frameCount - 1;
                return;
            }
            running.Remove(co);
        }

        static bool Ready(Coroutine co, Phase phase) {
            switch (co.wait) {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame && Time.frameCount > co.yieldFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.resumeAt;
                case Coroutine other: return phase == Phase.Update && (other.done || other.owner.destroyed);
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update && Time.frameCount > co.yieldFrame;
            }
        }

        internal static void Tick(Phase phase) {
            current = phase;
            foreach (var co in running.ToArray()) {
                if (co.done) { running.Remove(co); continue; }
                if (co.owner.destroyed) { co.done = true; running.Remove(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
            current = Phase.Update;
        }

        internal static void Stop(MonoBehaviour owner, object key) {
            foreach (var co in running.ToArray())
                if (co.owner == owner && (ReferenceEquals(co, key) || ReferenceEquals(co.root, key))) {
                    co.done = true; running.Remove(co);
                }
        }
        internal static void StopAll(MonoBehaviour owner) {
            foreach (var co in running.ToArray()) if (ReferenceEquals(co.owner, owner)) { co.done = true; running.Remove(co); }
        }
    }

    internal static class Invokes {
        sealed class Entry { public MonoBehaviour target; public string name; public float at, rate; }
        static readonly List<Entry> entries = new List<Entry>();
        internal static void Clear() => entries.Clear();
        internal static void Add(MonoBehaviour target, string name, float delay, float rate) =>
            entries.Add(new Entry { target = target, name = name, at = Time.time + delay, rate = rate });
        internal static void Cancel(MonoBehaviour target, string name) => entries.RemoveAll(e => ReferenceEquals(e.target, target) && (name == null || e.name == name));
        internal static bool Has(MonoBehaviour target, string name) => entries.Any(e => ReferenceEquals(e.target, target) && (name == null || e.name == name));
        internal static void Tick() {
            foreach (var e in entries.Where(e => e.at <= Time.time).ToArray()) {
                if (!entries.Contains(e)) continue;
                if (e.target.destroyed) { entries.Remove(e); continue; }
                if (e.rate > 0) e.at += e.rate; else entries.Remove(e);
                var m = Messages.Find(e.target.GetType(), e.name);
                if (m == null || m.GetParameters().Length != 0) Debug.LogError($"Trying to Invoke method: {e.target.GetType().Name}.{e.name} couldn't be called.");
                else Messages.Invoke(e.target, m);
            }
        }
    }
}
