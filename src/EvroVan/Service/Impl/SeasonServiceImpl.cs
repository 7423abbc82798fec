/*
 * Tracks the current and previous season from the server and, per user, the previous season's cup
 * result in local storage, so that an end-of-season reward is handed out once. Init sets an empty
 * season, a last season id of -1 and loads the stored map. LoadDataFromServer fills in the season
 * ids. GetPlaySeason reloads the map, fetches the player's cup for the last season unless its
 * reward was already claimed, and stores it. GetLastSeasonReward builds on that result: it derives
 * a title, coin and cat food amounts from the cup, marks the entry as awarded, saves, calls back
 * and then tells the server.
 */
using System;
using System.Collections.Generic;
using Elvinex.BeanContainer;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using EvroVan.Model;
using EvroVan.Service.Common;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    /// <summary>
    /// One user's result for a season: cup count and whether its reward was claimed; stored under
    /// the user id.
    /// </summary>
    public class PlaySeason
    {
        public int seasonId { get; set; }
        
        public int userId { get; set; }
        
        public int cup { get; set; }
        
        public bool awarded { get; set; }
    }
    
    [Service]
    public class SeasonServiceImpl : ISeasonService
    {
        private const string PLAY_SEASON_STORAGE_KEY = "PlaySeason";

        /// <summary>
        /// One entry per user id; a newer result replaces the older one.
        /// </summary>
        private Dictionary<int, PlaySeason> playSeasonMap;
        private Season currentSeason;
        /// <summary>
        /// -1 means no previous season is known.
        /// </summary>
        private int lastSeasonId;

        [Init(Order = ServiceInitOrderConstant.SEASON_SERVICE)]
        public void Init()
        {
            currentSeason = new Season();
            lastSeasonId = -1;
            playSeasonMap = ServiceDataUtil.Get<Dictionary<int, PlaySeason>>(PLAY_SEASON_STORAGE_KEY) ??
                            new Dictionary<int, PlaySeason>();
        }

        /// <summary>
        /// The callback runs on success and on failure; after a failure the earlier season values
        /// remain.
        /// </summary>
        public void LoadDataFromServer(Action callback)
        {
            GetCurrentSeasonFromServer(seasonVO =>
            {
                if (seasonVO != null)
                {
                    currentSeason = seasonVO.currentSeason;
                    // A missing previous season gives -1, which ExistLastSeason reports as false.
                    lastSeasonId = seasonVO.prevSeason?.id ?? -1;
                }

                callback();
            });
        }

        /// <summary>
        /// The callback receives title, coins and cat food, and is not called when nothing is due.
        /// </summary>
        public void GetLastSeasonReward(Action<string, int, int> callback)
        {
            GetPlaySeason(playSeason =>
            {
                // With lastSeasonId 7, a stored entry for season 7 that is not yet awarded pays
                // out; a second call then sees awarded and does nothing.
                if (playSeason != null && playSeason.seasonId == lastSeasonId && !playSeason.awarded)
                {
                    var level = Facade.TrophyService.LevelByCup(playSeason.cup);
                    var title = Facade.TrophyService.TitleByCup(playSeason.cup);
                    // The same cup level indexes both the coin table and the cat food table.
                    var coin = PkConfig.RatingRuleCoins[level];
                    var catFood = PkConfig.RatingRuleCatFoods[level];

                    // Marked and saved before the callback and the server call, so a repeat call
                    // cannot pay again even if the server call fails.
                    playSeason.awarded = true;
                    // Remove then Add replaces any existing entry, since Dictionary.Add throws on
                    // a key that is already present.
                    if (playSeasonMap.ContainsKey(playSeason.userId))
                    {
                        playSeasonMap.Remove(playSeason.userId);
                    }

                    playSeasonMap.Add(playSeason.userId, playSeason);
                    SyncStorage();

                    callback?.Invoke(title, coin, catFood);

                    var successCallback = new BaseResultWebRequestResult<bool>(
                        _ =>
                        {
                            Debug.Log("seasonAwarded success.");
                        },
                        (i, s) =>
                        {
                            Debug.Log($"seasonAwarded fail:{s}");
                        }
                    );
                    // The server is told after the local payout; a failure is only logged.
                    HttpServerManager.seasonAwarded(lastSeasonId, successCallback);
                }
            });
        }

        private static void GetCurrentSeasonFromServer(Action<CurrentSeasonResult> onSuccess)
        {
            void SuccessCallback(BaseResult<CurrentSeasonResult> res)
            {
                onSuccess(res.data);
            }

            void FailureCallback(int code, string msg)
            {
                Debug.LogError($"GetCurrentSeasonFromServer fail:{msg}");
                // Passing null on failure lets LoadDataFromServer still run its callback.
                onSuccess(null);
            }

            HttpServerManager.SeasonGetCurrent(
                new BaseResultWebRequestResult<CurrentSeasonResult>(SuccessCallback, FailureCallback)
            );
        }

        public bool ExistLastSeason()
        {
            return lastSeasonId != -1;
        }

        public Season CurrentSeason()
        {
            return currentSeason;
        }

        public int LastSeasonId()
        {
            return lastSeasonId;
        }

        /// <summary>
        /// The callback is skipped when user info is missing, when the last season's reward was
        /// already claimed, and when the cup fetch fails or returns a negative cup.
        /// </summary>
        public void GetPlaySeason(Action<PlaySeason> callback = null)
        {
            var userInfo = Facade.UserInfoService.Get();
            if (userInfo == null)
            {
                return;
            }

            // Reloaded from storage on every call, replacing whatever was held in memory.
            playSeasonMap = ServiceDataUtil.Get<Dictionary<int, PlaySeason>>(PLAY_SEASON_STORAGE_KEY) ??
                            new Dictionary<int, PlaySeason>();

            Debug.Log($"InitPlaySeason playSeasonMap :{JsonUtil.SerializeToString(playSeasonMap)}");
            PlaySeason playSeason = playSeasonMap.ContainsKey(userInfo.id) ? playSeasonMap[userInfo.id] : null;
            // A last season id of 0 or -1 skips the server fetch and passes the stored entry
            // through unchanged.
            if (lastSeasonId > 0)
            {
                if (playSeason != null && playSeason.seasonId == lastSeasonId && playSeason.awarded) return;
                
                GetCupBySeasonId(lastSeasonId, res =>
                {
                    playSeason = res;
                    // A negative cup counts as no result and leaves the stored entry untouched.
                    if (playSeason == null || playSeason.cup < 0) return;

                    if (playSeasonMap.ContainsKey(userInfo.id))
                    {
                        playSeasonMap.Remove(userInfo.id);
                    }

                    playSeasonMap.Add(userInfo.id, playSeason);
                    SyncStorage();

                    callback?.Invoke(playSeason);
                });
            }
            else
            {
                callback?.Invoke(playSeason);
            }
        }
        
        private static void GetCupBySeasonId(int seasonId, Action<PlaySeason> callback)
        {
            var successCallback = new BaseResultWebRequestResult<PlaySeason>(
                res =>
                {
                    callback(res.data);
                },
                (code, msg) =>
                {
                    Debug.LogError(msg);
                    // Failure is reported as a null result.
                    callback(null);
                }
            );
            HttpServerManager.seasonGetCup(seasonId, successCallback);
        }

        private void SyncStorage()
        {
            Debug.Log($"SeasonService SyncStorage:{JsonUtil.SerializeToString(playSeasonMap)}");
            ServiceDataUtil.Save(PLAY_SEASON_STORAGE_KEY, playSeasonMap);
        }
    }
}
