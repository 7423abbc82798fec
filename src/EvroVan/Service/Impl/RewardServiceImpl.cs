/*
 * Loads reward definitions from the Reward config JSON into a dictionary keyed by reward id and
 * grants them to the player. Task and achievement grants both go through AddReward. AddReward
 * turns a coin reward into a coin increase on the user service. Any other type becomes an ItemOwn
 * entry tagged with how it was obtained and the id of its source. Init has to run before any
 * lookup, because the dictionary is null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.DTO;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class RewardServiceImpl : IInnerRewardService, IRewardService
    {
        /// <summary>
        /// Keyed by reward id; ToDictionary throws if the config repeats an id.
        /// </summary>
        private Dictionary<int, Reward> rewardDictionaryCache;

        [Autowired(Type = typeof(ItemOwnServiceImpl))]
        private IInnerItemOwnService itemOwnService;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;

        public Dictionary<int, Reward> MapReward()
        {
            return rewardDictionaryCache;
        }

        /// <summary>
        /// Granted at price 0, with taskId stored as the source id of the item.
        /// </summary>
        public bool AddTaskReward(int id, int taskId)
        {
            return AddReward(id, 0, ItemTakeType.Task, taskId);
        }

        public bool AddAchievementReward(List<int> rewardIds, int achievementId)
        {
            // Keeps going after a failure so the remaining rewards are still granted; the result
            // is false if any failed, and an empty list gives true.
            bool allAdded = true;
            foreach (var rewardId in rewardIds)
            {
                if (!AddReward(rewardId, 0, ItemTakeType.Achievement, achievementId))
                {
                    Debug.LogWarningFormat("Obtain rewardId = {0} failed", rewardId);
                    allAdded = false;
                }
            }

            return allAdded;
        }

        [Init(Order = ServiceInitOrderConstant.REWARD_SERVICE)]
        public void Init()
        {
            rewardDictionaryCache = LoadRewardDictionary();
        }

        private Dictionary<int, Reward> LoadRewardDictionary()
        {
            Debug.Log("Load Reward data");
            var rewardList = JsonManager.Load<List<Reward>>(ConfigResourceName.Reward);
            return rewardList.ToDictionary(r => r.id);
        }
        
        public Reward Get(int id)
        {
            // An unknown id yields null instead of throwing.
            rewardDictionaryCache.TryGetValue(id, out var r);
            return r;
        }

        private bool AddReward(int id, int price, ItemTakeType takeType, int takeId)
        {
            rewardDictionaryCache.TryGetValue(id, out var reward);

            if (reward == null)
            {
                Debug.LogWarningFormat("Reward id = {0} not exist", id);
                return false;
            }

            // Coin rewards bypass ItemOwn, so their price, take type and source id are not
            // recorded.
            if (reward.type == ItemType.Coin)
            {
                return userService.IncreaseCoin(reward.count);
            }

            var itemOwn = new ItemOwn
            {
                itemId = reward.itemId,
                type = reward.type,
                count = reward.count,
                price = price,
                takeType = takeType,
                takeId = takeId,
                timestamp = TimeUtil.GetTimeStampNow()
            };
            // The result of itemOwnService.Add is returned as the grant result.
            return itemOwnService.Add(itemOwn);
        }
    }
}
