/*
 * Runs the ad-driven rewards: cat food from gift boxes, coin rewards after game over with a
 * counter that decides when the lucky ad is offered, and a weighted lottery that hands out cat
 * pieces. Init loads the stored Advertisement state and the gift-box config list, and it must run
 * before any lottery call. OpenGiftBoxAndObtainReward builds the eligible reward list from the
 * config, draws from it by weight and grants the pieces. It may also pick a bonus extra reward,
 * driven by a persisted miss counter that is saved after every opening. The extra reward is only
 * described to the caller and is granted later through ObtainGiftBoxExtraReward.
 */
using System;
using System.Collections.Generic;
using Elvinex.BeanContainer;
using Elvinex.Util;
using EvroVan.DTO;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using EvroVan.VO;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class AdvertisementServiceImpl: IInnerAdvertisementService
    {
        /// <summary>
        /// Static, so every instance of this class shares one lock. It serializes coin grants and
        /// the openings that change advertisementCache, but it does not exclude locks held by other
        /// services.
        /// </summary>
        private static readonly object locker = new object();
        
        /// <summary>
        /// In-memory copy of the stored Advertisement record, set in Init.
        /// OpenGiftBoxAndObtainReward changes its counters and SyncStorage writes them back.
        /// </summary>
        private Advertisement advertisementCache;
        /// <summary>
        /// Loaded once in Init and never changed afterwards. GetGiftBoxRewardList copies the
        /// entries it keeps into a new list, so the RemoveAll during an opening leaves this cache
        /// intact.
        /// </summary>
        private List<GiftBoxRewardConfigDTO> giftBoxRewardConfigListCache;

        [Autowired(Type = typeof(CatServiceImpl))]
        private IInnerCatService catService;
        
        [Autowired(Type = typeof(ItemOwnServiceImpl))]
        private IInnerItemOwnService itemOwnService;

        [Autowired(Type = typeof(UserServiceImpl))]
        private IInnerUserService userService;

        #region GiftBoxService

        /// <summary>
        /// Grants cat food in proportion to the boxes opened; for example 3 boxes give 3 *
        /// GiftRewardGetCatFoodNum.
        /// </summary>
        public bool GetGiftBoxCatFood(int boxCount)
        {
            // A zero or negative count is rejected before any cat food is added.
            if (boxCount <= 0)
            {
                Debug.LogWarningFormat("GetGiftBoxCatFood boxCount = {0} error", boxCount);
                return false;
            }

            userService.IncreaseCatFood(boxCount * GameConfig.GiftRewardGetCatFoodNum);
            return true;
        }

        /// <summary>
        /// Grants a fixed amount and reports success without checking the result of IncreaseCoin's
        /// sibling call.
        /// </summary>
        public bool GetAdvertisementRewardCatFood()
        {
            userService.IncreaseCatFood(GameConfig.GiftRewardSeeAdGetCatFoodNum);
            return true;
        }

        #endregion

        #region GameOverService

        /// <summary>
        /// Call once per game over. The counter is incremented and then read back, so with
        /// GameOverLuckyAdCount = 3 the calls return false, false, true, and the cycle then starts
        /// again.
        /// </summary>
        public bool IsShowLuckyAd()
        {
            userService.IncreaseLuckyAdShowCount(1);
            int luckyAdShowCountNow = userService.Get().luckyAdShowCount;
            if (ReachLuckyAdShowCount(luckyAdShowCountNow))
            {
                // Resetting the counter here starts the next countdown from zero.
                userService.UpdateLuckyAdShowCount(0);
                return true;
            }

            return false;
        }
        
        private bool ReachLuckyAdShowCount(int luckyAdShowCount)
        {
            return luckyAdShowCount >= GameConfig.GameOverLuckyAdCount;
        }

        /// <summary>
        /// Resets the lucky-ad countdown, then returns the coins granted, or 0 when IncreaseCoin
        /// reports failure.
        /// </summary>
        public int ObtainLuckyAdReward()
        {
            lock(locker)
            {
                userService.UpdateLuckyAdShowCount(0);
                return userService.IncreaseCoin(GameConfig.GameOverLuckyAdReward) ? GameConfig.GameOverLuckyAdReward : 0;
            }
        }

        /// <summary>
        /// Grants the centre-ad reward and also resets the lucky-ad counter, so watching this ad
        /// restarts the lucky-ad countdown too.
        /// </summary>
        public int ObtainSettleAdReward()
        {
            lock (locker)
            {
                userService.UpdateLuckyAdShowCount(0);
                return userService.IncreaseCoin(GameConfig.GameOverCenterAdReward) ? GameConfig.GameOverCenterAdReward : 0;
            }
        }
        #endregion

        #region LotteryDrawService

        /// <summary>
        /// Counts distinct cat ids among the currently eligible configs; configs with ids 1, 1 and
        /// 2 give 2.
        /// </summary>
        public int GetGiftBoxRewardCount()
        {
            List<GiftBoxRewardConfigDTO> boxRewardConfigList = GetGiftBoxRewardList();
            List<int> catIdList = new List<int>();
            foreach (var config in boxRewardConfigList)
            {
                if (catIdList.Contains(config.id))
                {
                    continue;
                }
                
                catIdList.Add(config.id);
            }

            return catIdList.Count;
        }

        /// <summary>
        /// Draws up to boxCount weighted rewards and grants each one immediately. It then decides
        /// on an extra reward and updates the persisted miss counter. The whole sequence runs under
        /// the lock, so concurrent openings cannot interleave their counter updates.
        /// </summary>
        public OpenGiftBoxResult OpenGiftBoxAndObtainReward(int boxCount)
        {
            lock (locker)
            {
                List<GiftBoxRewardConfigDTO> boxRewardList = GetGiftBoxRewardList();
                // An empty eligible list or a non-positive count returns an empty, non-null reward
                // list, and the counter and storage are left untouched.
                if (boxRewardList.Count == 0 || boxCount <= 0)
                {
                    // defend
                    return new OpenGiftBoxResult() { obtainRewardList = new List<GiftBoxRewardVO>(0) };
                }

                // ensure not out of range
                boxCount = boxCount > boxRewardList.Count ? boxRewardList.Count : boxCount;

                // boxCount has been clamped to the eligible count, so 5 boxes with 3 eligible
                // rewards give at most 3 draws.
                OpenGiftBoxResult result = new OpenGiftBoxResult()
                {
                    obtainRewardList = new List<GiftBoxRewardVO>(boxCount)
                };

                // Weights line up with boxRewardList by index, so the two lists must be rebuilt
                // together whenever the reward list shrinks.
                List<int> weightList = GetWeightListFromBoxRewardList(boxRewardList);
                // random
                for (int i = 0; i < boxCount; i++)
                {
                    GiftBoxRewardVO rewardVo = RandomRewardAndObtain(boxRewardList, weightList);
                    result.obtainRewardList.Add(rewardVo);
                    
                    // Once a draw completes a cat, every config entry for that cat is removed and
                    // the weights are rebuilt, so later draws in this opening cannot hand out more
                    // of its pieces.
                    if (rewardVo.isEnoughToCompose)
                    {
                        // remove if enough to compose
                        boxRewardList.RemoveAll(b => b.id == rewardVo.catId);
                        weightList = GetWeightListFromBoxRewardList(boxRewardList);
                    }

                    // all reward obtained, skip
                    if (boxRewardList.Count == 0)
                    {
                        Debug.Log("All reward obtain, skip random reward");
                        break;
                    }
                }

                // obtain extra reward
                if (IsMustObtainExtraReward())
                { 
                    // A probability of 1 makes the extra draw certain as long as eligible rewards
                    // remain; LuckyDrawExtraReward returns null only when the list is empty.
                    result.extraReward = LuckyDrawExtraReward(result.obtainRewardList, boxRewardList, 1);
                    Debug.LogFormat("UnobtainExtraRewardCount = {0}, must obtain extra reward", advertisementCache.unobtainedExtraRewardCount);
                }
                else if (CanLuckyDrawExtraReward())
                {
                    Debug.LogFormat("UnobtainExtraRewardCount = {0}, lastObtainExtraRewardTimestamp = {1}, can draw extra reward", advertisementCache.unobtainedExtraRewardCount, advertisementCache.lastObtainExtraRewardTimestamp);
                    // On this path the extra reward appears only with probability
                    // AppearPieceProbability.
                    result.extraReward = LuckyDrawExtraReward(result.obtainRewardList, boxRewardList, GameConfig.AppearPieceProbability);
                }

                // Each opening without an extra reward adds one miss, and a hit resets the count
                // and stamps the time. For example, with AfterTimesAppearPiece = 5, the opening
                // after five misses takes the guaranteed branch.
                if (result.extraReward == null)
                {
                    advertisementCache.unobtainedExtraRewardCount++;
                }
                else
                {
                    advertisementCache.unobtainedExtraRewardCount = 0;
                    advertisementCache.lastObtainExtraRewardTimestamp = TimeUtil.GetTimeStampNow();
                }

                // Persists the counter changes made above before the result is returned.
                SyncStorage();
                return result;
            }
        }

        /// <summary>
        /// Picks an index by weight, grants those pieces at once and returns their description. An
        /// index outside the list gives null, and nothing is granted.
        /// </summary>
        private GiftBoxRewardVO RandomRewardAndObtain(List<GiftBoxRewardConfigDTO> boxRewardList, List<int> weightList)
        {
            // random 
            int rewardIndex = RandomUtil.GenerateInt(weightList);
            if (rewardIndex < 0 || rewardIndex >= boxRewardList.Count)
            {
                Debug.LogWarningFormat("RewardIndex = {0} out of range, boxRewardList.Count = {1}", rewardIndex, boxRewardList.Count);
                return null;
            }

            // obtain 
            GiftBoxRewardConfigDTO obtainReward = boxRewardList[rewardIndex];
            // The VO is built before the pieces are added, and its pieceOwnNum adds rewardNum
            // itself to report the total after the grant.
            GiftBoxRewardVO rewardVo = CreateGiftBoxRewardVo(obtainReward.id, obtainReward.rewardNum);
            ObtainGiftBoxReward(obtainReward.id, obtainReward.rewardNum);

            return rewardVo;
        }
        
        /// <summary>
        /// Reports owned pieces plus this reward against the cat's required piece count. For
        /// example, owning 4 pieces with a reward of 2 and a total of 6 gives 6 of 6, so
        /// isEnoughToCompose is true.
        /// </summary>
        private GiftBoxRewardVO CreateGiftBoxRewardVo(int rewardId, int rewardNum)
        {
            int ownPieceCount = itemOwnService.GetItemCountByItemIdAndType(rewardId, ItemType.CatPiece);
            
            GiftBoxRewardVO rewardVo = new GiftBoxRewardVO()
            {
                catId = rewardId,
                pieceOwnNum = ownPieceCount + rewardNum,
                pieceTotalNum = catService.GetCatById(rewardId).pieceCount,
                rewardNum = rewardNum
            };
            
            rewardVo.isEnoughToCompose = rewardVo.pieceOwnNum >= rewardVo.pieceTotalNum;
            return rewardVo;
        }

        /// <summary>
        /// Records lottery pieces as a free ItemOwn entry of type CatPiece, taken by LotteryDraw
        /// and stamped with the current time.
        /// </summary>
        private void ObtainGiftBoxReward(int itemId, int count)
        {
            ItemOwn itemOwn = new ItemOwn()
            {
                itemId = itemId,
                type = ItemType.CatPiece,
                count = count,
                takeType = ItemTakeType.LotteryDraw,
                price = 0,
                takeId = 0,
                timestamp = TimeUtil.GetTimeStampNow()
            };

            itemOwnService.Add(itemOwn);
        }
        
        /// <summary>
        /// A chance draw is allowed when no extra reward was ever obtained (the default timestamp
        /// is 0) or when the miss count has reached AfterSongsRestartPieceProbability.
        /// </summary>
        private bool CanLuckyDrawExtraReward()
        {
            // first time
            return advertisementCache.lastObtainExtraRewardTimestamp == 0 ||
                   advertisementCache.unobtainedExtraRewardCount >= GameConfig.AfterSongsRestartPieceProbability;
        }
        
        /// <summary>
        /// Guaranteed once the miss count reaches AfterTimesAppearPiece; this check runs before the
        /// chance check.
        /// </summary>
        private bool IsMustObtainExtraReward()
        {
            return advertisementCache.unobtainedExtraRewardCount >= GameConfig.AfterTimesAppearPiece;
        }

        /// <summary>
        /// Only builds a description of SpecialPieceCount pieces and adds nothing to the inventory.
        /// The roll fails when the random number in 0..1 exceeds the probability, so a probability
        /// of 1 always passes.
        /// </summary>
        private GiftBoxRewardVO LuckyDrawExtraReward(List<GiftBoxRewardVO> alreadyObtainRewardList, List<GiftBoxRewardConfigDTO> boxRewardList, float luckyDrawProbability)
        {
            if (boxRewardList.Count == 0)
            {
                // no more reward can obtain
                return null;
            }
            
            float luckyNumber = RandomUtil.GenerateFloat(0, 1);
            if (luckyNumber > luckyDrawProbability)
            {
                return null;
            }

            int randomRewardId = GetUnobtainedRewardId(alreadyObtainRewardList, boxRewardList);
            return CreateGiftBoxRewardVo(randomRewardId, GameConfig.SpecialPieceCount);
        }

        /// <summary>
        /// Prefers a cat drawn in this opening that is still short of pieces. A cat drawn twice
        /// appears twice in the filtered list, which doubles its chance of being picked.
        /// </summary>
        private int GetUnobtainedRewardId(List<GiftBoxRewardVO> alreadyObtainRewardList, List<GiftBoxRewardConfigDTO> boxRewardList)
        {
            // choose between obtained rewards not yet enough to compose
            List<GiftBoxRewardVO> alreadyObtainNotEnoughRewardList = alreadyObtainRewardList.FindAll(r => !r.isEnoughToCompose);
            int randomRewardIndex;
            if (alreadyObtainNotEnoughRewardList.Count > 0)
            {
                randomRewardIndex = RandomUtil.GenerateInt(0, alreadyObtainNotEnoughRewardList.Count - 1);
                return alreadyObtainNotEnoughRewardList[randomRewardIndex].catId;
            }
            
            // choose between unobtained reward
            List<int> weightList = GetWeightListFromBoxRewardList(boxRewardList);
            randomRewardIndex = RandomUtil.GenerateInt(weightList);
            return boxRewardList[randomRewardIndex].id;
        }

        /// <summary>
        /// Grants SpecialPieceCount pieces for whatever catId the caller passes and always returns
        /// true.
        /// </summary>
        public bool ObtainGiftBoxExtraReward(int catId)
        {
            lock (locker)
            {
                ObtainGiftBoxReward(catId, GameConfig.SpecialPieceCount);
                return true;
            }
        }

        /// <summary>
        /// Rebuilt from the cache on each call. It drops cats the user already owns whole and
        /// configs whose needStar exceeds the user's star; for example, a user with 10 stars skips
        /// a config that needs 12.
        /// </summary>
        private List<GiftBoxRewardConfigDTO> GetGiftBoxRewardList()
        {
            int userStar = userService.Get().star;
            List<GiftBoxRewardConfigDTO> list = new List<GiftBoxRewardConfigDTO>();
            foreach (var giftBoxConfig in giftBoxRewardConfigListCache) 
            {
                if (itemOwnService.IsItemOwned(giftBoxConfig.id, ItemType.Cat))
                {
                    continue;
                }

                if (UnreachedGiftBoxConfigStar(userStar, giftBoxConfig.needStar))
                {
                    continue;
                }

                list.Add(giftBoxConfig);
            }

            return list;
        }

        /// <summary>
        /// Copies each config's weight in list order, so index i of the result matches index i of
        /// boxRewardList.
        /// </summary>
        private List<int> GetWeightListFromBoxRewardList(List<GiftBoxRewardConfigDTO> boxRewardList)
        {
            List<int> list = new List<int>(boxRewardList.Count);
            foreach (var boxReward in boxRewardList)
            {
                list.Add(boxReward.weight);
            }

            return list;
        }
        
        private bool UnreachedGiftBoxConfigStar(int userStar, int boxConfigStar)
        {
            return userStar < boxConfigStar;
        }
        
        #endregion
        
        #region Common
        
        /// <summary>
        /// Uses the stored Advertisement when one exists; otherwise it creates and saves one with
        /// zero counters, so the first opening sees timestamp 0 and qualifies for a chance draw.
        /// </summary>
        [Init]
        public void Init()
        {
            advertisementCache =
                ServiceDataUtil.Get<Advertisement>(StorageKey.ADVERTISEMENT) ??
                CreateAndSaveDefaultAdvertisement();
            giftBoxRewardConfigListCache = LoadGameEndGiftBoxConfigList();
        }
        
        private Advertisement CreateAndSaveDefaultAdvertisement()
        {
            Advertisement advertisement = new Advertisement()
            {
                unobtainedExtraRewardCount = 0,
                lastObtainExtraRewardTimestamp = 0
            };
            
            ServiceDataUtil.Save(StorageKey.ADVERTISEMENT, advertisement);
            return advertisement;
        }
        
        private List<GiftBoxRewardConfigDTO> LoadGameEndGiftBoxConfigList()
        {
            Debug.Log("Load GameEndGiftBoxConfig data");
            return JsonManager.Load<List<GiftBoxRewardConfigDTO>>(ConfigResourceName.GameEndGiftBox);
        }
        
        /// <summary>
        /// Writes the whole cached record back under the ADVERTISEMENT key.
        /// </summary>
        private void SyncStorage()
        {
            ServiceDataUtil.Save(StorageKey.ADVERTISEMENT, advertisementCache);
        }
        
        #endregion
    }
}
