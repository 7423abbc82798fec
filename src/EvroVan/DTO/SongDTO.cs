/*
 * Carries one song's config record and splits it into two model objects. Song gets the identity
 * and playback fields, and SongDesign gets the type, price and level.
 */
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Model;
using UnityEngine;

namespace EvroVan.DTO {
    [System.Serializable]
    public class SongDTO {
        public SongDTO() { }

        public int id { get; set; }
        public int themeId { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public string artist { get; set; }
        public PlayDifficulty difficulty { get; set; }
        public SongState state { get; set; }

        public SongDesignType type { get; set; }

        public int price { get; set; }

        public int level { get; set; }

        /// <summary>
        /// Copies id, themeId, artist, difficulty, name, path and state. Type, price and level go
        /// to ToSongDesign instead.
        /// </summary>
        public Song ToSong()
            => new Song { id = id, themeId = themeId, artist = artist, difficulty = difficulty, name = name, path = path, state = state };
        
        /// <summary>
        /// order is always set to 0 here, whatever the source data holds.
        /// </summary>
        public SongDesign ToSongDesign()
            => new SongDesign {songId = id, type = type, price = price, level = level, order = 0};
    }
}
