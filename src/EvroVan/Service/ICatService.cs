/*
 * Cat lookups in two forms, the Cat model and the CatVo view, both fetched by cat id. The
 * owned-cat dictionary is keyed by cat id, so each cat appears once. SetCatIsOwnById marks a cat
 * as owned, and ResetAllCatVo resets the whole view list.
 */
using System.Collections.Generic;
using EvroVan.Model;
using EvroVan.VO;

namespace EvroVan.Service
{
    public interface ICatService
    {
        List<Cat> ListCats();

        Cat GetCatById(int catId);
        
        /// <summary>
        /// 通过id获取猫信息
        /// </summary>
        /// <param name="catVoId"></param>
        /// <returns></returns>
        CatVo GetCatVoById(int catVoId);

        /// <summary>
        /// 获取所有猫列表
        /// </summary>
        /// <returns></returns>
        List<CatVo> ListAllCatVo();

        /// <summary>
        /// 获取用户有的猫列表
        /// </summary>
        /// <returns></returns>
        Dictionary<int, Cat> GetUserOwnCatDictionary();

        void SetCatById(int catId);

        void SetCatIsOwnById(int catId);

        void ResetAllCatVo();
    }
}
