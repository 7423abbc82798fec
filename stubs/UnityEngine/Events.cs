// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent with 0-3 arguments,
// with the persistent calls a view sets (as the inspector does), which run before the listeners added in code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    // A listener that throws is logged and the others still run. RemoveAllListeners leaves the persistent calls.
    [Serializable]
    public abstract class UnityEventBase {
        readonly List<Delegate> listeners = new List<Delegate>();
        // A method of a component (no parameter, or one given the constant arg); a destroyed target is skipped.
        internal readonly List<(Object target, MethodInfo method, object arg)> persistentCalls = new List<(Object, MethodInfo, object)>();
        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
        public void RemoveAllListeners() => listeners.Clear();
        protected void Raise<TD>(Action<TD> call) where TD : Delegate {
            foreach (var (target, method, arg) in persistentCalls.ToArray()) {
                if (!target) continue;
                try { method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (var d in listeners.ToArray()) {
                try { call((TD)d); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise<UnityAction>(a => a());
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Raise<UnityAction<T0>>(a => a(arg0));
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise<UnityAction<T0, T1>>(a => a(arg0, arg1));
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Raise<UnityAction<T0, T1, T2>>(a => a(arg0, arg1, arg2));
    }
}
