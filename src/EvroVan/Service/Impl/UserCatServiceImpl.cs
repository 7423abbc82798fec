/*
 * Keeps the player's per-cat progress (favor, feed count, level, score addition) in a dictionary
 * keyed by cat id. The dictionary is loaded from storage at init, or built from the cat catalogue
 * the first time. Feed and LevelUp read the cat's static definition from the cat service, spend
 * cat food through the user service, change the cached record, save the whole dictionary and raise
 * change events. The cache must be assigned by Init or SaveAll before any lookup, because the
 * methods index it directly.
 */
using System.Collections.Generic;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using EvroVan.Service.Impl;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class UserCatServiceImpl : IInnerUserCatService
    {
        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;
        [Autowired(Type = typeof(CatServiceImpl))]
        private IInnerCatService catService;
        /// <summary>
        /// Cat id to that cat's progress record. MapAllUserCat hands out this same instance, so
        /// edits made by callers change the cache without saving.
        /// </summary>
        private Dictionary<int, UserCat> userCatDictionaryCache;

        public UserCat GetByCatId(int catId)
        {
            // TryGetValue leaves userCat null when the id is absent, so an unknown cat yields null
            // instead of an exception.
            userCatDictionaryCache.TryGetValue(catId, out var userCat);
            return userCat;
        }

        public bool Feed(int catId, int catFoodAmount)
        {
            var cat = catService.GetCatById(catId);
            // The food amount, turned into a string, is the key into the cat's addFavor table. For
            // example, feeding 10 reads addFavor["10"], whose num and weight are the possible
            // favor gains and their weights for the roll.
            var num = cat.addFavor[catFoodAmount + string.Empty].num;
            var weight = cat.addFavor[catFoodAmount + string.Empty].weight;
            Debug.Log("" + catId + "喂食前的好感度：" + userCatDictionaryCache[catId].favor);

            // Both refusals happen before any food is spent, so a false return leaves the user and
            // the cat unchanged.
            if (userCatDictionaryCache[catId].favor >= cat.maxFavor)
            {
                Debug.LogWarning("好感度已满，无需喂养");
                return false;
            }

            if (userService.Get().catFood - catFoodAmount < 0)
            {
                Debug.LogWarning("猫粮不足，喂养失败");
                return false;
            }

            userService.IncreaseCatFood(-catFoodAmount);
            var random = RandomUtil.RandomByTargetAndProbability(num, weight);
            // For a cat's first GameConfig.CatRandomAddFavorNotZeroTimes feeds, a zero roll is
            // re-rolled until it is non-zero, so each early feed adds some favor.
            if (random == 0 && userCatDictionaryCache[catId].feedTimes <
                GameConfig.CatRandomAddFavorNotZeroTimes)
            {
                while (random == 0)
                {
                    random = RandomUtil.RandomByTargetAndProbability(num, weight);
                }

                Debug.Log("=================random:" + random + "喂养次数：" +
                          userCatDictionaryCache[catId].feedTimes);
            }

            // Favor is added first and clamped afterwards. For example, favor 95, max 100 and roll
            // 8 gives 103, which is cut to 100. feedTimes counts every accepted feed, including
            // feeds that hit the cap.
            userCatDictionaryCache[catId].favor += random;
            userCatDictionaryCache[catId].feedTimes += 1;

            if (userCatDictionaryCache[catId].favor > cat.maxFavor)
            {
                userCatDictionaryCache[catId].favor = cat.maxFavor;
            }

            // The dictionary is saved before onFavorChange fires with the new favor and the rolled
            // amount.
            SyncStorage();
            UserCatEvent.onFavorChange.Invoke(new ChangeData(userCatDictionaryCache[catId].favor, random));
            Debug.Log("" + catId + "喂食后的好感度：" + userCatDictionaryCache[catId].favor);
            return true;
        }

        //升级
        public bool LevelUp(int catId, int catFoodAmount)
        {
            var cat = catService.GetCatById(catId);
            Debug.Log("" + catId + "升级前的level：" + userCatDictionaryCache[catId].level + " 猫粮：" +
                      userService.Get().catFood + " 成绩加成：" + userCatDictionaryCache[catId].addition);
            if (userCatDictionaryCache[catId].level >= cat.maxLevel)
            {
                Debug.LogWarning("等级已满，无需升级");
                return false;
            }

            if (userService.Get().catFood - catFoodAmount < 0)
            {
                Debug.LogWarning("猫粮不足，升级失败");
                return false;
            }

            userService.IncreaseCatFood(-catFoodAmount);

            // levelUpScoreAddition is indexed by level minus one, so entry 0 belongs to level 1,
            // the value set at creation. Going from level 2 to 3 reads entry 2. Reaching maxLevel
            // reads entry maxLevel-1.
            userCatDictionaryCache[catId].level += 1;
            userCatDictionaryCache[catId].addition =
                cat.levelUpScoreAddition[userCatDictionaryCache[catId].level - 1];
            SyncStorage();
            UserCatEvent.onLevelChange.Invoke(
                new ChangeData(userCatDictionaryCache[catId].level, 1));
            UserCatEvent.onAdditionChange.Invoke(
                new ChangeData(userCatDictionaryCache[catId].addition, 1));
            Debug.Log("" + catId + "升级后的level：" + userCatDictionaryCache[catId].level + " 猫粮：" +
                      userService.Get().catFood + " 成绩加成：" + userCatDictionaryCache[catId].addition);
            return true;
        }

        public Dictionary<int, UserCat> MapAllUserCat()
        {
            return userCatDictionaryCache;
        }

        /// <summary>
        /// A null argument is ignored and the current cache kept. Otherwise the caller's dictionary
        /// instance itself becomes the cache and is saved.
        /// </summary>
        public void SaveAll(Dictionary<int, UserCat> userCatDictionaryCache)
        {
            if (userCatDictionaryCache == null)
            {
                return;
            }

            this.userCatDictionaryCache = userCatDictionaryCache;
            SyncStorage();
        }

        [Init(Order = 201)]
        public void Init()
        {
            // Uses the stored dictionary when there is one, or else builds and saves the default
            // set.
            userCatDictionaryCache = ServiceDataUtil.Get<Dictionary<int, UserCat>>(
                StorageKey.USER_CAT) ?? CreateAndSaveDefaultUserCat();
        }

        public Dictionary<int, UserCat> CreateAndSaveDefaultUserCat()
        {
            // Builds one record per catalogue cat, at level 1 with zero favor and feeds and the
            // cat's first addition entry. It also replaces the cache, so calling it later resets
            // all cat progress. Dictionary.Add throws if the catalogue repeats an id.
            var map = new Dictionary<int, UserCat>();
            var cats = catService.ListCats();
            foreach (var item in cats)
            {
                var userCat = new UserCat
                {
                    catId = item.id,
                    addition = item.levelUpScoreAddition[0],
                    level = 1,
                    favor = 0,
                    feedTimes = 0
                };

                map.Add(item.id, userCat);
            }

            userCatDictionaryCache = map;
            ServiceDataUtil.Save(StorageKey.USER_CAT, map);
            return map;
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save(StorageKey.USER_CAT, userCatDictionaryCache);
        }
    }
}
