/*
 * Keeps the player's best result per song (score and stars) in a dictionary keyed by song id,
 * stored under one storage key. SaveWithUpdate is the write path. A first record for a song is
 * inserted as given, and later records only raise the stored score and stars, keeping the best of
 * each. Star gains over the previous best go to the user service's AddStar and to the song
 * service's view of that song. Init starts from the stored dictionary, or from an empty one.
 */
using Elvinex.BeanContainer;
using EvroVan.Service.Common;
using EvroVan.Service.Impl;
using EvroVan.Service.InnerInterface;
using UnityEngine;
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service.Impl
{
    [Service]
    public class UserSongRecordServiceImpl : IInnerUserSongRecordService
    {
        /// <summary>
        /// Song id to best record. It is null until Init or SaveAll assigns it, and
        /// MapAllUserSongRecord hands out this same instance.
        /// </summary>
        private Dictionary<int, UserSongRecord> userSongRecordDictionaryCache;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;
        
        [Autowired(Type = typeof(SongServiceImpl))]
        private IInnerSongService songService;

        public UserSongRecord GetBySongId(int songId)
        {
            userSongRecordDictionaryCache.TryGetValue(songId, out var userSongRecord);
            return userSongRecord;
        }

        public Dictionary<int, UserSongRecord> createAndSaveDefaultUserSongRecord()
        {
            var map = new Dictionary<int, UserSongRecord>();
            userSongRecordDictionaryCache = map;
            ServiceDataUtil.Save("UserSongReword", map);
            return map;
        }

        public Dictionary<int, UserSongRecord> MapAllUserSongRecord()
        {
            return userSongRecordDictionaryCache;
        }

        public void SaveAll(Dictionary<int, UserSongRecord> userSongRecordDictionaryCache)
        {
            if (userSongRecordDictionaryCache == null)
            {
                return;
            }

            this.userSongRecordDictionaryCache = userSongRecordDictionaryCache;
            // Song views are reset before saving. The user's star total is not recalculated from
            // the new records here.
            songService.ResetAllSongVo();
            SyncStorage();
        }

        public void SaveWithUpdate(UserSongRecord userSongRecord)
        {
            if (userSongRecord == null)
            {
                return;
            }

            if (!userSongRecordDictionaryCache.ContainsKey(userSongRecord.songId))
            {
                //插入
                Insert(userSongRecord);
                return;
            }

            Update(userSongRecord);
        }

        [Init]
        public void Init()
        {
            userSongRecordDictionaryCache = ServiceDataUtil.Get<Dictionary<int, UserSongRecord>>(
                                                "UserSongReword") ??
                                            new Dictionary<int, UserSongRecord>();
        }

        private void Insert(UserSongRecord userSongRecord)
        {
            // The passed object itself becomes the stored record, so later updates change that
            // instance in place.
            userSongRecordDictionaryCache[userSongRecord.songId] = userSongRecord;
            UpdateUserStar(userSongRecord.star);
            songService.UpdateSongVoStar(userSongRecord.songId, userSongRecord.star);
            SyncStorage();
        }

        private void Update(UserSongRecord userSongRecord)
        {
            var old = userSongRecordDictionaryCache[userSongRecord.songId];
            // A record is skipped only when neither score nor stars improve. For example, old 900
            // and 2 stars with new 950 and 1 star stores score 950 and keeps 2 stars, adding no
            // stars.
            if (old.score >= userSongRecord.score && old.star >= userSongRecord.star)
            {
                //已经有更高的成绩了
                return;
            }

            // Only the positive star difference is credited. For example, old 1 and new 3 calls
            // AddStar(2).
            if (userSongRecord.star > old.star)
            {
                UpdateUserStar(userSongRecord.star - old.star);
                songService.UpdateSongVoStar(userSongRecord.songId, userSongRecord.star);
            }

            old.score = System.Math.Max(old.score, userSongRecord.score);
            old.star = System.Math.Max(old.star, userSongRecord.star);
            SyncStorage();
        }

        private void UpdateUserStar(int star)
        {
            // Zero is skipped because AddStar rejects amounts of zero or less and would log a
            // warning. This happens when a first record has no stars.
            if (star == 0)
            {
                return;
            }

            Debug.LogFormat("Update user star = {0}", star);
            userService.AddStar(star);
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save("UserSongReword", userSongRecordDictionaryCache);
        }
    }
}
