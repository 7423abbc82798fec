/*
 * Holds one row of the end-of-game gift box reward config: icon name, stars needed, reward amount,
 * link and weight. Every property has a public setter.
 */
using UnityEngine;

namespace EvroVan.DTO {
    public class GiftBoxRewardConfigDTO {
        public GiftBoxRewardConfigDTO() {
        }


        /// <summary>
        /// This id is an int, unlike the string id in CommonConfigDTO.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 奖励图标
        /// </summary>
        public string imgName { get; set; }

        /// <summary>
        /// 需要的星星数
        /// </summary>
        public int needStar { get; set; }

        /// <summary>
        /// 奖励数量
        /// </summary>
        public int rewardNum { get; set; }

        /// <summary>
        /// 跳转链接
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// 权重
        /// </summary>
        public int weight { get; set; }
    }
}
