/*
 * Ad control points; each value is the number of ad platforms to preload for it.
 */
namespace EvroVan.AdSDK
{
    public enum UADControlType
    {
        /// <summary>
        /// The rewarded ads preloaded at start, ready for the first reward a player asks for.
        /// </summary>
        WITHDRAW = 2
    }
}
