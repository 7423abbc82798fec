/*
 * Serializable reward entry: an item of a given type and id, with a count.
 */
using System;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class Reward
    {
        public int id { get; set; }
        public ItemType type { get; set; }
        public int itemId { get; set; }
        public int count { get; set; }
    }
}
