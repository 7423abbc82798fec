using System;

namespace EvroVan.Model
{
    [Serializable]
    public class CatFood
    {
        /// <summary>
        /// 拥有的广告次数
        /// </summary>
        public int ownedWatchAdCount { get; set; }
        /// <summary>
        /// 上次补充时间
        /// </summary>
        public long lastRecoverTimestamp { get; set; }
        /// <summary>
        /// 上次恢复看广告次数
        /// </summary>
        public long lastRefreshTimestamp { get; set; }
        /// <summary>
        /// 已看广告次数
        /// </summary>
        public int watchAdCount { get; set; } 
    }
}
