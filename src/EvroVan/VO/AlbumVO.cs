/*
 * Serializable album record: ids, names and remarks with display variants, a cover image URL and
 * the ids of its songs.
 */
namespace EvroVan.VO {
    [System.Serializable]
    public class AlbumVO
    {
         public string id;
         public string name;
         public string remark;
         public string showName;
         public string showRemark;
         public string coverImageUrl;
         public int[] songId;
    }
}
