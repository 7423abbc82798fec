/*
 * UnityEvent variants whose Invoke queues the listener call on UnityMainThreadDispatcher, so
 * listeners run on the main thread even when the event is raised from another thread.
 */
using EvroVan.Manager;
using UnityEngine.Events;

namespace Elvinex.Util
{
    public class MainThreadUnityEvent<T> : UnityEvent<T>
    {
        public MainThreadUnityEvent()
        {
        }

        /// <summary>
        /// Hides the base Invoke rather than overriding it: a call made through a
        /// UnityEvent&lt;T&gt; reference runs listeners at once on the caller's thread.
        /// </summary>
        public new void Invoke(T t)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() => { base.Invoke(t); });
        }
    }

    public class MainThreadUnityEvent : UnityEvent
    {
        public MainThreadUnityEvent()
        {
        }

        public new void Invoke()
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() => { base.Invoke(); });
        }
    }
}
