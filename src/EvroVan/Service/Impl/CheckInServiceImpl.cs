/*
 * Runs the daily check-in, allowing at most one check-in per day and paying a coin reward from a
 * repeating table. Running and total counters live in one CheckIn record, cached at Init and saved
 * under the "CheckIn" key. The running count is reset only at load time, when a day has been
 * skipped. Replacing or creating the record raises BackupEvent.onCheckInChange, while a normal
 * check-in raises a user behavior event instead.
 */
using Elvinex.BeanContainer;
using System;
using System.Collections.Generic;
using Elvinex.Util;
using UnityEngine;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;

namespace EvroVan.Service.Impl
{
    [Service]
    public class CheckInServiceImpl : IInnerCheckInService
    {
        private static readonly object locker = new object();
        
        private CheckIn checkInCache;
        private List<int> checkInRewardListCache;
        
        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;
        
        public CheckInServiceImpl()
        {

        }

        public List<int> ListCheckInReward()
        {
            return  checkInRewardListCache;
        }
        
        public bool CheckIn()
        {
            lock (locker)
            {
                if (IsCheckIn())
                {
                    Debug.Log("用户今天已签到");
                    return false;
                }

                // Uses the total before it is incremented, so the very first check-in pays entry
                // 0.
                AddCheckInReward( checkInCache.totalCheckInCount);

                checkInCache.lastCheckInTimestamp =  TimeUtil.GetTimeStampNow();
                checkInCache.continueCheckInCount ++;
                checkInCache.totalCheckInCount++;

                // The event carries the new total, after the increment.
                UserBehaviorEvent.onBehaviorAction.Invoke(new BehaviorData().CheckIn(checkInCache.totalCheckInCount));
                SyncStorage();
                return true;
            }
        }
        
        public bool IsCheckIn()
        {
            var currentDayMinTimestamp = TimeUtil.GetTodayMinTimestamp();
            // Only a timestamp strictly later than today's start counts as checked in; a timestamp
            // of 0 never does.
            return checkInCache.lastCheckInTimestamp > currentDayMinTimestamp;
        }
        
        public CheckIn Get()
        {
            return checkInCache;
        }

        public void SaveCheckIn(CheckIn checkIn)
        {
            if (checkIn == null)
            {
                return;
            }
            checkInCache = checkIn;
            SyncStorage();
            
            BackupEvent.onCheckInChange.Invoke(checkIn);
        }

        [Init]
        public void Init()
        {
            checkInCache = LoadAndRefreshIfNeed();
            // Copies the configured reward table, so changes to this list do not touch
            // GameConfig.CheckInReward.
            checkInRewardListCache = new List<int>(GameConfig.CheckInReward);
        }
        
        private CheckIn LoadAndRefreshIfNeed()
        {
            CheckIn checkIn = ServiceDataUtil.Get<CheckIn>("CheckIn");
            if (checkIn == null)
            {
                return CreateAndSaveDefaultCheckIn();
            }

            // Resets the streak when the last check-in fell before yesterday's start, for example
            // two days ago. A never-used record (timestamp 0), or a streak already at 0, is left
            // alone and not resaved.
            if (IsStopContinueCheckIn(checkIn) && checkIn.continueCheckInCount != 0)
            {
                Debug.LogFormat("Refresh user continueCheckInCount, lastCheckInTimestamp = {0}", checkIn.lastCheckInTimestamp);
                checkIn.continueCheckInCount = 0;
                ServiceDataUtil.Save("CheckIn", checkIn);
            }
            return checkIn;
        }
        
        public CheckIn CreateAndSaveDefaultCheckIn()
        {
            CheckIn checkIn = new CheckIn
            {
                lastCheckInTimestamp = 0,
                continueCheckInCount = 0,
                totalCheckInCount = 0
            };

            checkInCache = checkIn;
            ServiceDataUtil.Save("CheckIn", checkIn);
            
            BackupEvent.onCheckInChange.Invoke(checkIn);
            return checkIn;
        }

        private void AddCheckInReward(int totalCheckInCount)
        {
            // Cycles through the table: with 7 rewards, a total of 9 pays entry 2. An empty table
            // makes the modulo throw DivideByZeroException.
            var rewardIndex = totalCheckInCount % checkInRewardListCache.Count ;
            Debug.LogFormat("Check In Success, Add coin = {0}, current checkInCount = {1}",
                checkInRewardListCache[rewardIndex], totalCheckInCount);
            userService.IncreaseCoin( checkInRewardListCache[rewardIndex]);
        }
        
        /// <summary>
        /// A check-in at any time yesterday keeps the streak; only one older than yesterday's start
        /// breaks it.
        /// </summary>
        private bool IsStopContinueCheckIn(CheckIn checkIn)
        {
            long yesterdayMinTimestamp = TimeUtil.GetDayMinTimestampByOffsetDay(-1);
            return checkIn.lastCheckInTimestamp < yesterdayMinTimestamp && checkIn.lastCheckInTimestamp != 0;
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save("CheckIn", checkInCache);
        }

    }
}
