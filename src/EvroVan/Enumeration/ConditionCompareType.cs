/*
 * How a condition compares a value, at-least or exactly equal, numbered from 1.
 */
namespace EvroVan.Enumeration
{
    public enum ConditionCompareType
    {
        /// <summary>
        /// 大于等于
        /// </summary>
        Gte = 1,
        /// <summary>
        /// 等于
        /// </summary>
        Eq = 2,
    }
}
