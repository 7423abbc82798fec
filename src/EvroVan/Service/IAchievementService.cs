/*
 * Gives the full list of achievements as view objects for display.
 */
using System.Collections.Generic;
using EvroVan.VO;

namespace EvroVan.Service
{
    public interface IAchievementService
    {
        List<AchievementVO> ListAllAchievement();
    }
}
