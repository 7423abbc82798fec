/*
 * Singleton that init must set up before GetInstance returns anything. init takes the design and
 * ownership services from Facade, stamps the current time, and groups song ids by design level.
 * ListNewestUnlockSongIds reports Star-type songs owned after the last check and moves the stamp
 * forward, so each song is reported once. ResetCheckTimestamp moves the stamp without reporting
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvinex.Util;
using static EvroVan.Common.Constant;
using EvroVan.Enumeration;
using EvroVan.Model;
using EvroVan.Service;

namespace EvroVan.Manager {
    /// <summary>
    /// 成就管理类,主要涉及到歌曲的检测
    /// </summary>
    public class AchievementManager {
        private static ISongDesignService _songDesignService;
        private static IItemOwnService _itemOwnService;
        private static AchievementManager _instance;

       private AchieveData _achieveData;
        public static AchievementManager GetInstance()
        {
            return _instance;
        }

        public static void init()
        {
            _songDesignService = Facade.SongDesignService;
            _itemOwnService = Facade.ItemOwnService;
            _instance = new AchievementManager();
            _instance._achieveData = new AchieveData {SongCheckTimestamp = TimeUtil.GetTimeStampNow()};
            _instance.LoadLevelStep();
        }

        /// <summary>
        /// 将歌曲数据按等级分组存储
        /// </summary>
        private void LoadLevelStep()
        {
            // Maps each level to the ids of its songs. Rebuilt from scratch each time.
            _achieveData.Levelstep=new Dictionary<int, List<int>>();
            var levelStep = _achieveData.Levelstep;
            _songDesignService.MapAll().Values.ToList().ForEach(delegate(SongDesign design)
            {
                if (!levelStep.ContainsKey(design.level))
                {
                    levelStep.Add(design.level,new List<int>());
                }
                levelStep[design.level].Add(design.songId);
            });
        }

        /// <summary>
        /// Sorts levels from high to low and returns the first one strictly below star. Example:
        /// levels 0, 5, 10 and star 10 give 5; a star at or below the lowest level gives 0.
        /// </summary>
        public int GetLevelByStar(int star)
        {
            var keys = _achieveData.Levelstep.Keys.ToList();
            keys.Sort((a,b)=>b-a);
            foreach (var key in keys)
            {
                if (star>key)
                {
                    return key;
                }
            }

            return 0;
        }

        /// <summary>
        /// 检测最新解锁的歌曲
        /// </summary>
        /// <returns></returns>
        public List<int> ListNewestUnlockSongIds()
        {
            var designDict = _songDesignService.MapAll();
            var newSongs = new List<int>();
            _itemOwnService.DictItemsByType(ItemType.Song).Values.ToList().ForEach(itemOwn =>
            {
                // Only songs whose ownership timestamp is after the last check and whose design
                // type is Star count.
                if(itemOwn.timestamp>_achieveData.SongCheckTimestamp&&designDict[itemOwn.itemId].type==SongDesignType.Star)
                    newSongs.Add(itemOwn.itemId);
            });
            // Moves the stamp forward so the same songs are not reported again.
            _achieveData.SongCheckTimestamp = TimeUtil.GetTimeStampNow();
            return newSongs;
        }

        public void ResetCheckTimestamp()
        {
            _instance._achieveData.SongCheckTimestamp= TimeUtil.GetTimeStampNow();
        }
    }

    public class AchieveData
    {
        //检查歌曲时间记录
        public long SongCheckTimestamp;

        public Dictionary<int,List<int>> Levelstep { get; set; }
    }
}
