/*
 * The task contract as the services use it among themselves; nothing is called through it
 * beyond ITaskService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerTaskService : ITaskService
    {
    }
}
