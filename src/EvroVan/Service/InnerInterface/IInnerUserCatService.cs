/*
 * The user cat contract as the services use it among themselves; nothing is called through it
 * beyond IUserCatService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerUserCatService : IUserCatService
    {
    }
}
