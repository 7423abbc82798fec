/*
 * Serializable trophy count paired with the current season.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class Trophy
    {
        public int Count { get; set; }
        public Season CurrentSeason { get; set; }
    }
}
