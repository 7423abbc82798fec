/*
 * Supplies album view objects; IInnerLanguageService.ProcessAlbum sets their display names.
 */
using System.Collections.Generic;
using EvroVan.VO;

namespace EvroVan.Service
{
    public interface IAlbumService
    {
        /// <summary>
        /// 获取专辑
        /// </summary>
        /// <returns></returns>
        List<AlbumVO> ListAlbumVo();
    }
}
