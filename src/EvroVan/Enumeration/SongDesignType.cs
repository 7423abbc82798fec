/*
 * Marks a song design entry as a star song or a coin song, numbered from 1.
 */
namespace EvroVan.Enumeration
{
    public enum SongDesignType
    {
        Star = 1,
        Coin = 2
    }
}
