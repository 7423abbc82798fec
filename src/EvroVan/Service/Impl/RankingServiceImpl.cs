/*
 * Fetches the ranking list for the current or the previous season from the HTTP server and keeps
 * the player's own ranking entry in one shared object. LoadDataFromServer turns the server list
 * into RankingVO items numbered from 1 in the order the server returns them. It also stores the
 * player's position in that shared object before handing the list to the caller. Get fills the
 * same object with avatar, nickname and cup from the user info. It returns the object only for
 * normal users, so the position comes from the most recent successful list load.
 */
using System;
using System.Collections.Generic;
using Elvinex.BeanContainer;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using EvroVan.Model;
using EvroVan.VO;
using UnityEngine;
using UserInfo = EvroVan.Model.UserInfo;

namespace EvroVan.Service.Impl
{
    [Service]
    public class RankingServiceImpl : IRankingService
    {
        [Autowired(Type = typeof(UserInfoServiceImpl))]
        private IUserInfoService userInfoService;

        [Autowired(Type = typeof(SeasonServiceImpl))]
        private ISeasonService seasonService;

        /// <summary>
        /// Shared across calls: Order is written by each successful list load, and the profile
        /// fields by Get.
        /// </summary>
        private RankingVO myRankingVo;

        /// <summary>
        /// Both public list methods request page 1 with this size.
        /// </summary>
        private const int RANK_LIST_MAX_NUM = 50;

        [Init]
        public void Init()
        {
            myRankingVo = new RankingVO();
        }

        /// <summary>
        /// On failure the message is logged and onSuccess is never called.
        /// </summary>
        private void LoadDataFromServer(
            int page,
            int seasonId,
            int size,
            Action<List<RankingVO>> onSuccess
        )
        {
            var successCallback = new BaseResultWebRequestResult<RankListResult>(
                res =>
                {
                    var rankList = new List<RankingVO>();
                    // Counts from 1 within the returned list, so the third entry gets Order 3
                    // whatever page was asked for.
                    var i = 1;
                    res.data.list.ForEach(
                        ranking =>
                        {
                            rankList.Add(
                                new RankingVO
                                {
                                    HeadImgUrl = ranking.user.avatarUrl,
                                    Nickname = ranking.user.nickname,
                                    Order = i++,
                                    Trophies = ranking.cup,
                                }
                            );
                        }
                    );

                    // The player's own rank from the response, kept for later Get calls.
                    myRankingVo.Order = res.data.ranking;
                    onSuccess(rankList);
                },
                (code, msg) =>
                {
                    Debug.LogError(msg);
                }
            );

            HttpServerManager.RankList(page, seasonId, size, successCallback);
        }

        public void CurrentSeasonRankList(Action<List<RankingVO>> onSuccess)
        {
            LoadDataFromServer(1, seasonService.CurrentSeason().id, RANK_LIST_MAX_NUM, onSuccess);
        }

        public void LastSeasonRankList(Action<List<RankingVO>> onSuccess)
        {
            LoadDataFromServer(1, seasonService.LastSeasonId(), RANK_LIST_MAX_NUM, onSuccess);
        }

        public RankingVO Get()
        {
            var userInfo = userInfoService.Get();
            // Without user info nothing is filled in and null is returned.
            if (userInfo == null)
            {
                return null;
            }

            myRankingVo.HeadImgUrl = userInfo.avatarUrl;
            myRankingVo.Nickname = userInfo.nickname;
            myRankingVo.Trophies = userInfo.cup;

            // The profile fields are written even when null is returned for a user who is not
            // normal.
            return userInfo.type == UserType.normal ? myRankingVo : null;
        }
    }
}
