/*
 * Cat food record access: read the record, store changes with SaveCatFood, and grant an ad reward
 * that reports success.
 */
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface ICatFoodService
    {
        /// <summary>
        /// 猫粮 本地缓存中如果有就拿缓存的///如果没有从服务器拿，如果服务器上没有生成一个新的默认的信息并保存返回
        /// </summary>
        CatFood Get();

        // 通过观看广告获取猫粮
        bool AddWatchAdCatFood();

        /// <summary>
        /// 保存猫粮信息
        /// </summary>
        /// <param name="dataCatFood"></param>
        void SaveCatFood(CatFood dataCatFood);

        /// <summary>
        /// Builds a default record, saves it and returns it; this is the last step of Get's
        /// fallback.
        /// </summary>
        CatFood CreateAndSaveDefaultCatFood();
    }
}
