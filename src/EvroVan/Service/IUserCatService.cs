/*
 * Per-cat progress keyed by cat id. Feeding and leveling up both spend cat food and return false
 * when the action is refused.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface IUserCatService
    {
        UserCat GetByCatId(int catId);

        /// <summary>
        /// 给猫喂食进化 到达上限之后使用猫粮会失败
        /// </summary>
        bool Feed(int catId, int catFoodAmount);

        /// <summary>
        /// 给猫猫升级 到达上限之后使用专属猫粮会升级下一个阶段
        /// </summary>
        bool LevelUp(int catId, int catFoodAmount);

        Dictionary<int, UserCat> CreateAndSaveDefaultUserCat();

        Dictionary<int, UserCat> MapAllUserCat();

        void SaveAll(Dictionary<int, UserCat> dataUserCats);
    }
}
