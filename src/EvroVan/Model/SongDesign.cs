/*
 * Serializable per-song configuration with a design type, a price, a sort order and a level field.
 */
using System;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class SongDesign
    {
        public int songId { get; set; }
        public SongDesignType type { get; set; }
        public int price { get; set; }
        /// <summary>
        /// type == LevelUnlock
        /// </summary>
        public int level { get; set; }
        public int order { get; set; }


    }
}
