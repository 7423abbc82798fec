/*
 * Serializable song entry that links a song id to a theme id, with display name, artist and path,
 * plus enum-typed difficulty and state.
 */
using System;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class Song
    {
        public int id { get; set; }
        public int themeId { get; set; }        
        public string name { get; set; }    
        public string path { get; set; }
        public string artist { get; set; }                                                                                      
        public PlayDifficulty difficulty { get; set; }
        public SongState state { get; set; }
    }
}
