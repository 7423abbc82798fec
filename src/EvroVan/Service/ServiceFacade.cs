/*
 * A container-managed component with one public property per service interface. Each property is
 * filled with the concrete class named in its Autowired attribute. Callers such as the cat windows
 * read services from this object (through Common.Constant.Facade) rather than building them.
 */
using Elvinex.BeanContainer;
using EvroVan.Service.Impl;

namespace EvroVan.Service
{
    // 负责实现业务组件之间的交互
    // Service之间忌交叉调用
    // Handler和Service之间的调用，必须通过Facade
    [Component]
    public class ServiceFacade
    {
        /// <summary>
        /// The Type argument decides which concrete class is injected, while callers only see the
        /// interface. Swapping an implementation therefore means changing this argument, not the
        /// call sites.
        /// </summary>
        [Autowired(Type = typeof(AchievementServiceImpl))]
        public IAchievementService AchievementService { get; set; }

        /// <summary>
        /// Unlike its neighbours, the injected class here is named PkModeService rather than an
        /// Impl name. The Type argument must still name a class that implements IPkModeService.
        /// </summary>
        [Autowired(Type = typeof(PkModeService))]
        public IPkModeService PkModeService { get; set; }

        [Autowired(Type = typeof(AdvertisementServiceImpl))]
        public IAdvertisementService AdvertisementService { get; set; }

        [Autowired(Type = typeof(BuyServiceImpl))]
        public IBuyService BuyService { get; set; }

        [Autowired(Type = typeof(CatServiceImpl))]
        public ICatService CatService { get; set; }

        [Autowired(Type = typeof(CheckInServiceImpl))]
        public ICheckInService CheckInService { get; set; }

        [Autowired(Type = typeof(CoinServiceImpl))]
        public ICoinService CoinService { get; set; }

        [Autowired(Type = typeof(CatFoodServiceImpl))]
        public ICatFoodService CatFoodService { get; set; }

        [Autowired(Type = typeof(FavoriteSongServiceImpl))]
        public IFavoriteSongService FavoriteSongService { get; set; }

        [Autowired(Type = typeof(HotSongDesignServiceImpl))]
        public IHotSongDesignService HotSongDesignService { get; set; }

        [Autowired(Type = typeof(ItemOwnServiceImpl))]
        public IItemOwnService ItemOwnService { get; set; }
        
        [Autowired(Type = typeof(LifeServiceImpl))]
        public ILifeService LifeService { get; set; }

        [Autowired(Type = typeof(PlaySongLogServiceImpl))]
        public IPlaySongLogService PlaySongLogService { get; set; }

        [Autowired(Type = typeof(RewardServiceImpl))]
        public IRewardService RewardService { get; set; }

        /// <summary>
        /// SongDesignService and HotSongDesignService are separate interfaces with separate
        /// implementations. Code that needs both reads two properties.
        /// </summary>
        [Autowired(Type = typeof(SongDesignServiceImpl))]
        public ISongDesignService SongDesignService { get; set; }

        [Autowired(Type = typeof(SongServiceImpl))]
        public ISongService SongService { get; set; }

        [Autowired(Type = typeof(TaskServiceImpl))]
        public ITaskService TaskService { get; set; }

        [Autowired(Type = typeof(ThemeServiceImpl))]
        public IThemeService ThemeService { get; set; }

        /// <summary>
        /// The cat detail window calls SetCatId on this service when a cat is put into use,
        /// alongside CatService.SetCatById.
        /// </summary>
        [Autowired(Type = typeof(UserServiceImpl))]
        public IUserService UserService { get; set; }

        [Autowired(Type = typeof(UserSongRecordServiceImpl))]
        public IUserSongRecordService UserSongRecordService { get; set; }

        /// <summary>
        /// The cat detail window reaches level-up logic through this property. Its LevelUp call
        /// returns a bool that decides which event follows.
        /// </summary>
        [Autowired(Type = typeof(UserCatServiceImpl))]
        public IUserCatService UserCatService { get; set; }

        [Autowired(Type = typeof(CatRandomServiceImpl))]
        public ICatRandomService CatRandomService { get; set; }

        [Autowired(Type = typeof(RankingServiceImpl))]
        public IRankingService RankingService { get; set; }
        
        [Autowired(Type = typeof(TrophyServiceImpl))]
        public ITrophyService TrophyService { get; set; }
        
        [Autowired(Type = typeof(SeasonServiceImpl))]
        public ISeasonService SeasonService { get; set; }

        [Autowired(Type = typeof(AuthServiceImpl))]
        public IAuthService AuthService { get; set; }

        [Autowired(Type = typeof(UserInfoServiceImpl))]
        public IUserInfoService UserInfoService { get; set; }

        [Autowired(Type = typeof(BackupServiceImpl))]
        public IBackupService BackupService { get; set; }
        
        [Autowired(Type = typeof(AlbumServiceImpl))]
        public IAlbumService AlbumService { get; set; }

        /// <summary>
        /// The UI reads localized button labels through this property, by key, via GetBaseShowName.
        /// </summary>
        [Autowired(Type = typeof(LanguageServiceImpl))]
        public ILanguageService LanguageService { get; set; }

    }
}
