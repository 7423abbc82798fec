/*
 * The PK mode contract as the services use it among themselves; nothing is called through it
 * beyond IPkModeService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerPkModeService : IPkModeService
    {
    }
}
