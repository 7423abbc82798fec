/*
 * Contract for ad rewards: a lucky ad capped per day, the extra reward after a round, gift boxes,
 * and cat food grants. Coin-paying calls return the number of coins granted, while the cat food
 * calls only return whether the grant succeeded.
 */
using EvroVan.VO;

namespace EvroVan.Service
{
    public interface IAdvertisementService
    {
        #region 额外广告

        /// <summary>
        /// 今日观看幸运广告是否没到上限
        /// </summary>
        bool IsShowLuckyAd();

        /// <summary>
        /// 看完整广告获得额外奖励
        /// </summary>
        /// <returns>获得的金币数</returns>
        int ObtainLuckyAdReward();

        #endregion

        /// <summary>
        /// <para>看完广告后，获得金币(点击金币领取额外奖励)</para>
        /// <para></para>
        /// <para>该方法调用会转发服务端请求和保存数据</para>
        /// </summary>
        /// <returns></returns>
        int ObtainSettleAdReward();

        int GetGiftBoxRewardCount();

        /// <summary>
        /// boxCount says how many gift boxes are opened in one call; the result object carries what
        /// they yield.
        /// </summary>
        OpenGiftBoxResult OpenGiftBoxAndObtainReward(int boxCount);
        
        #region 领取猫粮相关
        //领取开礼盒猫粮的额外奖励
        bool ObtainGiftBoxExtraReward(int catId);

        //领取开礼盒猫粮
        bool GetGiftBoxCatFood(int boxCount);

        //领取看广告获取的猫粮
        bool GetAdvertisementRewardCatFood();

        #endregion
    }
}
