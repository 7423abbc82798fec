/*
 * Checks a list of conditions against behavior values keyed by strings, returning whether they are
 * reached.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service.InnerInterface
{
    public interface IInnerConditionService
    {
        /// <summary>
        /// 检查是否达成条件
        /// </summary>
        bool ReachCondition(List<Condition> conditionList, Dictionary<string, int> behaviorData);
    }
}
