/*
 * Serializable entry that gives a song id an ordering position.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class HotSongDesign
    {
        public int songId { get; set; }
        public int order { get; set; }
    }
}
