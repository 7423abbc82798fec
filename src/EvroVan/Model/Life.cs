/*
 * Serializable state for life recovery and ad-watch additions.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class Life
    {
        /// <summary>
        /// 上次补充时间
        /// </summary>
        public long lastRecoverTimestamp { get; set; }
        /// <summary>
        /// 看广告增加的生命值
        /// </summary>
        public int watchAdCount { get; set; } 
        
        /// <summary>
        /// Kept as a string, unlike the long timestamps elsewhere in these models.
        /// </summary>
        public string watchAdDate { get; set; }
    }
}
