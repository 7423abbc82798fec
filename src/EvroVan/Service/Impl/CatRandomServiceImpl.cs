/*
 * Decides when a not-yet-owned cat may be offered to the player. One CatRandom record is cached
 * from Init and persisted under the "CatRandom" key. TriggerCatRandom reads the owned cats and the
 * cat list from the cat service and the player's star count from the user service. It replaces the
 * record only when a new cat is drawn, and a trigger stays active for
 * GameConfig.CatRandomWindowDuration after lastTriggerTimestamp.
 */
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using Elvinex.BeanContainer;
using Elvinex.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class CatRandomServiceImpl : IInnerCatRandomService
    {
        [Autowired(Type = typeof(CatServiceImpl))]
        IInnerCatService catService;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;

        private CatRandom catRandomCache;


        public CatRandomServiceImpl()
        {

        }

        public CatRandom Get()
        {
            return catRandomCache;
        }
        /// <summary>
        /// Returns true both when a new cat is drawn and when the previous window is still open;
        /// false means no cat is available or the roll missed. With lastTriggerTimestamp 1000 and a
        /// duration of 300, any call before 1300 returns true without rolling.
        /// </summary>
        public bool TriggerCatRandom()
        {
            long currentTimeStamp = TimeUtil.GetTimeStampNow();
            long endTimestamp = catRandomCache.lastTriggerTimestamp + GameConfig.CatRandomWindowDuration;
            Debug.Log("currentTimeStamp" + currentTimeStamp);
            Debug.Log("endTimestamp" + endTimestamp);
            Debug.Log(currentTimeStamp < endTimestamp);
            if (currentTimeStamp < endTimestamp)
            {
                Debug.Log("上一个触发随机猫咪的还没结束");
                return true;
            }


            Dictionary<int, Cat> currentOwnCatDictionary = catService.GetUserOwnCatDictionary();

            // Compares counts only, so it treats the player as owning everything whenever the
            // owned count equals the catalogue count.
            if (currentOwnCatDictionary.Count == catService.ListCats().Count)
            {
                Debug.Log("用户已经拥有所有的猫咪了，不能再触发");
                return false;
            }

            List<Cat> randomCatList = new List<Cat>();
            foreach (var cat in catService.ListCats())
            {
                Debug.Log(cat.id);
                // Candidates are cats the player lacks whose triggerStar is at or below the
                // player's current star count.
                if (!currentOwnCatDictionary.ContainsKey(cat.id) && userService.Get().star >= cat.triggerStar)
                {
                    Debug.Log("添加猫咪到待随机列表：" + cat.id);
                    randomCatList.Add(cat);
                }
            }

            if (randomCatList.Count == 0)
            {
                Debug.Log("未达到解锁要求触发猫咪");
                return false;
            }


            float probability = RandomUtil.GenerateFloat(0, 1);

            // The roll passes when it is at most CatRandomWindowProbability: with a configured
            // 0.3, a roll of 0.25 passes and 0.31 fails.
            if (probability > GameConfig.CatRandomWindowProbability)
            {
                Debug.Log("没有命中触发概率");
                return false;
            }

            // The bounds passed are the first and last candidate indices.
            int randomIndex = RandomUtil.GenerateInt(0, randomCatList.Count - 1);

            // A new record replaces the old one, so firstShow is not carried over and takes the
            // model's default.
            catRandomCache =  new CatRandom
            {
                lastTriggerTimestamp = TimeUtil.GetTimeStampNow(),
                triggerCat = randomCatList[randomIndex]
            };
            SyncStorage();

            Debug.Log("触发随机猫咪成功");

            return true;
        }

        public void SetFirstShowTrue()
        {
            catRandomCache.firstShow = true;
            SyncStorage();
        }


        /// <summary>
        /// Clears the trigger; with lastTriggerTimestamp at 0, the window check stops blocking a
        /// new draw once the current timestamp reaches the window duration.
        /// </summary>
        public void ResetCatRandomCache()
        {
            catRandomCache = CreateAndSaveDefaultCatRandom();
        }


        [Init]
        public void Init()
        {
            Debug.Log("=================================Catrandom init");
            catRandomCache = LoadAndRefresh();
        }


        private CatRandom LoadAndRefresh()
        {
            CatRandom catRandom = ServiceDataUtil.Get<CatRandom>("CatRandom");
            if (catRandom == null)
            {
                catRandom = CreateAndSaveDefaultCatRandom();
            }
            return catRandom;
        }

        private CatRandom CreateAndSaveDefaultCatRandom()
        {
            CatRandom catRandom = new CatRandom
            {
                lastTriggerTimestamp = 0,
                triggerCat = null,
                firstShow = false
            };
            ServiceDataUtil.Save("CatRandom", catRandom);
            return catRandom;
        }

        private void SyncStorage()
        {
            ServiceDataUtil.Save("CatRandom", catRandomCache);
        }

    }
}
