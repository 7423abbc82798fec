/*
 * Serializable bundle of user state: profile, coin, check-in, cat food and life records, an
 * owned-item list, and int-keyed dictionaries for cats, favorite songs and song records.
 */
using System;
using System.Collections.Generic;

namespace EvroVan.Model
{
    [Serializable]
    public class BackupData
    {
        public User user { get; set; }
        public Coin coin { get; set; }
        public CheckIn checkIn { get; set; }
        public Dictionary<int, UserCat> userCats { get; set; }
        public Dictionary<int, FavoriteSong> favoriteSongs { get; set; }
        public Dictionary<int, UserSongRecord> userSongRecords { get; set; }
        public List<ItemOwn> itemOwnList { get; set; }
        public CatFood catFood { get; set; } 
        public Life life { get; set; } 
    }
}
