/*
 * Declares two shared no-argument events for tasks, one for progress and one for state. Listeners
 * only learn that something changed and must read the task data themselves.
 */
using EvroVan.Model;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Common.Event {
    public static class TaskEvent {
        /// <summary>
        /// 任务进度刷新
        /// </summary>
        public static readonly TaskRefreshEvent onProgressChange = new TaskRefreshEvent();
        /// <summary>
        /// 任务状态刷新
        /// </summary>
        public static readonly TaskRefreshEvent onStateChange = new TaskRefreshEvent();
    }

    public class TaskRefreshEvent : UnityEvent { }
}
