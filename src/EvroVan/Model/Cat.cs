/*
 * Serializable cat configuration. It groups identity and asset paths, level and favor limits,
 * per-level int arrays for cat-food cost and score addition, and string-keyed favor gains, plus
 * price, task id and piece count.
 */
using System;
using System.Collections.Generic;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class Cat
    {
        public int id { get; set; }
        public string name { get; set; }
        public ItemTakeType type { get; set; }
        public string localPath { get; set; }
        public string remotePath { get; set; }
        public int maxLevel { get; set; }
        public int maxFavor { get; set; }
        public int triggerStar { get; set; }
        public string chanceDescription { get; set; }
        public string backgroundStory { get; set; }   
        public int[] levelUpNeedCatFood { get; set; }
        public int[] levelUpScoreAddition { get; set; }
        /// <summary>
        /// key= songId
        /// num= {min,max}
        /// </summary>
        public Dictionary<string,CatFavorRise> addFavor { get; set; }
        public int price { get; set; }
        public int taskId { get; set; }
        public int pieceCount { get; set; }
    }

    /// <summary>
    /// Value type of Cat.addFavor: an int array num alongside an int array weight.
    /// </summary>
    public class CatFavorRise
    {
        public int[] num { get; set; }
        public int[] weight { get; set; }
    }
}
