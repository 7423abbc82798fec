/*
 * The item ownership contract as the services use it among themselves; nothing is called through it
 * beyond IItemOwnService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerItemOwnService : IItemOwnService
    {
    }
}
