/*
 * Achievement progress states, numbered from 1, so the default value 0 matches neither.
 */
namespace EvroVan.Enumeration
{
    public enum AchievementState
    {
        /// <summary>
        /// 未达成
        /// </summary>
        Unreached = 1,
        /// <summary>
        /// 已经达成
        /// </summary>
        Reach = 2,
    };
}
