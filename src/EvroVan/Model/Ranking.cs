/*
 * Serializable ranking row: a user's display info and cup count.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class Ranking
    {
        public RankingUser user { get; set; }
        public int cup { get; set; }
    }

    /// <summary>
    /// Display-only user data for a ranking row.
    /// </summary>
    public class RankingUser
    {
        public string nickname { get; set; }
        public string avatarUrl { get; set; }
    }
}
