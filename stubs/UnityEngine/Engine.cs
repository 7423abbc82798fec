// Stand-in for Unity's player loop (not Unity API): Engine.Reset/Step/Run drive messages, invokes, coroutines and destroys.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
    public static class Engine {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Queue<Action> mainQueue = new Queue<Action>();
        internal static int buildingTemplate;
        internal static bool quitRequested;
        static int mainThreadId = Thread.CurrentThread.ManagedThreadId;

        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == mainThreadId;

        public static void Reset(string persistentDataPath = null) {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            foreach (var go in objects.ToArray()) if (go.transform.parentT == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); pendingDestroy.Clear();
            lock (mainQueue) mainQueue.Clear();
            Coroutines.Clear(); Invokes.Clear();
            Time.Reset();
            quitRequested = false;
            SceneManagement.SceneManager.ResetScenes();
            string path = persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(path)) path = System.IO.Path.Combine(Environment.CurrentDirectory, "PersistentData");
            Application.SetPersistentDataPath(path);
            PlayerPrefs.Unload();
        }

        public static void Step(float deltaTime = 1f / 60f) {
            Time.Advance(deltaTime);
            RunQueued();
            SceneManagement.SceneManager.ProcessPending();
            foreach (var b in behaviours.ToArray())
                if (b.live && !b.started && !b.destroyed) { b.started = true; CallStart(b); }
            // FixedUpdate runs exactly once per Step whatever deltaTime is, unlike Unity, which
            // runs it zero or more times per frame on a fixed timestep.
            Broadcast(m => m.FixedUpdate);
            Broadcast(m => m.Update);
            Invokes.Tick();
            Coroutines.Tick(Coroutines.Phase.Update);
            Broadcast(m => m.LateUpdate);
            Coroutines.Tick(Coroutines.Phase.EndOfFrame);
            ProcessDestroys();
        }

        public static bool Run(Func<bool> until = null, float maxSeconds = float.PositiveInfinity, bool realTime = true) {
            float start = Time.unscaledTime;
            var sw = Stopwatch.StartNew();
            double last = 0;
            while (true) {
                if (until != null && until()) return true;
                if (quitRequested) {
                    quitRequested = false;
                    foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.msgs.OnApplicationQuit != null) Messages.Invoke(b, b.msgs.OnApplicationQuit);
                    return false;
                }
                if (Time.unscaledTime - start >= maxSeconds) return false;
                float dt = 1f / 60f;
                if (realTime) {
                    double now = sw.Elapsed.TotalSeconds, wait = last + 1.0 / 60 - now;
                    if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                    now = sw.Elapsed.TotalSeconds;
                    dt = (float)Math.Min(now - last, 1.0 / 3);
                    last = now;
                }
                Step(dt);
            }
        }

        // Runs an action on the main thread at the start of the next frame (now when already there).
        // The app going to the background (true) and back (false): OnApplicationPause to every live behaviour.
        public static void ApplicationPause(bool paused) {
            foreach (var b in behaviours.ToArray()) if (b.live && !b.destroyed) Messages.Call(b, "OnApplicationPause", paused);
        }

        internal static void Post(Action a) {
            if (IsMainThread) { a(); return; }
            lock (mainQueue) mainQueue.Enqueue(a);
        }
        static void RunQueued() {
            while (true) {
                Action a;
                lock (mainQueue) { if (mainQueue.Count == 0) return; a = mainQueue.Dequeue(); }
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Broadcast(Func<Messages, MethodInfo> pick) {
            foreach (var b in behaviours.ToArray()) {
                var m = pick(b.msgs);
                if (m != null && b.live && b.started && !b.destroyed) Messages.Invoke(b, m);
            }
        }
        static void CallStart(Behaviour b) {
            if (b.msgs.Start == null) return;
            var r = Messages.Invoke(b, b.msgs.Start);
            if (r is System.Collections.IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
        }

        internal static void Register(GameObject go) { if (!go.template) objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed).ToArray();
        internal static IEnumerable<GameObject> Roots() => LiveObjects().Where(g => g.transform.parentT == null);

        internal static Component AddComponent(GameObject go, Type type) {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
                Debug.LogError($"AddComponent: {type} is not a component type"); return null;
            }
            // Only the first type named in each RequireComponent is added here, unlike Unity,
            // which adds every type the attribute names.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(r.m_Type0) == null) go.AddComponent(r.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type)) {
                var old = go.transform;
                if (old.GetType() == type) return old;
                var t = (Transform)Activator.CreateInstance(type, true);
                t.CopyFrom(old);
                t.parentT = old.parentT; t.children = old.children;
                if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = t;
                foreach (var c in t.children) c.parentT = t;
                go.Attach(t); old.destroyed = true;
                return t;
            }
            var comp = (Component)Activator.CreateInstance(type, true);
            go.Attach(comp);
            if (comp is Behaviour b) {
                b.msgs = Messages.For(type);
                if (go.Live) Activate(b);
            }
            return comp;
        }

        // Awake (once) then OnEnable when enabled.
        internal static void Activate(Behaviour b) {
            if (!b.awoken) {
                b.awoken = true;
                behaviours.Add(b);
                if (b.msgs.Awake != null) Messages.Invoke(b, b.msgs.Awake);
                if (b.destroyed || !b.go.Live) return;
            }
            if (b.enabledFlag) Enable(b);
        }
        internal static void Enable(Behaviour b) {
            if (b.live) return;
            b.live = true;
            if (b.msgs.OnEnable != null) Messages.Invoke(b, b.msgs.OnEnable);
        }
        internal static void Disable(Behaviour b) {
            if (!b.live) return;
            b.live = false;
            if (b.msgs.OnDisable != null) Messages.Invoke(b, b.msgs.OnDisable);
        }

        internal static void PropagateActive(GameObject go, bool now) {
            foreach (var c in go.components.ToArray()) {
                if (!(c is Behaviour b) || b.destroyed) continue;
                if (now) { if (go.Live) Activate(b); }
                else { Disable(b); if (b is MonoBehaviour mb) Coroutines.StopAll(mb); }
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.go.activeSelfFlag && !ch.go.destroyed) PropagateActive(ch.go, now);
        }

        internal static void QueueDestroy(Object obj, float t) {
            if (!pendingDestroy.Any(p => ReferenceEquals(p.obj, obj))) pendingDestroy.Add((obj, Time.time + t));
        }
        static void ProcessDestroys() {
            if (pendingDestroy.Count == 0) return;
            var due = pendingDestroy.Where(p => p.at <= Time.time).ToList();
            pendingDestroy.RemoveAll(p => p.at <= Time.time);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj) {
            if (obj == null) return;
            if (obj is GameObject go) {
                if (go.Live) PropagateActive(go, false);
                DestroyTree(go);
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
            } else if (obj is Transform) {
                Debug.LogError("Destroying the transform component is not allowed.");
            } else if (obj is Component c) {
                DestroyComponent(c);
                c.go?.components.Remove(c);
            } else obj.destroyed = true;
        }
        static void DestroyTree(GameObject go) {
            foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.go);
            go.transform.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }
        static void DestroyComponent(Component c) {
            if (c.destroyed) return;
            if (c is Behaviour b) {
                Disable(b);
                if (b.awoken && b.msgs.OnDestroy != null) Messages.Invoke(b, b.msgs.OnDestroy);
                behaviours.Remove(b);
            }
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
            c.destroyed = true;
        }

        internal static void UnloadScene() {
            foreach (var go in Roots()) if (!go.keep) DestroyNow(go);
        }
    }

    // Message methods looked up by name on the runtime type (private included, most-derived declaration), cached per type.
    internal sealed class Messages {
        static readonly Dictionary<Type, Messages> byType = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo> byName = new Dictionary<(Type, string), MethodInfo>();
        internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;

        internal static Messages For(Type t) {
            lock (byType) {
                if (byType.TryGetValue(t, out var m)) return m;
                m = new Messages {
                    Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                    LateUpdate = Find(t, "LateUpdate"), FixedUpdate = Find(t, "FixedUpdate"), OnDisable = Find(t, "OnDisable"),
                    OnDestroy = Find(t, "OnDestroy"), OnApplicationQuit = Find(t, "OnApplicationQuit")
                };
                byType[t] = m;
                return m;
            }
        }
        internal static MethodInfo Find(Type t, string name) {
            lock (byName) {
                if (byName.TryGetValue((t, name), out var m)) return m;
                for (var x = t; x != null && m == null && x != typeof(Object); x = x.BaseType)
                    m = x.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(mi => mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1);
                byName[(t, name)] = m;
                return m;
            }
        }
        internal static object Invoke(object target, MethodInfo m, object arg = null) {
            try {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            } catch (Exception e) {
                Debug.LogException(e);
            }
            return null;
        }
        internal static bool Call(object target, string name, object arg) {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            Invoke(target, m, arg);
            return true;
        }
    }
}
