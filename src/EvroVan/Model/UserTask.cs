/*
 * User progress on one task, keyed by taskId: state, current and total progress, and the last
 * refresh timestamp.
 */
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    public class UserTask
    {
        public int taskId { get; set; }
        public TaskType taskType { get; set; }
        public TaskState state { get; set; }
        public int progress { get; set; }
        public int totalProgress { get; set; }
        public long lastRefreshTimestamp { get; set; }
    }
}
