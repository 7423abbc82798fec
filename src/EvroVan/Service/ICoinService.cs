/*
 * Coin record access with the same shape as the cat food service: read the record, save it, create
 * a default, and grant an ad reward reported as success or failure.
 */
using System;
using EvroVan.Model;
using static System.DateTime;

namespace EvroVan.Service
{
    public interface ICoinService
    {
        /// <summary>
        /// 金币 本地缓存中如果有就拿缓存的///如果没有从服务器拿，如果服务器上没有生成一个新的默认的信息并保存返回
        /// </summary>
        Coin Get();

        /// <summary>
        /// 观看广告奖励金币
        /// </summary>
        bool AddWatchAdReward();

        Coin CreateAndSaveDefaultCoin();

        /// <summary>
        /// 设置金币信息
        /// </summary>
        /// <param name="dataCoin"></param>
        void SaveCoin(Coin dataCoin);
    }
}
