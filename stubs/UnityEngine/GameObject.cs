// Stand-in for Unity's UnityEngine.GameObject: name, tag, layer, active state, components, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keep, template;
        string goName = "";
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which rejects setting a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) {
            goName = name ?? "";
            template = Engine.buildingTemplate > 0;
            var t = new Transform();
            Attach(t);
            Engine.Register(this);
            if (components != null) foreach (var c in components) AddComponent(c);
        }
        internal override string GetName() => goName;
        internal override void SetName(string v) => goName = v ?? "";

        internal void Attach(Component c) {
            c.go = this;
            if (c is Transform t) { if (components.Count > 0) components[0] = t; else components.Add(t); }
            else components.Add(c);
        }

        public Transform transform => components.Count > 0 ? (Transform)components[0] : null;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy {
            get {
                for (var t = transform; t != null; t = t.parentT) if (!t.go.activeSelfFlag) return false;
                return true;
            }
        }
        internal bool Live => !destroyed && !template && activeInHierarchy;

        public void SetActive(bool value) {
            if (activeSelfFlag == value) return;
            bool was = Live;
            activeSelfFlag = value;
            bool now = Live;
            if (was != now) Engine.PropagateActive(this, now);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
            var res = new List<Component>();
            Collect(this, type, includeInactive, res, true);
            return res.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, List<Component> res, bool first) {
            if (!includeInactive && !(first ? go.activeInHierarchy : go.activeSelfFlag)) return;
            foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) res.Add(c);
            foreach (var ch in go.transform.children.ToArray()) Collect(ch.go, type, includeInactive, res, false);
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        /// <summary>
        /// Inactive game objects are searched too in this stub, unlike Unity, whose
        /// GetComponentInParent without includeInactive skips components on inactive objects.
        /// </summary>
        public Component GetComponentInParent(Type type) {
            for (var t = transform; t != null; t = t.parentT) { var c = t.go.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) {
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && Messages.Call(mb, methodName, value)) any = true;
            if (!any)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public static GameObject Find(string name) {
            if (name == null) return null;
            if (name.Contains('/')) {
                var path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string first = i < 0 ? path : path.Substring(0, i);
                foreach (var go in Engine.LiveObjects())
                    if (go.transform.parentT == null && go.name == first && go.activeInHierarchy) {
                        if (i < 0) return go;
                        var t = go.transform.Find(path.Substring(i + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
