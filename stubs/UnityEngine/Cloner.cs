// Stand-in for Unity's Instantiate: clones a hierarchy, copies serialized fields, remaps inner references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
    internal static class Cloner {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // The stand-ins' own types: all their instance fields are state to copy; game types copy serialized fields only.
        internal static bool IsStandIn(Type t) {
            string a = t.Assembly.GetName().Name;
            return a.StartsWith("UnityEngine") || a == "DOTween" || a == "DragonBones" || a == "EZObjectPools";
        }
        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t);

        // Fields Unity's serializer writes: public or [SerializeField], not static/readonly/[NonSerialized].
        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        internal static FieldInfo[] Fields(Type type) {
            lock (fieldCache) {
                if (fieldCache.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !IsCore(t); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (IsStandIn(t) ? !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f))
                            list.Add(f);
                return fieldCache[type] = list.ToArray();
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.buildingTemplate++;
            GameObject root;
            try { root = Shape(src, map); }
            finally { Engine.buildingTemplate--; }
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            root.name = src.name + "(Clone)";
            foreach (var o in map.Values) if (o is GameObject g) { g.template = false; Engine.Register(g); }
            var rt = root.transform;
            Vector3 wp = src.transform.position;
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (parent == null || worldStays) rt.position = wp;
            if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
            if (root.Live) Engine.PropagateActive(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject Shape(GameObject src, Dictionary<object, object> map) {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            foreach (var c in src.components) {
                if (c.destroyed) continue;
                Component n;
                if (c is Transform t) {
                    if (t.GetType() != go.transform.GetType()) go.AddComponent(t.GetType());
                    n = go.transform; go.transform.CopyFrom(t);
                } else {
                    n = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(n);
                    if (n is Behaviour nb) { nb.msgs = Messages.For(c.GetType()); nb.enabledFlag = ((Behaviour)c).enabledFlag; }
                }
                map[c] = n;
            }
            foreach (var ch in src.transform.children) {
                var cg = Shape(ch.go, map);
                cg.transform.parentT = go.transform; go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static readonly object Skip = new object();
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0) {
            foreach (var f in Fields(from.GetType())) {
                var v = Copy(f.GetValue(from), map, depth);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        // Deep-copies a serialized value; UnityEngine.Object references inside the clone are remapped.
        static object Copy(object v, Dictionary<object, object> map, int depth) {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is UnityEventBase ev) { // listeners added in code stay behind; persistent calls point into the clone
                var ne = (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (var (target, method, arg) in ev.persistentCalls) ne.persistentCalls.Add(((Object)Copy(target, map, depth), method, Copy(arg, map, depth)));
                return ne;
            }
            if (depth > 10) return Skip;
            if (v is Array arr) {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { var e = Copy(arr.GetValue(i), map, depth + 1); na.SetValue(e == Skip ? null : e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var c = Copy(e, map, depth + 1); nl.Add(c == Skip ? null : c); }
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)) {
                var n = Activator.CreateInstance(t, true);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return Skip;
        }
    }
}
