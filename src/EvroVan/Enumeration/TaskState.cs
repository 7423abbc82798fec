/*
 * Task progress from Unfinished (0, the default) through Finish to AlreadyObtained once the reward
 * is claimed.
 */
namespace EvroVan.Enumeration
{
    public enum TaskState
    {
        /// <summary>
        /// 未达成
        /// </summary>
        Unfinished = 0,
        /// <summary>
        /// 已经达成
        /// </summary>
        Finish = 1,
        /// <summary>
        /// 已领取
        /// </summary>
        AlreadyObtained = 2
    };
}
