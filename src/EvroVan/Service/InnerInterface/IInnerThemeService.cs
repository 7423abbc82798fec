/*
 * The theme contract as the services use it among themselves; nothing is called through it
 * beyond IThemeService.
 */
namespace EvroVan.Service.InnerInterface
{
    public interface IInnerThemeService : IThemeService
    {
    }
}
