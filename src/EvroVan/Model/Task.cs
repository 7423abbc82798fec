/*
 * Serializable task definition combining display text, a task type, a condition list with its
 * condition type, behavior, target progress, an action and a reward id.
 */
using System;
using System.Collections.Generic;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class Task
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public TaskType type { get; set; }
        public ConditionType conditionType { get; set; }
        /// <summary>
        /// conditionType == Random
        /// </summary>
        public int randomConditionIndex { get; set; }
        public List<Condition> conditions { get; set; }
        public TaskBehaviorType behaviorType { get; set; }
        public int totalProgress { get; set; }
        public ActionType actionType { get; set; }
        public string actionPath { get; set; }
        /// <summary>
        /// Refers to a reward by id instead of embedding a Reward object.
        /// </summary>
        public int rewardId { get; set; }
    }
}
