/*
 * Loads the song table from config at init and keeps it in memory. It builds SongVO view objects
 * by merging each song with its design entry, the player's star record, the hot, favorite and
 * ownership flags, and localized text. The view list is built lazily on first request and kept
 * until ResetAllSongVo rebuilds it. The Update methods patch single entries in place, finding each
 * one through a cache that maps song ids to list positions. Init must run before any other member,
 * since every path reads the song list or the maps it creates.
 */
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.DTO;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Enumeration.Resource.Type;
using EvroVan.Game;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using EvroVan.VO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace EvroVan.Service.Impl
{
    [Service]
    public class SongServiceImpl : IInnerSongService, ISongService
    {
        /// <summary>
        /// Song config in file order; songDictionaryCache indexes the same objects by id.
        /// </summary>
        private List<Song> songListCache;
        private Dictionary<int, Song> songDictionaryCache;
        /// <summary>
        /// Play data is loaded per song on first request and then served from here.
        /// </summary>
        private Dictionary<int, SongPlayData> songPlayDataDictionaryCache;

        /// <summary>
        /// Null until first built; ListAllSongVo and GetSongVoIndexFromCache build it on demand.
        /// </summary>
        private List<SongVO> songVoListCache;
        /// <summary>
        /// Maps a song id to its position in songVoListCache, including -1 for ids that were
        /// searched for and not found.
        /// </summary>
        private Dictionary<int, int> songVoListIndexDictionaryCache;
        /// <summary>
        /// Null until a home song is chosen, and stays null while the player owns no song.
        /// </summary>
        private SongVO homeSongCache; 

        [Autowired(Type = typeof(SongDesignServiceImpl))]
        private IInnerSongDesignService songDesignService;
        [Autowired(Type = typeof(HotSongDesignServiceImpl))]
        private IInnerHotSongDesignService hotSongDesignService;
        [Autowired(Type = typeof(UserSongRecordServiceImpl))]
        private IInnerUserSongRecordService userSongRecordService;
        [Autowired(Type = typeof(FavoriteSongServiceImpl))]
        private IInnerFavoriteSongService favoriteSongService;
        [Autowired(Type = typeof(ItemOwnServiceImpl))]
        private IInnerItemOwnService itemOwnService;
        [Autowired(Type = typeof(LanguageServiceImpl))]
        private IInnerLanguageService languageService;

        public SongVO GetSongVoBySongId(int songId)
        {
            // The index is not checked here, so the id must be present in the view list.
            int index = GetSongVoIndexFromCache(songId);
            return songVoListCache[index];
        }

        public List<SongVO> ListAllSongVo()
        {
            if (songVoListCache != null)
            {
                return songVoListCache;
            }

            ResetAllSongVo();

            return songVoListCache;
        }

        public SongVO GetHomeSongVo()
        {
            // The same song is returned until ResetHomeSongVo picks again; while nothing could be
            // picked, every call tries again.
            if (homeSongCache != null)
            {
                return homeSongCache;
            }

            CreateNewHomeSongVo(); 

            return homeSongCache;
        }


        public int GetRandomSongId()
        {
            int index = RandomUtil.GenerateInt(0, songListCache.Count - 1);
            return songListCache[index].id;
        }

        public void ResetAllSongVo()
        {
            // One view is built per design entry returned by the design service, so songs without
            // a design entry are left out of the view list.
            List<SongDesign> songDesignList = songDesignService.ListSongDesign(true);
            Dictionary<int, UserSongRecord> userSongRecordDictionary = userSongRecordService.MapAllUserSongRecord();
            List<SongVO> newList = new List<SongVO>(songListCache.Count);

            foreach (SongDesign songDesign in songDesignList)
            {
                SongVO songVo = new SongVO();
                // Song fields are copied first and design fields second, so a property present on
                // both takes the design's value. Every design's songId must be in the song config
                // or the dictionary lookup throws.
                ModelUtil.CopyProperties(songDictionaryCache[songDesign.songId], ref songVo);
                ModelUtil.CopyProperties(songDesign, ref songVo);
                // Songs with no play record show zero stars.
                songVo.star = userSongRecordDictionary.ContainsKey(songDesign.songId)
                    ? userSongRecordDictionary[songDesign.songId].star
                    : 0;
                songVo.isHot = hotSongDesignService.IsHotSong(songVo.id);
                FavoriteSong favoriteSong = favoriteSongService.GetBySongId(songVo.id);
                songVo.isFavorite = favoriteSong != null;
                // Songs that are not favorites get timestamp 0.
                songVo.favoriteTimestamp = favoriteSong?.timestamp ?? 0;
                songVo.isOwned = itemOwnService.IsItemOwned(songVo.id, ItemType.Song);

                newList.Add(songVo);
            }

            languageService.ProcessSong(newList);
            // The cache is replaced only after the whole list is built and localized.
            songVoListCache = newList;
        }

        public void ResetHomeSongVo()
        {
            CreateNewHomeSongVo();
        }

        public void CreateNewHomeSongVo()
        {
            // Chooses at random among owned songs with the lowest star count. Example: owned stars
            // 3, 1, 2, 1 sort to 1, 1, 2, 3, so the minimum is 1 and one of the two 1-star songs
            // is picked.
            List<SongVO> ownSongVoList = ListAllSongVo().FindAll(songVo => songVo.isOwned);
            if (ownSongVoList.Count == 0)
            {
                Debug.LogWarning("Owned SongVO count == 0");
                // homeSongCache keeps whatever value it held before.
                return;
            }

            ownSongVoList.Sort((a, b) => a.star.CompareTo(b.star));
            int minSongStar = ownSongVoList[0].star;
            List<SongVO> minSongVoList = ownSongVoList.FindAll(songVo => songVo.star == minSongStar);
            int index = RandomUtil.GenerateInt(0, minSongVoList.Count - 1);
            homeSongCache = minSongVoList[index];
        }

        public List<Song> ListSongByDifficulty(PlayDifficulty difficulty)
        {
            return songListCache.FindAll(s => s.difficulty == difficulty);
        }

        public void UpdateSongVoStar(int songId, int star)
        {
            // There is nothing to patch before the view list exists; when it is first read it is
            // built from the services, which already hold the new value.
            if (songVoListCache == null)
            {
                return;
            }

            int index = GetSongVoIndexFromCache(songId);
            if (index < 0)
            {
                Debug.LogWarningFormat("Song id = {0} index = {1} error", songId, index);
                return;
            }

            SongVO songVo = songVoListCache[index];
            songVo.star = star;
            // The patched entry is stored back at the same index.
            songVoListCache[index] = songVo;
        }

        public void UpdateSongVoIsFavorite(int songId, bool isFavorite, long favoriteTimestamp)
        {
            if (songVoListCache == null)
            {
                return;
            }

            int index = GetSongVoIndexFromCache(songId);
            if (index < 0)
            {
                Debug.LogWarningFormat("Song id = {0} index = {1} error", songId, index);
                return;
            }

            SongVO songVo = songVoListCache[index];
            songVo.isFavorite = isFavorite;
            songVo.favoriteTimestamp = favoriteTimestamp;
            songVoListCache[index] = songVo;
        }

        public void UpdateSongVoIsOwned(int songId, bool isOwned)
        {
            if (songVoListCache == null)
            {
                return;
            }

            int index = GetSongVoIndexFromCache(songId);
            if (index < 0)
            {
                Debug.LogWarningFormat("Song id = {0} index = {1} error", songId, index);
                return;
            }

            SongVO songVo = songVoListCache[index];
            songVo.isOwned = isOwned;
            songVoListCache[index] = songVo;
        }

        private int GetSongVoIndexFromCache(int songId)
        {
            // Builds the view list first if needed.
            songVoListCache = songVoListCache ?? ListAllSongVo();

            int index;
            if (songVoListIndexDictionaryCache.ContainsKey(songId))
            {
                index = songVoListIndexDictionaryCache[songId];
            }
            else
            {
                // A miss scans the list once and remembers the result, -1 included, so repeated
                // lookups of the same id skip the scan. ResetAllSongVo does not clear this map, so
                // a rebuilt list must keep each song at the same position for the stored indexes
                // to match.
                index = songVoListCache.FindIndex(s => s.id == songId);
                songVoListIndexDictionaryCache.Add(songId, index);
            }

            return index;
        }

        /// <summary>
        /// Runs at the SONG_SERVICE init order; it loads the song config and creates the id and
        /// play-data maps that the other members read.
        /// </summary>
        [Init(Order = ServiceInitOrderConstant.SONG_SERVICE)]
        public void Init()
        {
            songListCache = LoadSongList();
            songDictionaryCache = songListCache.ToDictionary(s => s.id);
            songPlayDataDictionaryCache = new Dictionary<int, SongPlayData>();
            songVoListIndexDictionaryCache = new Dictionary<int, int>();
        }

        public Song GetBySongId(int songId)
        {
            // An unknown id returns null instead of throwing.
            songDictionaryCache.TryGetValue(songId, out Song song);

            return song;
        }

        public SongPlayData GetSongPlayDataBySongId(int songId)
        {
            if (songPlayDataDictionaryCache.ContainsKey(songId))
            {
                return songPlayDataDictionaryCache[songId];
            }
            else
            {
                // The song id must exist, since the play-data path is read from the Song returned
                // here.
                Song song = GetBySongId(songId);
                SongPlayData songPlayData = GetSongPlayData(song.path);
                songPlayDataDictionaryCache.Add(songId, songPlayData);
                return songPlayDataDictionaryCache[songId];
            }
        }

        private List<Song> LoadSongList()
        {
            Debug.Log("Load Song data");
            List<SongDTO> songDtoList = JsonManager.Load<List<SongDTO>>(ConfigResourceName.Song);
            List<Song> songList = new List<Song>();
            foreach (SongDTO songDto in songDtoList)
            {
                songList.Add(songDto.ToSong());
            }

            return songList;
        }

        private static SongPlayData GetSongPlayData(string songPath)
        {
            // When the load returns null, an empty SongPlayData is used and cached like a loaded
            // one.
            return JsonManager.Load<SongPlayData>(ResourceType.Song.GetResourcePath(songPath)) ?? new SongPlayData();
        }
    }
}
