/*
 * The achievement contract as the services use it among themselves; nothing is called through it
 * beyond IAchievementService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerAchievementService : IAchievementService
    {
    }
}
