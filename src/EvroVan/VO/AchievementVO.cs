/*
 * Achievement record for the UI: the Achievement's own members copied by name, whether it is
 * reached, and progress as current against total.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;

namespace EvroVan.VO {
    [System.Serializable]
    public class AchievementVO {
        public int id {
            set;
            get;
        }
        public string key {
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
        public List<int> rewards {
            set;
            get;
        }
        public AchievementState state {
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
