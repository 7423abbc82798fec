/*
 * Turns a base name into the name shown to the player.
 */
namespace EvroVan.Service
{
    public interface ILanguageService
    {
        string GetBaseShowName(string name);
    }
}
