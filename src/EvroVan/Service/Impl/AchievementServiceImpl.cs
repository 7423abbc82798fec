/*
 * Tracks achievement progress and awards achievements when progress reaches their targets. Init
 * subscribes to value-change events, then loads the achievement config and the saved progress
 * summary and reached list, and derives the unreached subset from them. Each value-change event
 * overwrites the summary entry for its key, raises onProgressChange, checks that key's unreached
 * achievements, records those now reached, grants their rewards through rewardService, and saves
 * both the summary and the reached list. ListAllAchievement builds view objects from the same
 * caches. All caches are filled only in Init, so other methods assume Init has run.
 */
using System;
using System.Collections.Generic;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Service.Impl
{
    [Service]
    public class AchievementServiceImpl : IInnerAchievementService
    {
        [Autowired(Type = typeof(RewardServiceImpl))]
        private IInnerRewardService rewardService;
        
        /// <summary>
        /// This is the full achievement config, loaded once and not changed afterward.
        /// </summary>
        private List<Achievement> achievementListCache;
        /// <summary>
        /// This maps an achievement key to its current progress value; several achievements can
        /// share one key with different targets.
        /// </summary>
        private Dictionary<string, int> achievementSummaryDictCache;
        /// <summary>
        /// This lists the achievements the user has reached, with the time each was reached, and is
        /// saved as "UserAchievement".
        /// </summary>
        private List<UserAchievement> userAchievementListCache;
        private List<Achievement> unreachedAchievementListCache; //比achievementList 中少的只为了缓存起来快
        
        [Init]
        public void Init()
        {
            SubscribeEvent();
        
            achievementListCache = LoadAchievementList();
            // When the saved summary is missing or unreadable, a new one is built with every key
            // set to 0 and is saved at once.
            achievementSummaryDictCache = ServiceDataUtil.Get<Dictionary<string, int>>("AchievementSummary") ?? CreateAndSaveAchievementSummaryDict(achievementListCache);
            achievementListCache.ForEach(a => achievementSummaryDictCache.TryAdd(a.key, 0)); // keys the config gained since the summary was saved
            userAchievementListCache = ServiceDataUtil.Get<List<UserAchievement>>("UserAchievement") ?? new List<UserAchievement>();
            // This must run after the reached list is loaded, because it subtracts that list from
            // the config.
            unreachedAchievementListCache = LoadUnreachedAchievementList(achievementListCache, userAchievementListCache);
        }
        
        public List<AchievementVO> ListAllAchievement()
        {
            var achievementVOList = new List<AchievementVO>(achievementListCache.Count);
            foreach (var achievement in achievementListCache)
            {
                var achievementVO = new AchievementVO();
                ModelUtil.CopyProperties(achievement, ref achievementVO);
                // A linear Exists scan runs for each achievement, so the cost grows with the size
                // of config times the size of the reached list.
                achievementVO.state = userAchievementListCache.Exists(a => a.achievementId == achievement.id) ? AchievementState.Reach : AchievementState.Unreached;
                achievementVO.totalProgress = achievement.value;
                // Progress is capped at the target: a stored value of 15 with a target of 10 shows
                // 10. The indexer cannot miss here because Init added every config key to the
                // summary.
                achievementVO.currentProgress = achievementSummaryDictCache[achievement.key] > achievementVO.totalProgress ? achievementVO.totalProgress : achievementSummaryDictCache[achievement.key];
                achievementVOList.Add(achievementVO);
            }
            return achievementVOList;
        }
        #region 以下为私有方法


        private void SubscribeEvent()
        {
            AchievementEvent.onAchievementValueChange.AddListener(AddAchievementValue);
        }
        
        /// <summary>
        /// This method replaces the stored value instead of adding to it: stored 3 with an event
        /// value of 5 becomes 5, not 8. A lower value is also stored, but reached achievements stay
        /// reached because only the unreached list is checked.
        /// </summary>
        private void AddAchievementValue(AchievementValueData valueData)
        {
            if (valueData == null || !achievementSummaryDictCache.ContainsKey(valueData.Key))
            {
                Debug.LogWarning("ValueData = null or achievementSummary Key is not exist");
                return;
            }

            // When the value is unchanged, no event fires and nothing is saved.
            if (achievementSummaryDictCache[valueData.Key] == valueData.Value)
            {
                Debug.LogFormat("CurrentAchievementValue = {0} equalTo new value = {1}, skip add progress", achievementSummaryDictCache[valueData.Key], valueData.Value);
                return;
            }
            
            Debug.LogFormat("Update achievementValue, before value = {0}, new value = {1}", achievementSummaryDictCache[valueData.Key], valueData.Value);
            achievementSummaryDictCache[valueData.Key] = valueData.Value;
            AchievementEvent.onProgressChange.Invoke();
            
            
            CheckAndRefreshAchievement(valueData.Key);
            SyncStorage();
        }
        
        private void CheckAndRefreshAchievement(string key)
        {
            // FindAll returns a new list, so ObtainAchievementAndReward can remove entries from
            // the unreached cache while this loop runs.
            var achievementList = unreachedAchievementListCache.FindAll(a => a.key == key);
            foreach (var achievement in achievementList)
            {
                // Reaching the target exactly counts: a value of 10 reaches a target of 10.
                if (achievementSummaryDictCache[key] >= achievement.value)
                {
                    Debug.LogFormat("Reach achievementId = {0}, currentValue = {1}, requireValue = {2}", achievement.id, achievementSummaryDictCache[key], achievement.value);
                    ObtainAchievementAndReward(achievement);
                    // This fires once for each achievement reached by this update, so one value
                    // change can raise it several times.
                    AchievementEvent.onStateChange.Invoke();
                }
            }
        }

        private void ObtainAchievementAndReward(Achievement achievement)
        {
            // This guard keeps an achievement from being recorded or rewarded twice if it is still
            // in the unreached list.
            if (userAchievementListCache.Exists(a => a.achievementId == achievement.id))
            {
                Debug.LogWarningFormat("AchievementId = {0} already reach, don't add again", achievement.id);
                return;
            }
                
            var userAchievement = new UserAchievement() {achievementId = achievement.id, obtainTimestamp = TimeUtil.GetTimeStampNow()};
            userAchievementListCache.Add(userAchievement);
            // The achievement leaves the unreached cache so later updates to its key skip it.
            unreachedAchievementListCache.RemoveAll(a => a.id == achievement.id);
            
            rewardService.AddAchievementReward(achievement.rewards, achievement.id);
            
            // Saving here writes the reach right away; AddAchievementValue then saves again after
            // the loop.
            SyncStorage();
        }

        private List<Achievement> LoadAchievementList()
        {
            Debug.Log("Load Achievement data");
            return JsonManager.Load<List<Achievement>>(ConfigResourceName.Achievement);
        }

        private Dictionary<string, int> CreateAndSaveAchievementSummaryDict(List<Achievement> achievementList)
        {
            var dict = new Dictionary<string, int>(achievementList.Count);
            foreach (var achievement in achievementList)
            {
                // Duplicate keys in the config collapse into one entry starting at 0.
                dict[achievement.key] = 0;
            }
            
            ServiceDataUtil.Save("AchievementSummary", dict);
            return dict;
        }

        private List<Achievement> LoadUnreachedAchievementList(List<Achievement> allAchievementList, List<UserAchievement> userAchievementList)
        {
            // The config list is copied so removing reached achievements leaves
            // achievementListCache whole; for example, 5 configured achievements with 2 reached
            // leave 3.
            var list = new List<Achievement>(allAchievementList);
            foreach (var userAchievement in userAchievementList)
            {
                list.RemoveAll(a => a.id == userAchievement.achievementId);
            }
            return list;
        }

        private void SyncStorage()
        {
            // Only the mutable progress and reached list are saved; the unreached list is rebuilt
            // from them on each Init.
            ServiceDataUtil.Save("AchievementSummary", achievementSummaryDictCache);
            ServiceDataUtil.Save("UserAchievement", userAchievementListCache);
        }
        #endregion
    }
}
