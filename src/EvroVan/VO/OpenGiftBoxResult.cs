/*
 * Result of opening a gift box: the list of obtained rewards plus one extra reward, both using
 * GiftBoxRewardVO.
 */
using System.Collections.Generic;

namespace EvroVan.VO {
    [System.Serializable]
    public class OpenGiftBoxResult {
        // 获得的奖励列表
        public List<GiftBoxRewardVO> obtainRewardList {
            set;
            get;
        }

        // 额外奖励
        public GiftBoxRewardVO extraReward {
            set;
            get;
        }
    }
}
