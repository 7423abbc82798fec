/*
 * The buying contract as the services use it among themselves; nothing is called through it
 * beyond IBuyService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerBuyService : IBuyService
    {
    }
}
