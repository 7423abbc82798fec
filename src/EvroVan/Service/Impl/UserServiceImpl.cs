/*
 * Owns the player's main save record (life, coin, star, cat food, lucky-ad count, theme, cat,
 * language, sound and timestamps) as one cached User. The whole record is written to storage after
 * each change. The Increase methods take a signed diff and refuse any change that would make the
 * balance negative. Otherwise they apply it under a shared static lock, raise the matching
 * UserEvent and save. Some changes reach other services: a life spend that first drops below the
 * initial amount resets the life service's recovery timestamp, and star gains trigger song unlock
 * checks and achievement events. Init loads the user or creates a default one, deciding whether
 * this is the day's first login before it refreshes the login timestamp.
 */
using System;
using Elvinex.BeanContainer;
using Elvinex.Util;
using UnityEngine;
using EvroVan.Service.Common;
using EvroVan.Model;
using EvroVan.Manager;
using EvroVan.ThirdPart;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Service.InnerInterface;


namespace EvroVan.Service.Impl
{
    [Service]
    public class UserServiceImpl : IInnerUserService
    {
        /// <summary>
        /// A static lock shared by all instances. It covers the check-and-update in the Increase
        /// methods and AddStar, but not the setters or SaveUser.
        /// </summary>
        private static readonly object locker = new object();

        private User userCache;

        /// <summary>
        /// Computed once at load and again in SaveUser, before lastLoginTimestamp is overwritten.
        /// It therefore stays true for the whole session after the timestamp is refreshed.
        /// </summary>
        private bool userDailyFirstLoginCache;

        [Autowired(Type = typeof(SongDesignServiceImpl))]
        private IInnerSongDesignService songDesignService;

        [Autowired(Type = typeof(LifeServiceImpl))]
        private IInnerLifeService lifeService;

        [Autowired(Type = typeof(LanguageServiceImpl))]
        private IInnerLanguageService languageService;

        public User Get()
        {
            return userCache;
        }

        public bool IncreaseLife(int diff)
        {
            lock (locker)
            {
                // For example, life 2 with diff -3 would give -1, so the call is refused and
                // nothing changes.
                if (diff + userCache.life < 0)
                {
                    Debug.LogWarning("体力不足");
                    return false;
                }

                // Resets only when this change crosses from at or above the initial amount to
                // below it. With an initial amount of 5, life 5 and diff -1 resets, while life 4
                // and diff -1 does not. Later spends below the cap therefore leave the timestamp
                // as it is.
                if (CanRecoverLife(diff))
                {
                    lifeService.ResetLastRecoverTimestamp();
                }

                Debug.LogFormat("Before IncreaseLife, life = {0}, diff = {1}", userCache.life, diff);
                userCache.life += diff;
                Debug.LogFormat("After IncreaseLife, life = {0}, diff = {1}", userCache.life, diff);
                UserEvent.onLifeChange.Invoke(new ChangeData(userCache.life, diff));
                SyncStorage();
                return true;
            }
        }

        private bool CanRecoverLife(int diff)
        {
            return userCache.life >= GameConfig.EnergyInitialAmount &&
                   userCache.life + diff < GameConfig.EnergyInitialAmount;
        }

        public bool IncreaseCoin(int diff)
        {
            lock (locker)
            {
                if (diff + userCache.coin < 0)
                {
                    Debug.LogWarning("金币不足");
                    return false;
                }

                Debug.LogFormat("Before IncreaseCoin, coin = {0}, diff = {1}", userCache.coin, diff);
                userCache.coin += diff;
                Debug.LogFormat("After IncreaseCoin, coin = {0}, diff = {1}", userCache.coin, diff);
                // Only gains are reported to analytics. Spending is not.
                if (diff > 0)
                {
                    AnalyticsManager.Instance.LogEarnVirtualCurrencyEvent("coin", diff);
                }

                UserEvent.onCoinChange.Invoke(new ChangeData(userCache.coin, diff));
                SyncStorage();
                return true;
            }
        }

        public bool IncreaseLuckyAdShowCount(int diff)
        {
            lock (locker)
            {
                if (diff + userCache.luckyAdShowCount < 0)
                {
                    Debug.LogWarning("广告展示次数不足");
                    return false;
                }

                Debug.LogFormat("Before IncreaseLuckyAdShowCount, luckyAdShowCount = {0}", userCache.luckyAdShowCount);
                userCache.luckyAdShowCount += diff;
                Debug.LogFormat("After IncreaseLuckyAdShowCount, luckyAdShowCount = {0}", userCache.luckyAdShowCount);
                SyncStorage();
                return true;
            }
        }

        public bool AddStar(int amount)
        {
            lock (locker)
            {
                // Rejects zero and negative amounts, so the star total can only grow.
                if (amount <= 0)
                {
                    Debug.LogWarningFormat("星数小于等于 0，amount = {0}，添加失败", amount);
                    return false;
                }

                Debug.LogFormat("Add star = {0}", amount);
                userCache.star += amount;
                // The unlock check receives the new total, not the amount just added.
                songDesignService.TryUnlockSongToItemOwn(userCache.star);
                UserEvent.onStarChange.Invoke(new ChangeData(userCache.star, amount));
                // 成就
                AchievementEvent.onAchievementValueChange.Invoke(new AchievementValueData().UserStarUp(userCache.star));
                SyncStorage();
                return true;
            }
        }

        public bool IncreaseCatFood(int diff)
        {
            lock (locker)
            {
                if (diff + userCache.catFood < 0)
                {
                    Debug.LogWarning("猫粮不足");
                    return false;
                }

                Debug.LogFormat("Before IncreaseCatFood, catFood = {0}, diff = {1}", userCache.catFood, diff);
                userCache.catFood += diff;
                Debug.LogFormat("After IncreaseCatFood, catFood = {0}, diff = {1}", userCache.catFood, diff);
                if (diff > 0)
                {
                    AnalyticsManager.Instance.LogEarnVirtualCurrencyEvent("catFood", diff);
                }

                UserEvent.onCatFoodChange.Invoke(new ChangeData(userCache.catFood, diff));
                SyncStorage();
                return true;
            }
        }

        /// <summary>
        /// Replaces the cache wholesale and recomputes the first-login flag from the incoming
        /// record's lastLoginTimestamp, without refreshing it. It then saves and raises the backup
        /// event.
        /// </summary>
        public void SaveUser(User user)
        {
            if (user == null)
            {
                return;
            }

            userCache = user;
            userDailyFirstLoginCache = user.lastLoginTimestamp < TimeUtil.GetTodayMinTimestamp();
            SyncStorage();
            BackupEvent.onUserChange.Invoke(user);
        }

        public bool SetThemeId(int themeId)
        {
            // The setters do no validation or locking. They store the value, save and return true.
            userCache.themeId = themeId;
            SyncStorage();
            return true;
        }

        public bool SetCatId(int catId)
        {
            userCache.catId = catId;
            SyncStorage();
            return true;
        }

        public bool SetLanguage(string language)
        {
            userCache.language = language;
            SyncStorage();
            // The language is saved before the language service's ProcessAll and the
            // OnLanguageChanged event run, in that order.
            languageService.ProcessAll();
            GameEvent.OnLanguageChanged.Invoke();
            return true;
        }

        public bool SetSoundOn(bool state)
        {
            userCache.soundOn = state;
            SyncStorage();
            return true;
        }

        public void UpdateLuckyAdShowCount(int luckyAdShowCount)
        {
            // Overwrites the count directly, with no lock and no negative check, unlike
            // IncreaseLuckyAdShowCount.
            userCache.luckyAdShowCount = luckyAdShowCount;
            SyncStorage();
        }

        public bool IsTodayFirstLogin()
        {
            return userDailyFirstLoginCache;
        }

        public bool IsNewUserFirstLogin()
        {
            // True only for a user created after the start of today on their first login today. A
            // default user from CreateAndSaveDefaultUser qualifies, since its createTimestamp is
            // now and the flag is set to true.
            return userCache.createTimestamp > TimeUtil.GetTodayMinTimestamp() && userDailyFirstLoginCache;
        }

        [Init(Order = ServiceInitOrderConstant.USER_SERVICE)]
        public void Init()
        {
            userCache = LoadAndRefreshLoginTimestamp();
        }

        private User LoadAndRefreshLoginTimestamp()
        {
            User user = ServiceDataUtil.Get<User>(StorageKey.USER);
            if (user == null)
            {
                userDailyFirstLoginCache = true;
                return CreateAndSaveDefaultUser();
            }

            // Order matters here: the flag must be computed from the stored login time before that
            // time is overwritten with now.
            userDailyFirstLoginCache = user.lastLoginTimestamp < TimeUtil.GetTodayMinTimestamp();
            user.lastLoginTimestamp = TimeUtil.GetTimeStampNow();
            UpdateOldUserCreateTimestamp(user);
            ServiceDataUtil.Save(StorageKey.USER, user);
            return user;
        }

        /// <summary>
        /// Sets userCache and raises the backup event itself, but does not set the first-login
        /// flag. That flag is set by the caller in LoadAndRefreshLoginTimestamp.
        /// </summary>
        public User CreateAndSaveDefaultUser()
        {
            var user = new User
            {
                life = GameConfig.EnergyInitialAmount,
                coin = GameConfig.CoinInitialAmount,
                star = 0,
                themeId = GameConfig.DefaultUseTheme,
                catId = GameConfig.DefaultUseCat,
                language = LocalLanguageUtil.currentLanguage,
                soundOn = true,
                luckyAdShowCount = 0,
                createTimestamp = TimeUtil.GetTimeStampNow(),
                lastLoginTimestamp = TimeUtil.GetTimeStampNow(),
                catFood = 0
            };
            userCache = user;
            ServiceDataUtil.Save(StorageKey.USER, user);
            BackupEvent.onUserChange.Invoke(user);
            return user;
        }

        private void UpdateOldUserCreateTimestamp(User user)
        {
            // A record with no positive createTimestamp gets the start of yesterday. It is then
            // earlier than today's start, so IsNewUserFirstLogin returns false for it.
            if (user.createTimestamp <= 0)
            {
                user.createTimestamp = TimeUtil.GetDayMinTimestampByOffsetDay(-1);
            }
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save(StorageKey.USER, userCache);
        }
    }
}
