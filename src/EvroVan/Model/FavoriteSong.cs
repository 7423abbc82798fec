/*
 * Serializable pairing of a song id with a long timestamp.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class FavoriteSong
    {
        public int songId { get; set; }
        public long timestamp { get; set; }
    }
}
