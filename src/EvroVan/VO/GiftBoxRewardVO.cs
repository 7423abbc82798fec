/*
 * One gift box reward: a cat id, its owned and required piece counts, a reward amount, and a
 * compose flag. The flag is stored separately, not computed from the two counts.
 */
namespace EvroVan.VO {
    [System.Serializable]
    public class GiftBoxRewardVO {
        // 奖励ID
        public int catId {
            set;
            get;
        }
        // 碎片合成满足条件
        public bool isEnoughToCompose {
            set;
            get;
        }
        // 持有碎片数量
        public int pieceOwnNum {
            set;
            get;
        }
        // 集齐碎片需要的数量
        public int pieceTotalNum {
            set;
            get;
        }
        // 奖励数量
        public int rewardNum {
            get;
            set;
        }
    }
}
