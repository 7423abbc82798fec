/*
 * Album tile renderer that shows the album name, the song count as "x" plus the number of ids, the
 * remark and a cover. Without a cover URL, the cover is a built-in sprite chosen by album id, and
 * unknown ids fall back to the hot sprite. With a URL, the texture is downloaded asynchronously. A
 * click raises the shared static onAlbumItemClickEvent with the album last bound.
 */
using Elvinex.UI.List;
using EvroVan.Enumeration;
using EvroVan.Manager.Http;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.SongList.Item
{
    public class AlbumItemClickEvent : UnityEngine.Events.UnityEvent<AlbumVO>
    { }

    public class AlbumItemRender : ItemRendererBase
    {
        /// <summary>
        /// Static, so one event serves every tile; listeners receive the AlbumVO of whichever tile
        /// was clicked.
        /// </summary>
        public static readonly AlbumItemClickEvent onAlbumItemClickEvent = new AlbumItemClickEvent();
        public Text albumName;
        public Text musicNum;
        public Text remark;
        public Image coverImage;

        public Sprite korea;        //韩文
        public Sprite cartoon;      //动漫
        public Sprite chinese;      //华语
        public Sprite classic;      //古典
        public Sprite english;      //欧美
        public Sprite hard;         //燃向
        public Sprite hot;          //热门
        
        private AlbumVO data;

        public override void UpdateView()
        {
            // The row data must be an AlbumVO; anything else reaches UpdateData as null.
            var data = item.rowData as AlbumVO;
            UpdateData(data);
        }

        public void UpdateData(AlbumVO albumVo)
        {
            // Stored first so the download callback and BeClick both see the album this tile now
            // shows.
            data = albumVo;
            albumName.text = albumVo.showName;
            // An album with 12 song ids shows "x12".
            musicNum.text = "x" + albumVo.songId.Length;
            remark.text = albumVo.showRemark;

            if (string.IsNullOrEmpty(albumVo.coverImageUrl))
            {
                switch (albumVo.id)
                {
                    case "101":
                        coverImage.sprite = english;
                        break;
                    case "102":
                        coverImage.sprite = chinese;
                        break;
                    case "103":
                        coverImage.sprite = korea;
                        break;
                    case "104":
                        coverImage.sprite = cartoon;
                        break;
                    case "105":
                    case "106":
                    case "107":
                        coverImage.sprite = hard;
                        break;
                    case "108":
                    case "109":
                    case "110":
                    case "111":
                    case "112":
                    case "113":
                    case "114":
                    case "115":
                        coverImage.sprite = classic;
                        break;
                    default:
                        coverImage.sprite = hot;
                        break;
                }

            }
            else
            {
                HttpManager.GetTexture2D(albumVo.coverImageUrl, tex =>
                {
                    // Drops the texture if the renderer was destroyed, or rebound to another
                    // album, before the download finished, so a late image cannot overwrite a
                    // newer cover.
                    if (coverImage == null || data != albumVo)
                    {
                        return;
                    }
                    // The sprite covers the whole texture, with its pivot at the bottom-left
                    // corner.
                    Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
                    coverImage.sprite = sprite;
                }, null);
            }
                
        }

        public void BeClick()
        {
            // A tap before any album is bound raises nothing.
            if (data != null)
            {
                onAlbumItemClickEvent.Invoke(data);
            }
        }
    }
}
