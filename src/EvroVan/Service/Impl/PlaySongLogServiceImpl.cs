/*
 * Records each finished song play with its score and star count, keeps all play logs in memory and
 * in local storage under one key, and pays a coin reward by star count. Play checks the input,
 * appends a log entry, copies it into a user song record, refreshes the home song data, raises a
 * behaviour event and the cat random trigger, saves the whole list and then adds coins. Init loads
 * the stored list and, once it holds more than 1000 entries, drops those older than the day
 * cutoff. Play runs under a static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvinex.BeanContainer;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class PlaySongLogServiceImpl : IInnerPlaySongLogService, IPlaySongLogService
    {
        /// <summary>
        /// Pruning is considered only when the loaded list holds more than this many entries: 1000
        /// entries are kept whatever their age, while 1001 triggers the age check.
        /// </summary>
        private const int NEED_CLEAR_CACHE_COUNT = 1000;
        
        /// <summary>
        /// Day offset for the pruning cutoff, passed as -4 to
        /// TimeUtil.GetDayMinTimestampByOffsetDay.
        /// </summary>
        private const int MAX_CACHE_DAY = 4;

        private const string PLAY_SONG_LOG_STORAGE_KEY = "PlaySongLog";

        /// <summary>
        /// Static, so Play calls are serialized across every instance of this class.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Set by Init, appended by Play and written back whole by SyncStorage.
        /// </summary>
        private List<PlaySongLog> playSongLogListCache;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;

        [Autowired(Type = typeof(UserSongRecordServiceImpl))]
        private IInnerUserSongRecordService userSongRecordService;

        [Autowired(Type = typeof(SongServiceImpl))]
        private IInnerSongService songService;

        /// <summary>
        /// Returns the coins granted, or 0 when the input is rejected, when star is 0 or when the
        /// coin increase fails.
        /// </summary>
        public int Play(int songId, int score, int star)
        {
            lock (locker)
            {
                // Stars 1 to 5 later map to reward table indexes 0 to 4 in AddPlaySettleCoin.
                if (star < 0 || star > 5 || score < 0)
                {
                    Debug.LogWarningFormat("Error score = {0} or star = {1}, Add coin failed.", score, star);
                    return 0;
                }

                // An unknown song is rejected before anything is stored or rewarded.
                if (songService.GetBySongId(songId) == null)
                {
                    Debug.LogWarningFormat("Error, songId = {0} is not exist.", songId);
                    return 0;
                }

                var playSongLog = new PlaySongLog
                {
                    songId = songId,
                    score = score,
                    star = star,
                    createTimestamp = TimeUtil.GetTimeStampNow(),
                };
                // The entry is appended before SyncStorage, so the save at the end includes it.
                playSongLogListCache.Add(playSongLog);
                
                var record = new UserSongRecord();
                ModelUtil.CopyProperties(playSongLog, ref record);
                userSongRecordService.SaveWithUpdate(record);

                songService.CreateNewHomeSongVo();
                
                UserBehaviorEvent.onBehaviorAction.Invoke(new BehaviorData().PlaySong(songId, star));
                Facade.CatRandomService.TriggerCatRandom();

                // Writes the whole cached list, not just the new entry.
                SyncStorage();

                // Coins are added last, so a failed coin increase leaves the saved log and record
                // in place.
                return AddPlaySettleCoin(star);
            }
        }

        /// <summary>
        /// Timestamps must be strictly greater but stars may be equal: with createTimestamp 100 and
        /// star 3, an entry at 101 with 3 stars matches and one at 100 does not.
        /// </summary>
        public List<PlaySongLog> ListPlaySongLogGtCreateTimestampGteStar(
            long createTimestamp,
            int star
        )
        {
            return playSongLogListCache.FindAll(
                p => p.createTimestamp > createTimestamp && p.star >= star
            );
        }

        [Init]
        public void Init()
        {
            // A missing stored list becomes an empty list, so Play can append without a null
            // check.
            playSongLogListCache =
                LoadAndClearExpirePlaySongLog() ?? new List<PlaySongLog>(0);
        }

        /// <summary>
        /// Returns null when nothing is stored; otherwise returns the list, pruned and re-saved
        /// when it is large and holds old entries.
        /// </summary>
        private List<PlaySongLog> LoadAndClearExpirePlaySongLog()
        {
            var playList = ServiceDataUtil.Get<List<PlaySongLog>>(PLAY_SONG_LOG_STORAGE_KEY);
            if (playList == null)
            {
                return null;
            }

            if (playList.Count > NEED_CLEAR_CACHE_COUNT)
            {
                // The oldest entry is checked first, so storage is rewritten only when at least
                // one entry will be removed.
                var minCreateTimestamp = playList.Min(s => s.createTimestamp);
                var expireTimestamp = TimeUtil.GetDayMinTimestampByOffsetDay(-MAX_CACHE_DAY);
                if (minCreateTimestamp < expireTimestamp)
                {
                    Debug.Log("Clear expire playSongLog Data");

                    playList.RemoveAll(s => s.createTimestamp < expireTimestamp);
                    ServiceDataUtil.Save(PLAY_SONG_LOG_STORAGE_KEY, playList);
                }
            }

            return playList;
        }

        private int AddPlaySettleCoin(int star)
        {
            // A zero-star play earns nothing and skips the table lookup, which would otherwise
            // read index -1.
            if (star == 0)
            {
                return 0;
            }
            // Star 1 reads GameOverStarReward[0]; star 3 reads [2].
            var addCoin = GameConfig.GameOverStarReward[star - 1];
            var success = userService.IncreaseCoin(addCoin);

            if (!success)
            {
                Debug.LogWarning("Add play song coin fail");
                return 0;
            }
            
            Debug.LogFormat("Add play song coin = {0}, success", addCoin);

            return addCoin;
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save(PLAY_SONG_LOG_STORAGE_KEY, playSongLogListCache);
        }
    }
}
