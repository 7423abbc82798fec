/*
 * One leaderboard row: the rank position, nickname, avatar image URL and trophy count, all as
 * auto-properties.
 */
namespace EvroVan.VO { 
    [System.Serializable]
    public class RankingVO
    {   
        public int Order
        {
            get;
            set;
        }
        public string Nickname
        {
            get;
            set;
        }
        public string HeadImgUrl
        {
            get;
            set;
        }
        public int Trophies
        {
            get;
            set;
        }
    }
}
