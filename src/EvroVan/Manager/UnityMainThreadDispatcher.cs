/*
 * Runs work handed over from other threads (ad SDK callbacks, sockets, timers) on the main thread:
 * Enqueue may be called from any thread, and the queued actions run in order in Update. The one
 * instance comes with the auto_statics views; Instance() only finds it, never creates it, since no
 * thread but the main one may create objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvroVan.Manager
{
    public class UnityMainThreadDispatcher : MonoBehaviour
    {
        private static UnityMainThreadDispatcher instance;
        private readonly Queue<Action> actionQueue = new Queue<Action>();

        public static UnityMainThreadDispatcher Instance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UnityMainThreadDispatcher>();
            }
            return instance;
        }

        public void Enqueue(Action action)
        {
            lock (actionQueue)
            {
                actionQueue.Enqueue(action);
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Update()
        {
            // One at a time and outside the lock: an action may enqueue more or wait on another
            // thread, and one that throws leaves the rest for the next frame.
            while (true)
            {
                Action action;
                lock (actionQueue)
                {
                    if (actionQueue.Count == 0)
                    {
                        return;
                    }
                    action = actionQueue.Dequeue();
                }
                action();
            }
        }
    }
}
