/*
 * Random cat food visits by the cat: read the state, trigger one, reset its cache, or mark it as
 * first shown.
 */
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface ICatRandomService
    {
        /// <summary>
        /// 猫咪随机时间获取猫粮
        /// </summary>
        CatRandom Get();

        bool TriggerCatRandom();

        void ResetCatRandomCache();

        void SetFirstShowTrue();
    }
}
