/*
 * Tracks task progress driven by user-behavior events and hands out task rewards. Init loads the
 * task config, then the player's UserTask and RandomTask records from storage, adding records for
 * newly configured tasks and resetting daily and weekly ones whose period has rolled over. Each
 * behavior event selects the tasks of that behavior type, checks their conditions against the
 * event data, and advances those that match. A task moves from Unfinished to Finish when its
 * progress reaches the total, and to AlreadyObtained when its reward is claimed. Random-condition
 * tasks get a generated condition, such as a song of a set difficulty, which is swapped into the
 * config task before checking.
 */
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.DTO;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using EvroVan.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Service.Impl
{
    [Service]
    public class TaskServiceImpl : IInnerTaskService, ITaskService
    {
        /// <summary>
        /// Task config as loaded; the conditions of random tasks are overwritten from
        /// randomTaskDictCache each time those tasks are checked.
        /// </summary>
        private List<EvroVan.Model.Task> allTaskListCache;

        /// <summary>
        /// Player state keyed by task id, persisted under the UserTask key.
        /// </summary>
        private Dictionary<int, UserTask> userTaskDictCache;
        /// <summary>
        /// Generated conditions for random tasks, keyed by task id and persisted under the
        /// RandomTask key.
        /// </summary>
        private Dictionary<int, RandomTask> randomTaskDictCache;

        [Autowired(Type = typeof(ConditionServiceImpl))]
        private IInnerConditionService conditionService;
        [Autowired(Type = typeof(RewardServiceImpl))]
        private IInnerRewardService rewardService;

        public List<TaskVO> ListAllTaskVo()
        {
            // Every configured task needs a reward entry and a user record, or the dictionary
            // lookups throw; loading creates a user record for every configured task.
            Dictionary<int, Reward> rewardDictionary = rewardService.MapReward();
            List<TaskVO> taskVoList = new List<TaskVO>();
            allTaskListCache.ForEach(task =>
            {
                TaskVO taskVo = new TaskVO();
                ModelUtil.CopyProperties(task, ref taskVo);
                taskVo.reward = rewardDictionary[taskVo.rewardId];
                taskVo.state = userTaskDictCache[taskVo.id].state;
                taskVo.currentProgress = userTaskDictCache[taskVo.id].progress;
                taskVo.totalProgress = task.totalProgress;
                taskVoList.Add(taskVo);
            });

            return taskVoList;
        }

        public bool FinishTaskAndReceiveReward(int taskId)
        {
            // The lock object is static, so claims are serialized across every instance of this
            // service.
            lock (locker)
            {
                // Only a task whose record exists and is neither Unfinished nor AlreadyObtained
                // gets its reward. The state becomes AlreadyObtained only after the reward service
                // accepts the reward, so a failed add leaves the task claimable.
                userTaskDictCache.TryGetValue(taskId, out UserTask userTask);
                if (userTask == null || userTask.state == TaskState.Unfinished)
                {
                    Debug.LogWarningFormat("Receive taskId = {0} reward failed, task doesn't finish", taskId);
                    return false;
                }

                if (userTask.state == TaskState.AlreadyObtained)
                {
                    Debug.LogWarningFormat("Receive taskId = {0} reward failed, today already received reward", taskId);
                    return false;
                }

                EvroVan.Model.Task task = allTaskListCache.Find(t => t.id == taskId);
                if (!rewardService.AddTaskReward(task.rewardId, task.id))
                {
                    Debug.LogWarningFormat("Receive taskId = {0} reward failed while add reward", taskId);
                    return false;
                }

                //更新本地儲存狀態
                userTaskDictCache[taskId].state = TaskState.AlreadyObtained;

                // Listeners hear of the state change before it is saved.
                TaskEvent.onStateChange.Invoke();

                SyncStorage();

                return true;
            }
        }

        [Init]
        public void Init()
        {
            // The behavior listener is registered before the caches load. User tasks and random
            // tasks both read allTaskListCache, so the task config is loaded first.
            SubscribeEvent();
            allTaskListCache = LoadTaskList();
            userTaskDictCache = LoadAndRefreshUserTaskIfNeed(allTaskListCache);
            randomTaskDictCache = LoadAndRefreshRandomTaskIfNeed(allTaskListCache);
        }

        private void SubscribeEvent()
        {
            UserBehaviorEvent.onBehaviorAction.AddListener(CheckAndRefreshTask);
        }

        private void CheckAndRefreshTask(BehaviorData behaviorData)
        {
            // Events without data are ignored; otherwise each task of the event's behavior type
            // whose conditions match the event's dictionary gains one progress step.
            if (behaviorData == null)
            {
                return;
            }

            List<EvroVan.Model.Task> taskList = ListTaskByBehaviorType(behaviorData.Type);
            foreach (EvroVan.Model.Task task in taskList)
            {
                if (conditionService.ReachCondition(task.conditions, behaviorData.Dict))
                {
                    AddUserTaskProgress(task.id);
                }
            }
        }

        private List<EvroVan.Model.Task> ListTaskByBehaviorType(TaskBehaviorType taskBehaviorType)
        {
            // FindAll returns the cached Task objects themselves, so assigning conditions here
            // also changes the config tasks for later calls.
            var taskList =  allTaskListCache.FindAll(t => t.behaviorType == taskBehaviorType);
            foreach (EvroVan.Model.Task task in taskList)
            {
                if (task.conditionType == ConditionType.Random)
                {
                    task.conditions = randomTaskDictCache[task.id].conditions;
                }
            }

            return taskList;
        }

        private void AddUserTaskProgress(int taskId)
        {
            // Missing tasks and tasks that are not Unfinished are skipped, so progress stops once
            // it reaches the total. Example: totalProgress 3 and progress 2 give progress 3, state
            // Finish and a state-change event.
            UserTask userTask;
            userTaskDictCache.TryGetValue(taskId, out userTask);
            if (userTask == null)
            {
                return;
            }

            if (userTask.state != TaskState.Unfinished)
            {
                return;
            }

            userTask.progress++;
            if (userTask.progress >= userTask.totalProgress)
            {
                userTask.state = TaskState.Finish;
                Debug.LogFormat("Finish taskId = {0}, userProgress= {1}, totalProgress = {2}", taskId, userTask.progress, userTask.totalProgress);
                TaskEvent.onStateChange.Invoke();
            }

            // The record is stored and saved on every step, and a progress event fires on each
            // step even when the state did not change.
            userTaskDictCache[taskId] = userTask;

            //同步本地儲存
            SyncStorage();

            //推送進度變化事件
            TaskEvent.onProgressChange.Invoke();
        }
        
        private List<EvroVan.Model.Task> LoadTaskList()
        {
            Debug.Log("Load Task data");
            return JsonManager.Load<List<EvroVan.Model.Task>>(ConfigResourceName.Task);
        }

        private Dictionary<int, UserTask> LoadAndRefreshUserTaskIfNeed(List<EvroVan.Model.Task> taskList)
        {
            // Returns a record for every configured task: saved records are kept, missing ones are
            // created fresh, and daily or weekly records whose period has passed restart at zero
            // progress.
            var userTaskDict = ServiceDataUtil.Get<Dictionary<int, UserTask>>("UserTask");
            if (userTaskDict == null)
            {
                return CreateAndSaveDefaultUserTaskList(taskList);
            }

            // tasks the config gained since the data was saved
            foreach (var pair in CreateAndSaveDefaultUserTaskList(taskList.FindAll(t => !userTaskDict.ContainsKey(t.id))))
            {
                userTaskDict.Add(pair.Key, pair.Value);
            }

            //週期性任務刷新
            foreach (UserTask userTask in userTaskDict.Values)
            {
                if (NeedUpdate(userTask.taskType, userTask.lastRefreshTimestamp))
                {
                    Debug.LogFormat("Refresh user taskId = {0} state, lastRefreshTimestamp = {1}, currentTimestamp = {2}", userTask.taskId, userTask.lastRefreshTimestamp, TimeUtil.GetTodayMinTimestamp());
                    userTask.state = TaskState.Unfinished;
                    userTask.progress = 0;
                    // The refresh time becomes now, so the record does not reset again before the
                    // next day or week boundary.
                    userTask.lastRefreshTimestamp = TimeUtil.GetTimeStampNow();
                }
            }

            // This replaces the save that CreateAndSaveDefaultUserTaskList made with only the new
            // records, so storage ends up holding the full dictionary.
            ServiceDataUtil.Save("UserTask", userTaskDict);
            return userTaskDict;
        }

        private bool NeedUpdate(TaskType taskType, long lastRefreshTimestamp)
        {
            // Daily tasks refresh once their last refresh is before the start of today, and weekly
            // tasks once it is before the Monday start returned by TimeUtil; any other task type
            // never refreshes.
            return (taskType == TaskType.Daily && lastRefreshTimestamp < TimeUtil.GetTodayMinTimestamp()) ||
                   (taskType == TaskType.Weekly && lastRefreshTimestamp < TimeUtil.GetDayMinTimestampByDayOfWeek(DayOfWeek.Monday));
        }

        private Dictionary<int, UserTask> CreateAndSaveDefaultUserTaskList(List<EvroVan.Model.Task> taskList)
        {
            // New records start Unfinished at zero progress and copy totalProgress from the config
            // task.
            Dictionary<int,UserTask> userTaskDict = new Dictionary<int, UserTask>(taskList.Count);

            foreach (EvroVan.Model.Task task in taskList)
            {
                UserTask userTask = new UserTask()
                {
                    taskId = task.id,
                    taskType = task.type,
                    state = TaskState.Unfinished,
                    progress = 0,
                    totalProgress = task.totalProgress,
                    lastRefreshTimestamp = TimeUtil.GetTimeStampNow()
                };
                
                userTaskDict.Add(task.id, userTask);
            }

            ServiceDataUtil.Save("UserTask", userTaskDict);
            return userTaskDict;
        }

        private Dictionary<int, RandomTask> LoadAndRefreshRandomTaskIfNeed(List<EvroVan.Model.Task> allTaskList)
        {
            // Follows the same steps as LoadAndRefreshUserTaskIfNeed, except that a period
            // rollover draws a new condition instead of resetting progress.
            var randomTaskDict = ServiceDataUtil.Get<Dictionary<int, RandomTask>>("RandomTask");
            var randomTaskList = allTaskList.FindAll(t => t.conditionType == ConditionType.Random);
            if (randomTaskDict == null)
            {
                return CreateAndSaveRandomTaskDict(randomTaskList);
            }

            // random tasks the config gained since the data was saved
            foreach (var pair in CreateAndSaveRandomTaskDict(randomTaskList.FindAll(t => !randomTaskDict.ContainsKey(t.id))))
            {
                randomTaskDict.Add(pair.Key, pair.Value);
            }

            //週期性任務刷新
            foreach (RandomTask randomTask in randomTaskDict.Values)
            {
                if (NeedUpdate(randomTask.taskType, randomTask.lastRefreshTimestamp))
                {
                    Debug.LogFormat("Refresh random taskId = {0}, lastRefreshTimestamp = {1}, currentTimestamp = {2}", randomTask.taskId, randomTask.lastRefreshTimestamp, TimeUtil.GetTodayMinTimestamp());
                    // The new draw starts from the previously generated conditions and uses the
                    // same randomConditionIndex.
                    randomTask.conditions = GenerateRandomCondition(randomTask.randomConditionIndex, randomTask.conditions);
                    randomTask.lastRefreshTimestamp = TimeUtil.GetTimeStampNow();
                }
            }
            
            // Saved again so that storage holds the full dictionary and not only the newly created
            // records.
            ServiceDataUtil.Save("RandomTask", randomTaskDict);
            return randomTaskDict;
        }

        private Dictionary<int, RandomTask> CreateAndSaveRandomTaskDict(List<EvroVan.Model.Task> taskList)
        {
            Dictionary<int, RandomTask> randomTaskDict = new Dictionary<int, RandomTask>(taskList.Count);

            foreach (EvroVan.Model.Task task in taskList)
            {
                RandomTask randomTask = new RandomTask()
                {
                    taskId = task.id,
                    taskType = task.type,
                    randomConditionIndex = task.randomConditionIndex,
                    conditions = GenerateRandomCondition(task.randomConditionIndex, task.conditions),
                    behaviorType = task.behaviorType,
                    description = string.Empty,
                    actionPath = string.Empty,
                    lastRefreshTimestamp = TimeUtil.GetTimeStampNow()
                };

                randomTaskDict.Add(task.id, randomTask);
            }

            ServiceDataUtil.Save("RandomTask", randomTaskDict);
            return randomTaskDict;
        }

        private List<Condition> GenerateRandomCondition(int randomConditionIndex, List<Condition> taskConditionList)
        {
            // Only the condition at randomConditionIndex is replaced, and the index must lie
            // within the list. The list is copied, so storing the result leaves the caller's list
            // itself unchanged. Only the SongId key is generated; any other key is logged and kept
            // as it was.
            List<Condition> oldConditionList = new List<Condition>(taskConditionList);
            Condition randomCondition = oldConditionList[randomConditionIndex];
            switch (randomCondition.key)
            {
                case "SongId":
                    randomCondition = RandomSongId(randomCondition);
                    break;
                default:
                    Debug.LogWarningFormat("Error condition key = {0}", randomCondition.key);
                    break;
            }

            oldConditionList[randomConditionIndex] = randomCondition;

            return oldConditionList;
        }

        private Condition RandomSongId(Condition condition)
        {
            // attach holds a serialized Song, and that song's difficulty picks the pool. value
            // gets the id of a random song with that difficulty from the song config, which is
            // reloaded on every call. An empty attach leaves the condition unchanged, and the
            // condition is changed in place and returned.
            if (string.IsNullOrEmpty(condition.attach))
            {
                return condition;
            }

            Model.Song song = JsonUtil.DeserializeFromString<Model.Song>(condition.attach);
            List<SongDTO> songDtoList = JsonManager.Load<List<SongDTO>>(ConfigResourceName.Song);
            List<SongDTO> songDifficultyFilterList = songDtoList.FindAll(s => s.difficulty == song.difficulty);
            int index = RandomUtil.GenerateInt(0, songDifficultyFilterList.Count - 1);
            condition.value = songDifficultyFilterList[index].id;
            return condition;
        }

        private void SyncStorage()
        {
            // Only user task state is saved here; random task records are saved only while
            // loading.
            ServiceDataUtil.Save("UserTask", userTaskDictCache);
        }

        private static readonly object locker = new object();
    }
}
