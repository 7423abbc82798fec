/*
 * Serializable album description with display text, online and local image references, and the ids
 * of its songs.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class Album
    {
        public string id { get; set; }
        public string name { get; set; }

        public string remark { get; set; }

        public string imageOnline { get; set; }
        public string imageLocal { get; set; }
        public int[] songId { get; set; }
    }
}
