/*
 * Serializable season with an id, plus a start and end time stored as long values.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class Season
    {
        public int id { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long startTime { get; set; }
        
        /// <summary>
        /// 结束时间
        /// </summary>
        public long endTime { get; set; }
    }
}
