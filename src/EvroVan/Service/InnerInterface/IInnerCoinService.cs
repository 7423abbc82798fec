/*
 * The coin contract as the services use it among themselves; nothing is called through it
 * beyond ICoinService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerCoinService : ICoinService
    {
    }
}
