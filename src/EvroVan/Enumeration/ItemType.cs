/*
 * Kinds of item a player can own or buy, paired with an item id to identify an owned item;
 * numbered from 1, so default zero names no kind.
 */
namespace EvroVan.Enumeration
{
    public enum ItemType
    {
        /// <summary>
        /// 歌曲
        /// </summary>
        Song = 1,
        /// <summary>
        /// 主题
        /// </summary>
        Theme = 2,
        /// <summary>
        /// 猫
        /// </summary>
        Cat = 3,
        /// <summary>
        /// 猫碎片
        /// </summary>
        CatPiece = 4,
        /// <summary>
        /// 金币
        /// </summary>
        Coin = 5
    }
}
