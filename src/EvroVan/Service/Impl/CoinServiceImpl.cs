/*
 * Tracks the player's daily allowance of ad views that pay out coins. One Coin record is cached
 * from Init and persisted under the "Coin" key. The allowance resets to the length of
 * GameConfig.WatchCoinAdReward when a new day is detected at load. Spent views recover one per
 * WatchCoinAdRecoveryTime, applied whenever Get or SaveCoin runs. AddWatchAdReward credits coins
 * through the user service and raises WatchAdEvent.onWatchAdCoinChange, and replacing or creating
 * the record raises BackupEvent.onCoinChange. Get and AddWatchAdReward expect Init to have run.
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
    public class CoinServiceImpl : IInnerCoinService
    {
        /// <summary>
        /// One lock for all instances; it guards Get and AddWatchAdReward but not SaveCoin.
        /// </summary>
        private static readonly object locker = new object();
        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;
        
        private Coin coinCache;

        public CoinServiceImpl()
        {

        }
        
        /// <summary>
        /// Applies pending recovery under the lock before handing out the live record.
        /// </summary>
        public Coin Get()
        {
            lock (locker)
            {
                RecoverWatchAdCount();
                return coinCache;
            }
        }

        public bool AddWatchAdReward()
        {
            lock (locker)
            {
                if (coinCache.ownedWatchAdCount <= 0)
                {
                    Debug.LogWarningFormat("User own watchAdCount = {0} is not enough", coinCache.ownedWatchAdCount);
                    return false;
                }

                // Holds only when the allowance is exactly full, restarting the recovery clock
                // from the first spend out of a full allowance.
                if (CanRecoverOwnedWatchAdCount())
                {
                    coinCache.lastRecoverTimestamp =  TimeUtil.GetTimeStampNow();
                }

                // Later views pay later table entries and hold at the last one: a four-entry table
                // with watchAdCount 6 pays entry 3.
                var rewardIndex = coinCache.watchAdCount > GameConfig.WatchCoinAdReward.Length - 1
                    ? GameConfig.WatchCoinAdReward.Length - 1
                    : coinCache.watchAdCount;
                userService.IncreaseCoin(GameConfig.WatchCoinAdReward[rewardIndex]);

                coinCache.ownedWatchAdCount--;
                coinCache.watchAdCount++;

                Debug.LogFormat("Add watchAd coin = {0}, currentOwnedWatchAdCount = {1}", 
                    GameConfig.WatchCoinAdReward[rewardIndex], coinCache.ownedWatchAdCount);
                
                WatchAdEvent.onWatchAdCoinChange.Invoke(coinCache);

                SyncStorage();
                return true;
            }
        }

        public void SaveCoin(Coin coin)
        {
            if (coin == null)
            {
                return;
            }
            // Stores the caller's object as the cache, then brings it up to date before saving and
            // announcing it.
            coinCache = coin;
            RecoverWatchAdCount();
            SyncStorage();
            
            BackupEvent.onCoinChange.Invoke(coin);
        }
        
        private bool CanRecoverOwnedWatchAdCount()
        {
            return coinCache.ownedWatchAdCount >= GameConfig.WatchCoinAdReward.Length
                   && coinCache.ownedWatchAdCount - 1 < GameConfig.WatchCoinAdReward.Length;
        }
        
        [Init]
        public void Init()
        {
            coinCache = LoadAndRefreshIfNeed();
            RecoverWatchAdCount();
        }
        
        private Coin LoadAndRefreshIfNeed()
        {
            var coin = ServiceDataUtil.Get<Coin>("Coin");
            if (coin == null)
            {
                return CreateAndSaveDefaultCoin();
            }

            // A record refreshed before today's start gets a full allowance and a zero view count,
            // with lastRecoverTimestamp untouched. The record is written back either way.
            if (coin.lastRefreshTimestamp < TimeUtil.GetTodayMinTimestamp())
            {
                coin.ownedWatchAdCount = GameConfig.WatchCoinAdReward.Length;
                coin.watchAdCount = 0;
                coin.lastRefreshTimestamp = TimeUtil.GetTimeStampNow();
                Debug.LogFormat("Refresh daily ownedWatchAdCount = {0} and watchAdCount = {1}",
                    coin.ownedWatchAdCount, coin.watchAdCount);
            }
            ServiceDataUtil.Save("Coin", coin);
            return coin;
        }

        /// <summary>
        /// Counts whole recovery intervals since lastRecoverTimestamp, adds that many views, and
        /// advances the timestamp by those intervals only, keeping the remainder. With an interval
        /// of 600 and 1300 elapsed, two views are added and 100 is left toward the next. The result
        /// is capped at the table length and saved only when something was recovered.
        /// </summary>
        private void RecoverWatchAdCount()
        {
            if (coinCache.lastRecoverTimestamp <= 0)
            {
                Debug.LogWarningFormat("LastRecoverTimestamp = {0} <= 0", coinCache.lastRecoverTimestamp);
                // An unset clock is just started here; the new timestamp reaches storage with the
                // next save.
                coinCache.lastRecoverTimestamp = TimeUtil.GetTimeStampNow();
                return;
            }

            long curTimestamp = TimeUtil.GetTimeStampNow();
            long diffTime = curTimestamp - coinCache.lastRecoverTimestamp;
            int recoverCount = (int)(diffTime / GameConfig.WatchCoinAdRecoveryTime);

            if (recoverCount <= 0)
            {
                Debug.LogWarningFormat("Recover count = {0} <= 0", recoverCount);
                return;
            }

            coinCache.ownedWatchAdCount += recoverCount;
            coinCache.lastRecoverTimestamp += recoverCount * GameConfig.WatchCoinAdRecoveryTime;
            // Returns without capping or saving if the sum leaves a non-positive allowance or a
            // negative timestamp.
            if (coinCache.ownedWatchAdCount <= 0 || coinCache.lastRecoverTimestamp < 0)
            {
                Debug.LogWarningFormat("OwnedWatchAdCount = {0} or lastRecoverTimestamp ={1} <= 0",
                   coinCache. ownedWatchAdCount, coinCache.lastRecoverTimestamp);
                return;
            }

            if (coinCache.ownedWatchAdCount > GameConfig.WatchCoinAdReward.Length)
            {
                coinCache.ownedWatchAdCount = GameConfig.WatchCoinAdReward.Length;
            }
            SyncStorage();
        }


        /// <summary>
        /// Creates a full allowance with both clocks at now; it also becomes the cache, so calling
        /// this resets the service state.
        /// </summary>
        public Coin CreateAndSaveDefaultCoin()
        {
            Coin coin = new Coin
            {
                watchAdCount = 0,
                ownedWatchAdCount = GameConfig.WatchCoinAdReward.Length,
                lastRecoverTimestamp = TimeUtil.GetTimeStampNow(),
                lastRefreshTimestamp = TimeUtil.GetTimeStampNow(),
            };
            coinCache = coin;
            ServiceDataUtil.Save("Coin", coin);
            
            BackupEvent.onCoinChange.Invoke(coin);
            return coin;
        }
        
        private void SyncStorage()
        {
            ServiceDataUtil.Save("Coin", coinCache);
        }
    }
}
