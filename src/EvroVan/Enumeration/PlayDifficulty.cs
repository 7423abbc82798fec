/*
 * Song difficulty levels numbered 1 to 3, used to filter song lists.
 */
namespace EvroVan.Enumeration
{
    public enum PlayDifficulty
    {
        Easy = 1,
        Normal = 2,
        Hard = 3,
    }
}
