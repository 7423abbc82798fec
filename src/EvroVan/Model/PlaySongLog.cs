/*
 * Serializable log entry for one play of a song: time, score and stars.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class PlaySongLog
    {
        public int songId { get; set; }
        public long createTimestamp { get; set; }
        public int score { get; set; }
        public int star { get; set; }
    }
}
