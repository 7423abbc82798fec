/*
 * Serializable ad-reward state: an int count and a long timestamp, both read and written through
 * public properties.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class Advertisement
    {
        /// <summary>
        /// 未领取奖励的广告数量
        /// </summary>
        public int unobtainedExtraRewardCount { get; set; }
        /// <summary>
        /// 上次领取免视频广告奖励的时间
        /// </summary>
        public long lastObtainExtraRewardTimestamp { get; set; }
    }
}
