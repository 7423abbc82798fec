/*
 * User gender values; Unknown is first, so it is the default.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents a user gender.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    };
}
