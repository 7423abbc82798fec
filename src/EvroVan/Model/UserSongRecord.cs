/*
 * Serializable per-song record of star count and score.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class UserSongRecord
    {
        public int songId { get; set; }
        public int star { get; set; }
        public int score { get; set; }
    }
}
