/*
 * Song availability; Normal is zero, the default, and NoCopyright marks expired rights.
 */
namespace EvroVan.Enumeration
{
    public enum SongState
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 版权到期
        /// </summary>
        NoCopyright = 1
    }
}
