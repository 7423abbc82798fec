/*
 * Builds the daily task list. Start copies every task from the task service into TaskResource
 * records and orders them. It then creates one TaskItem under content for each record and passes
 * it the record and the shared target object. After that, until it is destroyed, it listens for
 * task progress and state events. Each event rebuilds the records and sends them to the existing
 * items by position, so item i always shows record i. The service is fetched in Awake, so Start
 * and every refresh depend on Awake having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.VO;
using EvroVan.Service;
using UnityEngine.UI;
using Elvinex.UI;

namespace EvroVan.UI.Task
{
    public class TaskScrollView : MonoBehaviour
    {
        /// <summary>
        /// Holds the records in display order; InitPrefabs and UpdateTaskState both read it by
        /// index, so its order decides which item shows which task.
        /// </summary>
        private readonly List<TaskResource> taskList = new List<TaskResource>();

        public GameObject content;
        public GameObject TaskItemPrefab;
        public GameObject target;

        static ITaskService _taskService;

        private void Awake()
        {
            _taskService = Facade.TaskService;
        }

        private void Start()
        {
            GetTaskList();
            InitPrefabs();
            TaskEvent.onProgressChange.AddListener(UpdateTaskState);
            TaskEvent.onStateChange.AddListener(UpdateTaskState);
        }

        private void InitPrefabs()
        {
            foreach (TaskResource a in taskList)
            {
                GameObject taskItemUI = Instantiate(TaskItemPrefab, content.transform);
                TaskItem taskItemScript = taskItemUI.GetComponent<TaskItem>();
                taskItemScript.UpdateData(a, target);
            }

        }

        private void GetTaskList()
        {
            // Cleared first so a refresh replaces the records instead of appending duplicates,
            // since both Start and every task event call this.
            taskList.Clear();

            _taskService.ListAllTaskVo().ForEach(task => {
                TaskResource taskResuorce = new TaskResource();
                taskResuorce.id = task.id;
                taskResuorce.title = task.title;
                taskResuorce.description = task.description;
                taskResuorce.rewardId = task.rewardId;
                taskResuorce.reward = task.reward;
                taskResuorce.actionType = task.actionType;
                taskResuorce.actionPath = task.actionPath;
                taskResuorce.state = task.state;
                taskResuorce.currentProgress = task.currentProgress;
                taskResuorce.totalProgress = task.totalProgress;
                taskList.Add(taskResuorce);
            });
            taskList.Reverse();
            // Orders by the state enum's underlying value, lowest first; for example, states with
            // values 2, 0, 1 end up as 0, 1, 2.
            taskList.Sort
            (
                (x, y) =>
                {
                    return x.state.CompareTo(y.state);
                }
        );
        }

        private void UpdateTaskState()
        {
            Debug.Log("任务状态或进度有更新");

            GetTaskList();
            // Reuses the items that InitPrefabs created and never adds or removes any, so this
            // relies on the item count and child order matching the rebuilt list.
            TaskItem[] taskItemScripts = content.GetComponentsInChildren<TaskItem>();
            for (int i = 0; i < taskItemScripts.Length; i++)
            {
                taskItemScripts[i].UpdateData(taskList[i], target);
            }

        }

        private void OnDestroy()
        {
            TaskEvent.onProgressChange.RemoveListener(UpdateTaskState);
            TaskEvent.onStateChange.RemoveListener(UpdateTaskState);
        }
    }
}
