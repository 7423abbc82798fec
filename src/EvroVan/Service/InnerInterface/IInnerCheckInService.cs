/*
 * The check-in contract as the services use it among themselves; nothing is called through it
 * beyond ICheckInService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerCheckInService : ICheckInService
    {
    }
}
