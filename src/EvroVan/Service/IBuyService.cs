/*
 * Single purchase call with an item id and kind, returning whether it succeeded.
 */
using EvroVan.Enumeration;

namespace EvroVan.Service
{
    public interface IBuyService
    {
        /// <summary>
        /// 使用金币购买物品
        /// </summary>
        bool Buy(int itemId, ItemType type);
    }
}
