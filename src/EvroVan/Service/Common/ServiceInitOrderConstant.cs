/*
 * Initialization order values for services. The user service has 20 and every other listed service
 * shares 50, so these values do not order those services among themselves.
 */
namespace EvroVan.Service.Common
{
    public static class ServiceInitOrderConstant
    {
        public const int USER_SERVICE = 20;
        public const int CAT_SERVICE = 50;
        public const int THEME_SERVICE = 50;
        public const int REWARD_SERVICE = 50;
        public const int SONG_SERVICE = 50;
        public const int SONG_DESIGN_SERVICE = 50;
        public const int HOT_SONG_DESIGN_SERVICE = 50;
        public const int SEASON_SERVICE = 50;
    }
}
