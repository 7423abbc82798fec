/*
 * Task record read by the task list UI. It holds an id, title and description, a reward id and
 * reward, an action type with its path, the task state, and progress as current against total.
 * TaskScrollView copies every member into a TaskResource and orders the copies by state.
 */
using EvroVan.Enumeration;
using EvroVan.Model;

namespace EvroVan.VO {
    /// <summary>
    /// 任务VO，方便界面使用
    /// </summary>
    [System.Serializable]
    public class TaskVO {
        public int id {
            set;
            get;
        }
        public string title {
            set;
            get;
        }
        public string description {
            set;
            get;
        }
        public int rewardId {
            set;
            get;
        }
        public Reward reward {
            set;
            get;
        }
        public ActionType actionType {
            set;
            get;
        }
        public string actionPath {
            set;
            get;
        }
        public TaskState state {
            set;
            get;
        }
        public int currentProgress {
            set;
            get;
        }
        public int totalProgress {
            set;
            get;
        }
    }
}
