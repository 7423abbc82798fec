/*
 * Pairs an achievement id with a long obtain timestamp.
 */
namespace EvroVan.Model
{
    public class UserAchievement
    {
        public int achievementId { get; set; }
        public long obtainTimestamp { get; set; }
    }
}
