/*
 * Ownership records for every kind of item. Lookups pair an item id with its ItemType, and the
 * dictionary form is keyed by item id within one kind. A record can exist with a count of zero, so
 * IsItemOwned can be true while GetItemCountByItemIdAndType returns 0. Reads go to the local cache
 * first and then to cloud-saved data.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface IItemOwnService
    {
        /// <summary>
        /// 获取所有ItemOwn列表
        /// </summary>
        List<ItemOwn> GetAllItemOwnList();
     
        /// <summary>
        /// 创建并保存默认物品拥有列表
        /// </summary>
        List<ItemOwn> CreateAndSaveDefaultItemOwn();

        /// <summary>
        /// 根据类型获取列表 从Cache->CloudSaved list
        /// </summary>
        List<ItemOwn> ListItemsByType(ItemType itemType);
        
        /// <summary>
        /// 根据类型获取字典 从Cache->CloudSaved (key:itemId)
        /// </summary>
        Dictionary<int, ItemOwn> DictItemsByType(ItemType itemType);

        /// <summary>
        /// 添加道具
        /// </summary>        
        bool Add(ItemOwn itemOwn);

        /// <summary>
        /// 根据物品Id和类型获取数量
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        int GetItemCountByItemIdAndType(int itemId, ItemType type);

        /// <summary>
        ///  是否已经拥有此物品(包含0拥有数量的物品)
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        bool IsItemOwned(int itemId, ItemType itemType);

        /// <summary>
        /// Stores the whole list passed in as the ownership data.
        /// </summary>
        void SaveAll(List<ItemOwn> dataItemOwnList);
    }
}
