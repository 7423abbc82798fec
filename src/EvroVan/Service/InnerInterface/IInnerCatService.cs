/*
 * The cat contract as the services use it among themselves; nothing is called through it
 * beyond ICatService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerCatService : ICatService
    {
    }
}
