/*
 * Loads the hot-song entries from a JSON config resource at init and keeps them both as a list and
 * as a song-id lookup. It answers two queries: the hot songs resolved to Song objects through the
 * song service in ascending or descending order, and whether a given song id is hot. Init must run
 * before either query, since both caches stay null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvinex.BeanContainer;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class HotSongDesignServiceImpl : IInnerHotSongDesignService, IHotSongDesignService
    {
        private List<HotSongDesign> hotSongDesignListCache;
        private Dictionary<int, bool> hotSongDesignDictionaryCache;

        [Autowired(Type = typeof(SongServiceImpl))]
        private IInnerSongService songService;

        public List<Song> ListHotSong(bool isAsc)
        {
            var hotSongList = new List<Song>(hotSongDesignListCache.Count);

            if (isAsc)
            {
                // Sorting changes the cached list in place, so the last requested order stays in
                // the cache until the next call sorts it again.
                hotSongDesignListCache.Sort((HotSongDesign s, HotSongDesign t) =>
                {
                    return s.order.CompareTo(t.order);
                });
            }
            else
            {
                hotSongDesignListCache.Sort((HotSongDesign s, HotSongDesign t) =>
                {
                    return t.order.CompareTo(s.order);
                });
            }

            hotSongDesignListCache.ForEach(ht =>
            {
                // Each entry is resolved by song id through the song service and added exactly as
                // returned, so the result has one element per hot entry, in the sorted order.
                hotSongList.Add(songService.GetBySongId(ht.songId));
            });

            return hotSongList;
        }

        public bool IsHotSong(int songId)
        {
            // An id that is not in the dictionary leaves isHot at its default false, so unknown
            // songs are simply reported as not hot.
            hotSongDesignDictionaryCache.TryGetValue(songId, out bool isHot);
            return isHot;
        }

        [Init(Order = ServiceInitOrderConstant.HOT_SONG_DESIGN_SERVICE)]
        public void Init()
        {
            hotSongDesignListCache = LoadHotSongDesignList();
            // ToDictionary throws if two config entries share the same songId, so each song may
            // appear only once in the hot-song config.
            hotSongDesignDictionaryCache = hotSongDesignListCache.ToDictionary(hs => hs.songId, hs => true);
        }

        private List<HotSongDesign> LoadHotSongDesignList()
        {
            Debug.Log("Load HotSongDesign data");
            return JsonManager.Load<List<HotSongDesign>>(ConfigResourceName.HotSong);
        }
    }
}
