/*
 * Serializable achievement record with an id, a key and value pair, display text, and a list of
 * integer reward entries.
 */
using System;
using System.Collections.Generic;

namespace EvroVan.Model
{
    [Serializable]
    public class Achievement
    {
        public int id { get; set; }
        public string key { get; set; }
        public int value { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public List<int> rewards { get; set; }
    }
}
