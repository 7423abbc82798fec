/*
 * The random cat visit contract as the services use it among themselves; nothing is called through it
 * beyond ICatRandomService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerCatRandomService : ICatRandomService
    {
    }
}
