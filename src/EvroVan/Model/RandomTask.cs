/*
 * Task data keyed by taskId, holding a condition list and an index into it, behavior and action
 * settings, and a refresh timestamp.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    public class RandomTask
    {
        public int taskId { get; set; }
        public string description { get; set; }
        public TaskType taskType { get; set; }
        public int randomConditionIndex { get; set; }
        public List<Condition> conditions { get; set; }
        public TaskBehaviorType behaviorType { get; set; }
        public string actionPath { get; set; }
        public long lastRefreshTimestamp { get; set; }
    }
}
