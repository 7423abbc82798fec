// Stand-in for Unity's UnityEngine.SceneManagement: scenes load EMPTY (not written); non-kept objects are destroyed.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene {
        internal string sceneName; internal int index;
        public string name => sceneName;
        public int buildIndex => index;
        public override string ToString() => sceneName;
    }

    public static class SceneManager {
        sealed class LoadOp : AsyncOperation {
            internal Scene scene; internal LoadSceneMode mode; internal bool ready;
            public override float progress => isDone ? 1f : ready ? 0.9f : 0f;
            internal void Finish() => MarkDone();
        }
        static readonly List<string> names = new List<string> { "Init" };
        static readonly List<LoadOp> pending = new List<LoadOp>();
        static Scene active;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void ResetScenes() { pending.Clear(); active = Named("Init"); }
        /// <summary>
        /// An unknown name, like an unknown index in Indexed, is added to the list and then loads
        /// as an empty scene; Unity instead logs an error for a scene that is not in the build
        /// settings and loads nothing.
        /// </summary>
        static Scene Named(string name) {
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return new Scene { sceneName = name, index = i };
        }
        static Scene Indexed(int index) {
            while (names.Count <= index) names.Add("Scene" + names.Count);
            return new Scene { sceneName = names[index], index = index };
        }

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => Queue(Indexed(sceneBuildIndex), LoadSceneMode.Single, true);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(Named(sceneName), mode, true);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(Named(sceneName), LoadSceneMode.Single, false);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(Named(sceneName), mode, false);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Queue(Indexed(sceneBuildIndex), LoadSceneMode.Single, false);

        static LoadOp Queue(Scene s, LoadSceneMode mode, bool now) {
            var op = new LoadOp { scene = s, mode = mode, ready = now };
            pending.Add(op);
            return op;
        }

        // Called at the start of each frame: a load queued in an earlier frame reaches 0.9, then activates when allowed.
        internal static void ProcessPending() {
            foreach (var op in pending.ToArray()) {
                if (!op.ready) { op.ready = true; continue; }
                if (!op.allowSceneActivation) continue;
                pending.Remove(op);
                Activate(op);
            }
        }
        static void Activate(LoadOp op) {
            if (op.mode == LoadSceneMode.Single) {
                Engine.UnloadScene();
                active = op.scene;
            }
            Debug.Log("Load scene " + op.scene.name);
            op.Finish();
            sceneLoaded?.Invoke(op.scene, op.mode);
        }
    }
}
