/*
 * Song record. It holds catalog data (theme, names, artist, difficulty, design type, price, level,
 * star and hot flag) and player state (favorite with its timestamp, owned, in album). It defines
 * the natural order that sorting uses: level first, then type, difficulty, price and finally id,
 * each ascending. Type and difficulty compare by their enums' underlying values.
 */
using EvroVan.Enumeration;

namespace EvroVan.VO {
    [System.Serializable]
    public class SongVO: System.IComparable, System.IComparable<SongVO>
    {   
        public int id
        {
            set;
            get;
        }   
        public int themeId{
            set;
            get;
        }
        public string name
        {
            set;
            get;
        }
        public string showName
        {
            set;
            get;
        }
        public string artist
        {
            set;
            get;
        }
        public string showArtist
        {
            set;
            get;
        }
        public PlayDifficulty difficulty
        {
            set;
            get;
        }
        public SongDesignType type
        {
            set;
            get;
        }
        public int price
        {
            set;
            get;
        }
        public int level
        {
            set;
            get;
        }
        public int star
        {
            set;
            get;
        }
        public bool isHot
        {
            set;
            get;
        }

        public bool isFavorite {
            set;
            get;
        }
        public long favoriteTimestamp {
            set;
            get;
        }
        public bool isOwned{
            set;
            get;
        }
        public bool inAlbum {
            set;
            get;
        }
        /// <summary>
        /// Non-generic form used by untyped sorts. Any argument that is not a SongVO, including
        /// null, returns 1, so this song sorts after it.
        /// </summary>
        public int CompareTo(System.Object obj){
             if(obj is SongVO){
                 return CompareTo((SongVO)obj);
             }
             return 1;
        }
        public int CompareTo(SongVO other){
            // Example: two songs at level 3 with the same type and difficulty, priced 100 and 200.
            // Level, type and difficulty each compare 0, then price gives -1, so the cheaper song
            // comes first. id breaks only full ties, and other must not be null.
            int result = level.CompareTo(other.level);
            if(result == 0){
                result = type.CompareTo(other.type);
                if(result == 0){
                    result = difficulty.CompareTo(other.difficulty);
                    if(result == 0){
                        result = price.CompareTo(other.price);
                        if(result == 0){
                            result = id.CompareTo(other.id);
                        }
                    }
                }
            }
            return result;
        }
    }
}
