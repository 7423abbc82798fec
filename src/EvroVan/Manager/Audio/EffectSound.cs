/*
 * Maps each game event that plays a sound effect to the id of its clip, so many events share an
 * id, such as 1 or 1001. Members with equal values are one value at runtime: a switch cannot list
 * two of them as separate cases, ToString may return any of the aliased names, and parsing any of
 * those names gives the same number. Ids 1001 to 1022 cover menus, rounds, scenes and matches, and
 * 2001 to 2004 are cat sounds whose order does not follow the cat numbers in their names.
 * BeachHomeSceneWaveSound is 1019 here and in BgSound, so a cast between them keeps it.
 */
namespace EvroVan.Manager.Audio
{
    /// <summary>
    /// 游戏用到的所有音效播报声音
    /// key对应音效id
    /// </summary>
    public enum EffectSound
    {
        /// <summary>
        /// 点击钢琴的声音效果
        /// </summary>
        CommonClickPianoSound = 1,
        /// <summary>
        /// Piano click played as the next note of the button-sound song
        /// </summary>
        CorrectNoteTone = CommonClickPianoSound,
        /// <summary>
        /// 首页点击开始游戏按钮
        /// </summary>
        HomeClickPlayBtn = 1,
        /// <summary>
        /// 首页点击底部按钮
        /// </summary>
        HomeClickBottomBtn = 1,
        /// <summary>
        /// 首页点击我最喜欢的猫
        /// </summary>
        HomeClickCat = 1001,
        /// <summary>
        /// 首页点击顶部栏
        /// </summary>
        HomeClickTopBar = 1001,
        /// <summary>
        /// 首页获得金币弹窗出现
        /// </summary>
        HomeGetCoinWindowComeOut = 1001,
        /// <summary>
        /// 首页获得体力弹窗出现
        /// </summary>
        HomeGetLifeWindowComeOut = 1001,
        /// <summary>
        /// 首页主题或音乐解锁
        /// </summary>
        HomeUnlockStarSong = 1007,
        /// <summary>
        /// 歌曲列表点击歌曲收藏按钮
        /// </summary>
        SongListClickFavouriteBtn = 1001,
        /// <summary>
        /// 歌曲列表标签页切换时 
        /// </summary>
        SongListSwitchPageTag = 1,
        /// <summary>
        /// 歌曲列表解锁星星歌曲时
        /// </summary>
        SongListUnlockCoinSong = 1012,
        /// <summary>
        /// 单人游戏点击开始按钮
        /// </summary>
        SingleGameStartBtn = 1001,
        /// <summary>
        /// Single-player countdown; id 1002 is used by no other member, so this name is the only
        /// one for that value.
        /// </summary>
        SingleGameCountDown = 1002,
        /// <summary>
        /// 单人游戏获得星星时
        /// </summary>
        SingleGameGetStar = 1005,
        /// <summary>
        /// 单人游戏获胜
        /// </summary>
        SingleGameWin = 1004,
        /// <summary>
        /// 单人游戏失败
        /// </summary>
        SingleGameLose = 1003,
        /// <summary>
        /// 单人游戏礼盒出现
        /// </summary>
        SingleGameGiftComeOut = 1012,
        /// <summary>
        /// 单人游戏礼盒奖励出现
        /// </summary>
        SingleGameGiftRewardComeOut = 1010,
        /// <summary>
        /// 单人游戏获得猫时
        /// </summary>
        SingleGameGetCat = 1007,
        /// <summary>
        /// 单人游戏结束页星星跳数时
        /// </summary>
        GameOverPageStarJump = 1005,
        /// <summary>
        /// 单人游戏看广告获得金币
        /// </summary>
        GameOverGetCoinByAd = 1011,
        /// <summary>
        /// 单人游戏点击退出
        /// </summary>
        GameOverBackBtnBeClick = 1001,
        /// <summary>
        /// 单人游戏游戏结束页等级条刻度滚动数据
        /// </summary>
        GameOverScoreRoll = 1009,
        /// <summary>
        /// glass land场景音效
        /// </summary>
        GlassLandPlaySceneEnvSound = 1013,
        /// <summary>
        /// fall场景音效
        /// </summary>
        FallPlaySceneEnvSound = 1014,
        /// <summary>
        /// beach场景音效
        /// </summary>
        BeachPlaySceneEnvSound = 1015,
        /// <summary>
        /// night场景音效
        /// </summary>
        NightPlaySceneEnvSound = 1016,
        /// <summary>
        /// playground场景音效
        /// </summary>
        PlayGroundPlaySceneEnvSound = 1017,
        /// <summary>
        /// rain场景音效
        /// </summary>
        RainPlaySceneEnvSound = 1018,
        /// <summary>
        /// 海浪音效
        /// </summary>
        BeachHomeSceneWaveSound = 1019,
        /// <summary>
        /// 海鸥鸟声
        /// </summary>
        BeachHomeSceneSeaGull = 1020,
        /// <summary>
        /// Cat204 Charlie 音效
        /// </summary>
        Cat204CharlieSound = 2001,

        /// <summary>
        /// Cat201 Bella 音效
        /// </summary>
        Cat201BellaSound = 2002,

        /// <summary>
        /// Cat202 Coco 音效
        /// </summary>
        Cat202CocoSound = 2003,

        /// <summary>
        /// Cat203 Daisy 音效
        /// </summary>
        Cat203DaisySound = 2004,
        
        /// <summary>
        /// pk对方死亡声音
        /// </summary>
        PkOtherPlayerDie = 1021,
        
        /// <summary>
        /// pk取得第一名或第二名
        /// </summary>
        PkGet1StOr2Rd = 1022
       
    }
}
