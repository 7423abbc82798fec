/*
 * Condition kinds, normal or random, numbered from 1 so default zero matches neither.
 */
namespace EvroVan.Enumeration
{
    public enum ConditionType
    {
        /// <summary>
        /// 普通
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 随机
        /// </summary>
        Random = 2
    }
}
