/*
 * The advertisement contract as the services use it among themselves; nothing is called through it
 * beyond IAdvertisementService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerAdvertisementService : IAdvertisementService
    {
    }
}
