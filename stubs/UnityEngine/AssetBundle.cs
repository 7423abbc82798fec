// Stand-in for Unity's AssetBundle over a folder; views (prefabs) are JSON files built as inactive templates.
// View format, file <folder>/<AssetName>.json (name case-insensitive), one node:
//   {"name":"X", "active":true, "tag":"T", "components":["Full.Type", {"type":"Full.Type", "enabled":true, "fields":{"f":VALUE}}], "children":[node, ...]}
// Every node carries a RectTransform. Types: full name, "Full.Type, Assembly", or plain class name.
// VALUE: number/string/bool (enum by number or name; Vector2/3 and Color as [numbers]); [VALUE, ...] for arrays/lists;
//   {"$ref":"a/b"} the GameObject at that path under the view root ("" = root), or its component of the field's type;
//   {"$view":"Other"} another view of this bundle; {"$asset":"name"} an asset of the field's type from this bundle; {...} a [Serializable] object;
//   for a UnityEvent field (e.g. a Button's "onClick"), {"$calls":[{"target":"a/b", "method":"M", "arg":VALUE}, ...]} its persistent calls, as
//   the inspector sets them: method M (public or not) of the first component at that path ("" = root) that has it, with no parameter,
//   or with one given the constant "arg"; run on each Invoke before the listeners added in code, and kept by Instantiate, pointing into the clone.
// Unset serialized UnityEngine.Object fields of game components get blank placeholders, as an authored prefab has.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine {
    public class AssetBundle : Object {
        readonly string folder;
        readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        AssetBundle(string folder) { this.folder = folder; name = Path.GetFileName(folder); }

        public static AssetBundle LoadFromFile(string path) {
            if (path == null) return null;
            if (path.StartsWith("file://")) path = path.Substring(7);
            return Directory.Exists(path) ? new AssetBundle(Path.GetFullPath(path)) : null;
        }

        static string Stem(string assetName) {
            string n = assetName.Replace('\\', '/');
            return n.Substring(n.LastIndexOf('/') + 1);
        }
        string FindFile(string stem) => Directory.GetFiles(folder).FirstOrDefault(f =>
            string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(Path.GetFileName(f), stem, StringComparison.OrdinalIgnoreCase));

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type) {
            if (destroyed || name == null) return null;
            string stem = Stem(name);
            string f = FindFile(stem);
            if (f == null) f = FindFile(Path.GetFileNameWithoutExtension(stem));
            bool isView = f != null && f.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && !typeof(TextAsset).IsAssignableFrom(type);
            if (isView || typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type)) {
                if (!isView) return null;
                var go = View(f);
                return type.IsInstanceOfType(go) ? go : go.GetComponent(type);
            }
            // Unlike Unity, a file that is not a view is never decoded. Asked for as Object or
            // TextAsset, it gives its raw bytes as a TextAsset, whatever its extension. Asked for
            // as any other asset type, such as Texture2D, it gives a blank placeholder, and it
            // does so even when no file of that name exists, where Unity gives null.
            if (type == typeof(Object)) type = typeof(TextAsset);
            string key = type.FullName + ":" + Path.GetFileNameWithoutExtension(stem).ToLowerInvariant();
            if (cache.TryGetValue(key, out var a)) return a;
            if (typeof(TextAsset).IsAssignableFrom(type)) a = f == null ? null : new TextAsset(File.ReadAllBytes(f));
            else a = Blank(type);
            if (a != null) { a.name = f != null ? Path.GetFileNameWithoutExtension(f) : Path.GetFileNameWithoutExtension(stem); cache[key] = a; }
            return a;
        }

        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        Object[] LoadAllAssets(Type type) {
            if (destroyed) return new Object[0];
            // Because LoadAsset falls back to blanks, asking for a type such as Texture2D yields
            // one placeholder for each non-view file in the folder, text files included. Unity
            // returns only the assets that really are of that type.
            return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadAsset(Path.GetFileName(f), type)).Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects) {
            if (unloadAllLoadedObjects) foreach (var o in cache.Values) Engine.DestroyNow(o);
            cache.Clear();
            destroyed = true;
        }

        // A blank asset (placeholder art or sound) of the given type.
        internal static Object Blank(Type type) {
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
            if (type == typeof(Texture2D)) return new Texture2D(2, 2);
            if (type == typeof(GameObject)) return new GameObject();
            try { return (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return (Object)RuntimeHelpers.GetUninitializedObject(type); }
        }

        GameObject View(string file) {
            string key = "view:" + Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
            if (cache.TryGetValue(key, out var cached)) return (GameObject)cached;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var fills = new List<(Component, JsonElement)>();
            Engine.buildingTemplate++;
            try {
                var root = Node(doc.RootElement, Path.GetFileNameWithoutExtension(file), fills);
                cache[key] = root;
                foreach (var (c, fields) in fills)
                    foreach (var p in fields.EnumerateObject()) Set(c, p.Name, p.Value, root);
                foreach (var c in root.GetComponentsInChildren<Component>(true)) Placeholders(c, 0);
                return root;
            } finally { Engine.buildingTemplate--; }
        }

        GameObject Node(JsonElement n, string defaultName, List<(Component, JsonElement)> fills) {
            var go = new GameObject(n.TryGetProperty("name", out var nm) ? nm.GetString() : defaultName);
            go.AddComponent<RectTransform>();
            if (n.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
            if (n.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray()) {
                    string tn = c.ValueKind == JsonValueKind.String ? c.GetString() : c.GetProperty("type").GetString();
                    var t = ResolveType(tn);
                    if (t == null) { Debug.LogError($"View {defaultName}: unknown component type {tn}"); continue; }
                    var comp = typeof(Transform).IsAssignableFrom(t) ? go.transform : go.GetComponent(t) ?? go.AddComponent(t);
                    if (comp == null || c.ValueKind != JsonValueKind.Object) continue;
                    if (c.TryGetProperty("enabled", out var en) && comp is Behaviour b) b.enabledFlag = en.GetBoolean();
                    if (c.TryGetProperty("fields", out var fs)) fills.Add((comp, fs.Clone()));
                }
            if (n.TryGetProperty("children", out var ch))
                foreach (var c in ch.EnumerateArray()) {
                    var child = Node(c, "GameObject", fills);
                    child.transform.parentT = go.transform; go.transform.children.Add(child.transform);
                }
            if (n.TryGetProperty("active", out var ac)) go.activeSelfFlag = ac.GetBoolean();
            return go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type ResolveType(string name) {
            lock (types) {
                if (types.TryGetValue(name, out var t)) return t;
                t = Type.GetType(name);
                var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } });
                t ??= all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                if (t != null) types[name] = t;
                return t;
            }
        }

        void Set(object target, string member, JsonElement v, GameObject root) {
            for (var t = target.GetType(); t != null; t = t.BaseType) {
                var f = t.GetField(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, Value(v, f.FieldType, root)); return; }
                var p = t.GetProperty(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null && p.CanWrite) { p.SetValue(target, Value(v, p.PropertyType, root)); return; }
            }
            Debug.LogError($"View: {target.GetType().Name} has no member {member}");
        }

        object Value(JsonElement v, Type type, GameObject root) {
            switch (v.ValueKind) {
                case JsonValueKind.Null: return null;
                case JsonValueKind.Array:
                    if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)) {
                        var n = v.EnumerateArray().Select(e => e.GetSingle()).Concat(Enumerable.Repeat(type == typeof(Color) ? 1f : 0f, 4)).ToArray();
                        if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                        if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                        return new Color(n[0], n[1], n[2], n[3]);
                    }
                    Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var items = v.EnumerateArray().Select(e => Value(e, et, root)).ToArray();
                    if (type.IsArray) { var a = Array.CreateInstance(et, items.Length); for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i); return a; }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var i in items) list.Add(i);
                    return list;
                case JsonValueKind.Object:
                    if (v.TryGetProperty("$ref", out var r)) {
                        string path = r.GetString();
                        var t = string.IsNullOrEmpty(path) ? root.transform : root.transform.Find(path);
                        if (t == null) { Debug.LogError($"View {root.name}: no child {path}"); return null; }
                        return Pick(t.gameObject, type);
                    }
                    if (v.TryGetProperty("$view", out var vw)) return Pick((GameObject)LoadAsset(vw.GetString(), typeof(GameObject)), type);
                    if (v.TryGetProperty("$asset", out var asn)) return LoadAsset(asn.GetString(), type);
                    if (v.TryGetProperty("$calls", out var calls)) return Calls(calls, type, root);
                    var obj = Activator.CreateInstance(type, true);
                    foreach (var p in v.EnumerateObject()) Set(obj, p.Name, p.Value, root);
                    return obj;
                case JsonValueKind.String:
                    if (type.IsEnum) return Enum.Parse(type, v.GetString(), true);
                    return Convert.ChangeType(v.GetString(), type);
                case JsonValueKind.True: case JsonValueKind.False: return v.GetBoolean();
                default:
                    if (type.IsEnum) return Enum.ToObject(type, v.GetInt64());
                    return Convert.ChangeType(v.GetDouble(), type);
            }
        }
        UnityEventBase Calls(JsonElement calls, Type type, GameObject root) {
            var ev = (UnityEventBase)Activator.CreateInstance(type, true);
            foreach (var c in calls.EnumerateArray()) {
                string path = c.GetProperty("target").GetString(), name = c.GetProperty("method").GetString();
                bool hasArg = c.TryGetProperty("arg", out var arg);
                var t = path == "" ? root.transform : root.transform.Find(path);
                var call = (t?.GetComponents<Component>() ?? new Component[0]).Select(comp => (comp, m: comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (hasArg ? 1 : 0)))).FirstOrDefault(p => p.m != null);
                if (call.m == null) { Debug.LogError($"View {root.name}: no method {name} at {path}"); continue; }
                ev.persistentCalls.Add((call.comp, call.m, hasArg ? Value(arg, call.m.GetParameters()[0].ParameterType, root) : null));
            }
            return ev;
        }
        static object Pick(GameObject go, Type type) => go == null || type.IsInstanceOfType(go) ? go : go.GetComponent(type);

        // What Unity's serializer gives an authored prefab for serialized fields the view leaves unset.
        static void Placeholders(Component c, int depth) {
            if (Cloner.IsStandIn(c.GetType())) return;
            foreach (var f in Cloner.Fields(c.GetType())) {
                if (f.GetValue(c) != null || f.IsDefined(typeof(HideInInspector), false) || Cloner.IsStandIn(f.DeclaringType)) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
                    if (t.IsAbstract || depth > 2) continue;
                    var child = new GameObject(f.Name);
                    child.AddComponent<RectTransform>();
                    child.transform.parentT = c.transform; c.transform.children.Add(child.transform);
                    if (t == typeof(GameObject)) v = child;
                    else {
                        var comp = typeof(Transform).IsAssignableFrom(t) ? child.transform : child.AddComponent(t);
                        v = comp;
                        Placeholders(comp, depth + 1);
                    }
                } else if (typeof(Object).IsAssignableFrom(t)) {
                    var o = Blank(t);
                    if (o != null) o.name = f.Name;
                    v = o;
                } else if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (typeof(UnityEventBase).IsAssignableFrom(t) || (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract)) v = Activator.CreateInstance(t, true);
                if (v != null) f.SetValue(c, v);
            }
        }
    }
}
