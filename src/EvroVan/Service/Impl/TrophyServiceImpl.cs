/*
 * Keeps the player's trophy count and season in memory only, starting from the configured default
 * count with a seven-day season that begins at init. It maps trophy counts to rating levels and
 * localized titles through the parallel PkConfig rating tables.
 */
using Elvinex.BeanContainer;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroVan.Service.Impl
{
    [Service]
    public class TrophyServiceImpl : ITrophyService
    {
        [Autowired(Type = typeof(UserInfoServiceImpl))]
        private IUserInfoService userInfoService;

        private Trophy trophyCache;

        [Init]
        public void Init()
        {
            trophyCache = DefaultTrophy();
        }

        private static Trophy DefaultTrophy()
        {
            return new Trophy()
            {
                Count = PkConfig.DefaultCupRewards,
                CurrentSeason = new Season()
                {
                    startTime = TimeUtil.GetTimeStampNow(),
                    endTime = TimeUtil.GetTimeStampNow() + TimeUtil.millisecondsPerDay * 7, // 7 days
                }
            };
        }

        public bool Add(int diff)
        {
            // The total is clamped at zero and the method always returns true; unlike Save, it
            // raises no change event.
            trophyCache.Count += diff;
            if (trophyCache.Count < 0)
            {
                trophyCache.Count = 0;
            }

            return true;
        }

        public void Save(int cup)
        {
            // A negative count is stored as zero before listeners are told the new count.
            trophyCache.Count = cup < 0 ? 0 : cup;
            UserInfoEvent.onTrophyChange.Invoke(trophyCache.Count);
        }

        public Trophy Get()
        {
            if (trophyCache != null)
            {
                return trophyCache;
            }

            trophyCache = DefaultTrophy();
            return trophyCache;
        }

        public int GetTrophyByRank(int ranking)
        {
            // Ranking is 1-based: rank 1 reads WinCupRewards[0].
            return PkConfig.WinCupRewards[ranking - 1];
        }

        public string TitleNow()
        {
            return TitleByCup(trophyCache.Count);
        }

        public int LevelByCup(int trophy)
        {
            // Reads RatingRuleCups as ascending thresholds and returns the index i where
            // RatingRuleCups[i] <= trophy < RatingRuleCups[i+1]; once the loop reaches the last
            // index, that index is returned. Example: thresholds 0, 100, 300 give level 1 for 150
            // and level 2 for 500. An empty table returns -1.
            int cnt = PkConfig.RatingRuleCups.Length;
            int i = 0;
            int j = i + 1;
            while (i < cnt)
            {
                int first = PkConfig.RatingRuleCups[i];
                int second = j < cnt ? PkConfig.RatingRuleCups[j] : -1;

                if (second == -1)
                {
                    return i;
                }

                if (trophy >= first && trophy < second)
                {
                    return i;
                }

                i += 1;
                j += 1;
            }

            return i - 1;
        }

        public string TitleByCup(int trophy)
        {
            int level = LevelByCup(trophy);
            return Facade.LanguageService.GetBaseShowName(PkConfig.RatingRuleTitleNames[level]);
        }

        public List<RatingRule> ListRatingRules()
        {
            // Builds one rule per entry of RatingRuleCups and reads the same index from the coin,
            // cat-food and title tables, so those tables must be at least as long.
            return PkConfig.RatingRuleCups.Select((t,i) => new RatingRule()
            {
                trophy = t,
                catFood = PkConfig.RatingRuleCatFoods[i],
                coin = PkConfig.RatingRuleCoins[i],
                titleName = PkConfig.RatingRuleTitleNames[i]
            }).ToList();
        }
    }

    /// <summary>
    /// One row of the rating table, as produced by ListRatingRules.
    /// </summary>
    public class RatingRule
    {
        public int trophy;
        public int coin;
        public int catFood;
        public string titleName;
    }
}
