/*
 * Loads song designs from the Song config, converting each SongDTO, and keeps them both as a list
 * in config order and as a dictionary keyed by song id. TryUnlockSongToItemOwn gives the player a
 * song item for each star-type design whose level is at or below the given star count and whose
 * song is not already owned. Init builds both caches, and every other method reads from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.DTO;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class SongDesignServiceImpl : IInnerSongDesignService, ISongDesignService
    {
        /// <summary>
        /// Keyed by song id; ToDictionary throws if the config repeats a song id.
        /// </summary>
        private Dictionary<int, SongDesign> songDesignDictionaryCache;

        /// <summary>
        /// Kept in config order.
        /// </summary>
        private List<SongDesign> songDesignListCache;

        [Autowired(Type = typeof(ItemOwnServiceImpl))]
        private IInnerItemOwnService itemOwnService;

        public Dictionary<int, SongDesign> MapAll()
        {
            return songDesignDictionaryCache;
        }

        /// <summary>
        /// Returns the cached list as loaded.
        /// </summary>
        public List<SongDesign> ListSongDesign(bool isAsc)
        {
            return songDesignListCache;
        }

        /// <summary>
        /// Star 3 qualifies star-type designs of level 1, 2 and 3; the result is true when any
        /// design qualifies, even if all were already owned and nothing new was added.
        /// </summary>
        public bool TryUnlockSongToItemOwn(int star)
        {
            var needUnlockSongDesignList = songDesignListCache.FindAll(
                s => s.level <= star && s.type == SongDesignType.Star
            );

            if (needUnlockSongDesignList.Count == 0)
            {
                return false;
            }

            // The owned list is read once, before the loop.
            var ownedSongList = itemOwnService.ListItemsByType(ItemType.Song);

            needUnlockSongDesignList.ForEach(
                songDesign =>
                {
                    // Ownership is matched by comparing each item's itemId with the design's
                    // songId.
                    if (!ownedSongList.Exists(ownSongItem => ownSongItem.itemId == songDesign.songId))
                    {
                        Debug.LogFormat(
                            "Current User star = {0}, unlock song id = {1}, level = {2}",
                            star,
                            songDesign.songId,
                            songDesign.level
                        );
                        UnlockSong(songDesign.songId);
                    }
                }
            );

            return true;
        }

        public SongDesign GetBySongId(int songId)
        {
            songDesignDictionaryCache.TryGetValue(songId, out var d);
            return d;
        }

        [Init(Order = ServiceInitOrderConstant.SONG_DESIGN_SERVICE)]
        public void Init()
        {
            songDesignListCache = LoadSongDesignList();
            // The list must exist before the dictionary is built from it.
            songDesignDictionaryCache = songDesignListCache.ToDictionary(s => s.songId);
        }

        private List<SongDesign> LoadSongDesignList()
        {
            Debug.Log("Load SongDesign data");
            var songList = JsonManager.Load<List<SongDTO>>(ConfigResourceName.Song);
            var songDesignList = new List<SongDesign>(songList.Count);
            foreach (var songDTO in songList)
            {
                songDesignList.Add(songDTO.ToSongDesign());
            }
            
            return songDesignList;
        }

        /// <summary>
        /// Each unlock grants one copy at price 0, tagged as LevelUnlock with source id 0; the
        /// result of Add is not checked.
        /// </summary>
        private void UnlockSong(int songId)
        {
            var itemOwn = new ItemOwn
            {
                itemId = songId,
                type = ItemType.Song,
                count = 1,
                takeType = ItemTakeType.LevelUnlock,
                price = 0,
                takeId = 0,
                timestamp = TimeUtil.GetTimeStampNow()
            };

            itemOwnService.Add(itemOwn);
        }
    }
}
