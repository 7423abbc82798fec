/*
 * Ranked season data. Loading from the server, fetching last season's reward and fetching
 * play-season data are asynchronous and report through callbacks. Asking whether a last season
 * exists, and for the current season or the last season's id, returns synchronously.
 */
using System;
using EvroVan.Model;
using EvroVan.Service.Impl;

namespace EvroVan.Service
{
    public interface ISeasonService
    {
        /// <summary>
        /// 是否存在上赛季
        /// </summary>
        /// <returns></returns>
        bool ExistLastSeason();

        /// <summary>
        /// 当前赛季
        /// </summary>
        /// <returns></returns>
        Season CurrentSeason();

        /// <summary>
        /// 上赛季id
        /// </summary>
        /// <returns></returns>
        int LastSeasonId();

        /// <summary>
        /// 首页pk入口用到
        /// </summary>
        void LoadDataFromServer(Action callback);

        /// <summary>
        /// 获取上赛季奖励
        /// </summary>
        /// <returns></returns>
        void GetLastSeasonReward(Action<string, int, int> callback);

        /// <summary>
        /// 上次获取当前赛季的时间
        /// </summary>
        /// <returns></returns>
        void GetPlaySeason(Action<PlaySeason> callback = null);
    }
}
