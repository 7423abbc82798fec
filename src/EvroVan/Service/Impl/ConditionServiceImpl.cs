/*
 * Checks a list of conditions against named behavior counters and passes only when every condition
 * holds; a null or empty list passes.
 */
using EvroVan.Enumeration;
using EvroVan.Model;
using EvroVan.Service.InnerInterface;
using Elvinex.BeanContainer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class ConditionServiceImpl : IInnerConditionService
    {
        [Autowired(Type = typeof(SongServiceImpl))]
        private IInnerSongService songService;
        
        public ConditionServiceImpl()
        {
                
        }
        
        public bool ReachCondition(List<Condition> conditionList, Dictionary<string, int> behaviorData)
        {
            if (conditionList == null || conditionList.Count == 0)
            {
                return true;
            }

            foreach (Condition condition in conditionList)
            {
                // The indexer throws KeyNotFoundException when behaviorData lacks a condition's
                // key, and the loop stops at the first failed condition.
                if (UnreachedConditionValue(condition, behaviorData[condition.key]))
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Returns true when the condition fails. Eq needs an exact match, Gte needs a value at or
        /// above condition.value, and any other compareType is logged and treated as failed.
        /// </summary>
        private bool UnreachedConditionValue(Condition condition, int value)
        {
            bool reach = false;
            switch (condition.compareType)
            {
                case ConditionCompareType.Eq:
                    reach = value == condition.value;
                    break;
                case ConditionCompareType.Gte:
                    reach = value >= condition.value;
                    break;
                default:
                    Debug.LogWarningFormat("Unknown condition compareType = {0}", condition.compareType);
                    break;
            }
            
            return !reach;
        }

    }
}
