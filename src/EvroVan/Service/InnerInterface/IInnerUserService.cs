/*
 * Adds lucky-ad counters: set today's count outright, or change it by a diff.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerUserService : IUserService
    {
        /// <summary>
        /// 重置每日幸运广告看的个数
        /// </summary>
        void UpdateLuckyAdShowCount(int luckyAdCount);

        bool IncreaseLuckyAdShowCount(int diff);
    }
}
