/*
 * Works out the time-based recovery of the player's life (energy), whose value is stored by the
 * user service. This service persists a Life record under the "Life" storage key holding the last
 * recovery timestamp and the ad-watch fields. CheckNeedLifeRecover grants one point for each full
 * EnergyRecoverTime that has passed, capped at MaxEnergy. LifeRecoverOnce grants a single point
 * and restarts the timer. Init loads or creates the record, and each change saves it.
 */
using System;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class LifeServiceImpl : IInnerLifeService, ILifeService
    {
        private const string StorageName = "Life";

        private static readonly object locker = new object();

        private Life lifeCache;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;

        public Life Get()
        {
            return lifeCache;
        }

        /// <summary>
        /// 随时间往后 检查生命值是否需要自动回复，需要则自动回复
        /// </summary>
        /// <returns>true 代表 发生自动回复. false 代表 无自动回复</returns>
        public bool CheckNeedLifeRecover()
        {
            // 用户上次保存数据时的 生命值
            int lastValue = userService.Get().life;
            // 全满
            if (lastValue >= GameConfig.MaxEnergy)
            {
                return false;
            }

            // The gap is the most that can be restored, so recovery never goes past MaxEnergy.
            int gapValue = GameConfig.MaxEnergy - lastValue;
            // 时间差
            long duration = TimeUtil.GetTimeStampNow() - lifeCache.lastRecoverTimestamp;
            // 判定生命值增加
            var increaseValue = (int) duration / GameConfig.EnergyRecoverTime;

            // 自动恢复: the timestamp moves on by the whole intervals recovered, so a part interval left over counts toward the next
            if (increaseValue > 0)
            {
                // Continuing the example, the timestamp moves on by 600, leaving 150 toward the
                // next point.
                lifeCache.lastRecoverTimestamp += increaseValue * GameConfig.EnergyRecoverTime;
            }

            // The record is saved even when no full interval has passed and the timestamp is
            // unchanged.
            SyncStorage();

            // The increase is capped at the gap: with life 3, MaxEnergy 5 and 4 intervals passed,
            // only 2 is added. When no interval has passed, 0 is passed and the result is whatever
            // IncreaseLife returns.
            return userService.IncreaseLife(increaseValue >= gapValue ? gapValue : increaseValue);
        }

        /// <summary>
        /// 随时间往后 检查一次生命值是否需要自动回复，需要则自动回复，按照连续恢复顺序
        /// </summary>
        /// <returns>true 代表 发生自动恢复. false 代表 无自动恢复</returns>
        public bool LifeRecoverOnce()
        {
            // 用户上次保存数据时的 生命值
            if (userService.Get().life < GameConfig.MaxEnergy)
            {
                // The result of IncreaseLife is ignored, so this returns true whenever life was
                // below the maximum.
                userService.IncreaseLife(1);
                // Resetting to now drops any time already built up toward the next point.
                lifeCache.lastRecoverTimestamp = TimeUtil.GetTimeStampNow();
                SyncStorage();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取生命最后一次回复的时间戳
        /// </summary>
        public long GetLastRecoverTimestamp()
        {
            return lifeCache.lastRecoverTimestamp;
        }

        public bool AddWatchAdLife()
        {
            lock (locker)
            {
                // Only this method takes the lock. It adds WatchEnergyAdRecover with no cap check
                // here and leaves the ad count and date fields unchanged.
                userService.IncreaseLife(GameConfig.WatchEnergyAdRecover);
                return true;
            }
        }

        /// <summary>
        /// 备份数据，同步到存储
        /// </summary>
        public void SaveLife(Life life)
        {
            if (life == null)
            {
                return;
            }

            // The given record replaces the cache and recovery runs against its timestamp at once,
            // so time passed since that timestamp is credited before saving.
            lifeCache = life;
            CheckNeedLifeRecover();
            SyncStorage();
        }

        /// <summary>
        /// 重置 生命值恢复的时间戳
        /// </summary>
        public void ResetLastRecoverTimestamp()
        {
            lifeCache.lastRecoverTimestamp = TimeUtil.GetTimeStampNow();
            SyncStorage();
        }

        [Init]
        public void Init()
        {
            // A null result means no record has been saved yet, so a default one is created and
            // saved.
            lifeCache = ServiceDataUtil.Get<Life>(StorageName);
            if (lifeCache == null)
            {
                lifeCache = CreateAndSaveDefaultLife();
            }
        }

        public Life CreateAndSaveDefaultLife()
        {
            // A new record starts the recovery timer at the current time with no ads watched.
            var life = new Life
            {
                lastRecoverTimestamp = TimeUtil.GetTimeStampNow(),
                watchAdCount = 0,
                watchAdDate = string.Empty
            };
            lifeCache = life;
            ServiceDataUtil.Save(StorageName, life);
            return life;
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save(StorageName, lifeCache);
        }
    }
}
