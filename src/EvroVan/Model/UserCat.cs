/*
 * Serializable per-user cat progress: cat id, favor, addition, level and feed count.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class UserCat
    {
        public int catId { get; set; }
        public int favor { get; set; }
        public int addition { get; set; }
        public int level { get; set; }
        public int feedTimes { get; set; }
    }
}
