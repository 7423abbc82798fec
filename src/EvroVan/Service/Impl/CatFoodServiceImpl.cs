/*
 * Keeps the player's daily stock of ad views that pay out cat food. One CatFood record is loaded
 * at Init, cached, and written back through ServiceDataUtil under the "CatFood" key after each
 * change. A new day restores the stock to the length of GameConfig.WatchCatFoodAdReward. Between
 * days, spent views come back one per WatchCatFoodAdRecoveryTime, applied lazily whenever Get or
 * SaveCatFood runs. Spending a view credits cat food through the user service and raises
 * WatchAdEvent.onWatchAdCatFoodChange. Get and AddWatchAdCatFood rely on Init having filled the
 * cache first.
 */
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using Elvinex.BeanContainer;
using Elvinex.Util;
using System;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class CatFoodServiceImpl : IInnerCatFoodService
    {
        /// <summary>
        /// Static, so every instance of this service shares one lock; it serializes Get and
        /// AddWatchAdCatFood, while SaveCatFood runs outside it.
        /// </summary>
        private static readonly object locker = new object();
        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;
        
        /// <summary>
        /// The single in-memory copy of the saved record; every mutation goes through it and
        /// SyncStorage then persists it whole.
        /// </summary>
        private CatFood catFoodCache;

        public CatFoodServiceImpl()
        {

        }
        
        public CatFood Get()
        {
            // Recovery runs before returning, so callers see the stock as of now rather than as of
            // the last write.
            lock (locker)
            {
                RecoverWatchAdCount();
                return catFoodCache;
            }
        }

        public bool AddWatchAdCatFood()
        {
            lock (locker)
            {
                if (catFoodCache.ownedWatchAdCount <= 0)
                {
                    Debug.LogWarningFormat("User own watchAdCount = {0} is not enough", catFoodCache.ownedWatchAdCount);
                    return false;
                }

                // True only when the stock is exactly full, so the recovery clock restarts at the
                // moment a full stock is first spent instead of counting from an older tick.
                if (CanRecoverOwnedWatchAdCount())
                {
                    catFoodCache.lastRecoverTimestamp =  TimeUtil.GetTimeStampNow();
                }
            
                // The reward follows the number of views already taken today and sticks at the
                // last entry: with a three-entry table, watchAdCount 5 gives index 2.
                var rewardIndex = catFoodCache.watchAdCount > GameConfig.WatchCatFoodAdReward.Length - 1
                    ? GameConfig.WatchCatFoodAdReward.Length - 1
                    : catFoodCache.watchAdCount;
                userService.IncreaseCatFood(GameConfig.WatchCatFoodAdReward[rewardIndex]);

                catFoodCache.ownedWatchAdCount--;
                catFoodCache.watchAdCount++;

                Debug.LogFormat("Add watchAd catFood = {0}, currentOwnedWatchAdCount = {1}", 
                    GameConfig.WatchCatFoodAdReward[rewardIndex], catFoodCache.ownedWatchAdCount);
                
                // Listeners receive the live cache object, not a copy.
                WatchAdEvent.onWatchAdCatFoodChange.Invoke(catFoodCache);

                SyncStorage();
                return true;
            }
        }

        public void SaveCatFood(CatFood catFood)
        {
            if (catFood == null)
            {
                return;
            }
            // The given object becomes the cache itself, so later changes made here also alter the
            // caller's instance.
            catFoodCache = catFood;
            RecoverWatchAdCount();
            SyncStorage();
        }
        
        private bool CanRecoverOwnedWatchAdCount()
        {
            return catFoodCache.ownedWatchAdCount >= GameConfig.WatchCatFoodAdReward.Length
                   && catFoodCache.ownedWatchAdCount - 1 < GameConfig.WatchCatFoodAdReward.Length;
        }
        
        [Init]
        public void Init()
        {
            catFoodCache = LoadAndRefreshIfNeed();
            RecoverWatchAdCount();
        }
        
        /// <summary>
        /// Returns the stored record, or a fresh default if none exists. A record last refreshed
        /// before today's start gets a full stock and a zero view count, while its
        /// lastRecoverTimestamp is left as it was. Every loaded record is saved, whether refreshed
        /// or not.
        /// </summary>
        private CatFood LoadAndRefreshIfNeed()
        {
            var catFood = ServiceDataUtil.Get<CatFood>("CatFood");
            if (catFood == null)
            {
                return CreateAndSaveDefaultCatFood();
            }

            if (catFood.lastRefreshTimestamp < TimeUtil.GetTodayMinTimestamp())
            {
                catFood.ownedWatchAdCount = GameConfig.WatchCatFoodAdReward.Length;
                catFood.watchAdCount = 0;
                catFood.lastRefreshTimestamp = TimeUtil.GetTimeStampNow();
                Debug.LogFormat("Refresh daily ownedWatchAdCount = {0} and watchAdCount = {1}", 
                    catFood.ownedWatchAdCount, catFood.watchAdCount);
            }
            ServiceDataUtil.Save("CatFood", catFood);
            return catFood;
        }

        /// <summary>
        /// Adds one view per whole recovery interval since lastRecoverTimestamp and moves that
        /// timestamp forward by exactly those intervals, so leftover time carries over. With an
        /// interval of 600 and 1500 elapsed, two views are added, the timestamp moves by 1200, and
        /// 300 counts toward the next view. The stock is then capped at the reward table's length.
        /// </summary>
        private void RecoverWatchAdCount()
        {
            // A missing or zero timestamp only starts the clock; nothing is recovered, and the new
            // value is not saved until the next write.
            if (catFoodCache.lastRecoverTimestamp <= 0)
            {
                Debug.LogWarningFormat("LastRecoverTimestamp = {0} <= 0", catFoodCache.lastRecoverTimestamp);
                catFoodCache.lastRecoverTimestamp = TimeUtil.GetTimeStampNow();
                return;
            }

            long curTimestamp = TimeUtil.GetTimeStampNow();
            long diffTime = curTimestamp - catFoodCache.lastRecoverTimestamp;
            int recoverCount = (int)(diffTime / GameConfig.WatchCatFoodAdRecoveryTime);

            if (recoverCount <= 0)
            {
                Debug.LogWarningFormat("Recover count = {0} <= 0", recoverCount);
                return;
            }

            catFoodCache.ownedWatchAdCount += recoverCount;
            catFoodCache.lastRecoverTimestamp += recoverCount * GameConfig.WatchCatFoodAdRecoveryTime;
            // If the addition leaves a non-positive stock or a negative timestamp, the values stay
            // changed in memory but are neither capped nor saved here.
            if (catFoodCache.ownedWatchAdCount <= 0 || catFoodCache.lastRecoverTimestamp < 0)
            {
                Debug.LogWarningFormat("OwnedWatchAdCount = {0} or lastRecoverTimestamp ={1} <= 0",
                    catFoodCache.ownedWatchAdCount, catFoodCache.lastRecoverTimestamp);
                return;
            }

            if (catFoodCache.ownedWatchAdCount > GameConfig.WatchCatFoodAdReward.Length)
            {
                catFoodCache.ownedWatchAdCount = GameConfig.WatchCatFoodAdReward.Length;
            }
            // Reached only when at least one view was recovered, so calls that recover nothing do
            // not touch storage.
            SyncStorage();
        }


        /// <summary>
        /// Starts with a full stock and both clocks at now, and also installs the record as the
        /// cache, so it can reset the service as well as seed it.
        /// </summary>
        public CatFood CreateAndSaveDefaultCatFood()
        {
            Debug.Log("------创建CreateAndSaveDefaultCatFood");
            CatFood catFood = new CatFood
            {
                watchAdCount = 0,
                ownedWatchAdCount = GameConfig.WatchCatFoodAdReward.Length,
                lastRecoverTimestamp = TimeUtil.GetTimeStampNow(),
                lastRefreshTimestamp = TimeUtil.GetTimeStampNow(),
            };
            catFoodCache = catFood;
            ServiceDataUtil.Save("CatFood", catFood);
            return catFood;
        }
        
        private void SyncStorage()
        {
            ServiceDataUtil.Save("CatFood", catFoodCache);
        }
    }
}
