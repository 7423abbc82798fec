/*
 * Keeps the player's favorite songs as a dictionary keyed by song id. The dictionary is loaded at
 * Init, or created empty, and saved whole under the "FavoriteSong" key after each change.
 * SetFavoriteSong also passes each change to the song service's UpdateSongVoIsFavorite.
 */
using System.Collections.Generic;
using EvroVan.Common.Event;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using Elvinex.BeanContainer;
using Elvinex.Util;
using UnityEngine;

namespace EvroVan.Service.Impl {

    [Service]
    public class FavoriteSongServiceImpl : IInnerFavoriteSongService
    {
        /// <summary>
        /// Static lock shared by all instances; only SetFavoriteSong takes it.
        /// </summary>
        private static readonly object locker = new object();
        private Dictionary<int, FavoriteSong> favoriteDictionaryCache;
        
        [Autowired(Type = typeof(SongServiceImpl))]
        private IInnerSongService songService;
        public FavoriteSongServiceImpl()
        {
            
        }
        
        public Dictionary<int, FavoriteSong> MapMyFavoriteSong()
        {
            return favoriteDictionaryCache;
        }

        /// <summary>
        /// Returns null when the song is not a favorite.
        /// </summary>
        public FavoriteSong GetBySongId(int songId)
        {
            
            favoriteDictionaryCache.TryGetValue(songId, out FavoriteSong favoriteSong);
            return favoriteSong;
             
        }

        public bool SetFavoriteSong(int songId, bool isFavorite)
        {
            lock (locker)
            {
                // Only a duplicate add is refused; removing a song that is not a favorite still
                // succeeds and still updates the song service and storage.
                if (isFavorite && favoriteDictionaryCache.ContainsKey(songId))
                {
                    Debug.LogWarningFormat("Set Failed, Favorite Song Id = {0} exists", songId);
                    return false;
                }

                // Stays 0 for a removal, so the song service receives timestamp 0 together with
                // isFavorite false.
                long timestamp = 0;
                if(isFavorite)
                {
                    timestamp = TimeUtil.GetTimeStampNow();
                    FavoriteSong favoriteSong = new FavoriteSong
                    {
                        songId =  songId,
                        timestamp =  timestamp,
                    };
                    favoriteDictionaryCache[songId] = favoriteSong;
                }
                else
                {
                    favoriteDictionaryCache.Remove(songId);
                }
                
                songService.UpdateSongVoIsFavorite(songId, isFavorite, timestamp);
                SyncStorage();
                
                return true;
            }
        }

        public Dictionary<int, FavoriteSong> createAndSaveDefaultFavoriteSongs()
        {
            Dictionary<int, FavoriteSong> favoriteSongs = new Dictionary<int, FavoriteSong>(0);
            favoriteDictionaryCache = favoriteSongs;
            
            ServiceDataUtil.Save("FavoriteSong", favoriteSongs);
            return favoriteSongs;
        }
        
        /// <summary>
        /// The parameter shadows the field, hence this.; the given dictionary is stored by
        /// reference, and a null one is ignored.
        /// </summary>
        public void SaveAll(Dictionary<int, FavoriteSong> favoriteDictionaryCache)
        {
            if (favoriteDictionaryCache == null)
            {
                return;
            }
            this.favoriteDictionaryCache = favoriteDictionaryCache;

            SyncStorage();
        }

        [Init]
        public void Init()
        {
            // When nothing is saved yet, an empty dictionary is created, cached and saved.
            favoriteDictionaryCache = ServiceDataUtil.Get<Dictionary<int, FavoriteSong>>("FavoriteSong") 
                                      ?? createAndSaveDefaultFavoriteSongs();
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save("FavoriteSong", favoriteDictionaryCache);
        }
    }
}
