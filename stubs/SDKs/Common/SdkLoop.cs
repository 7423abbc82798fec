// Stand-in plumbing shared by the SDK stand-ins (no real SDK has it): native SDKs deliver their callbacks on the main thread on a later frame; this runs queued callbacks from the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SdkStandIns
{
    public class SdkLoop : MonoBehaviour
    {
        private static readonly List<Action> queue = new List<Action>();
        private static SdkLoop instance;

        // Runs the action on the main thread in a later frame.
        public static void Next(Action action)
        {
            if (!instance)
            {
                // None yet, or the engine was reset: what was queued before belongs to the old world.
                lock (queue) queue.Clear();
                var go = new GameObject("SdkLoop");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SdkLoop>();
            }
            lock (queue) queue.Add(action);
        }

        private void Update()
        {
            Action[] due;
            lock (queue)
            {
                due = queue.ToArray();
                queue.Clear();
            }
            foreach (var action in due)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
