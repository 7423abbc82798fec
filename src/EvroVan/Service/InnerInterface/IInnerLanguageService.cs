/*
 * Sets display names on album, cat and song view lists in place, or on all of them at once.
 */
using System.Collections.Generic;
using EvroVan.VO;

namespace EvroVan.Service.InnerInterface
{
    public interface IInnerLanguageService : ILanguageService
    {
        /// <summary>
        /// 处理专辑的显示名称
        /// </summary>
        /// <param name="albumVoList"></param>
        void ProcessAlbum(List<AlbumVO> albumVoList);
        
        void ProcessCat(List<CatVo> catVoList);
        
        void ProcessSong(List<SongVO> songVoList);

        void ProcessAll();
    }
}
