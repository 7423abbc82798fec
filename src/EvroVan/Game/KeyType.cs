/*
 * Note kinds on a track; None is 0, the default, and LongTail alone is negative.
 */
namespace EvroVan.Game
{
    public enum KeyType
    {
        /// <summary>
        /// 音符
        /// </summary>
        None = 0,
        Single = 1,
        Double = 2,
        LongStart = 3,
        LongTail = -1,
        BigStart = 5
    }
}
