/*
 * The cat food contract as the services use it among themselves; nothing is called through it
 * beyond ICatFoodService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerCatFoodService : ICatFoodService
    {
    }
}
