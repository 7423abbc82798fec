using System;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class ItemOwn
    {
        /// <summary>
        /// 创建的数据库的ID
        /// </summary>
        public int itemId { get; set; }
        /// <summary>
        /// item的类型
        /// </summary>
        public ItemType type { get; set; }
        /// <summary>
        /// 道具数量
        /// </summary>
        public int count { get; set; }
        /// <summary>
        /// 道具的购买原本花费星星数，如果需要扣除星星道具，就是当前的星星数
        /// </summary>
        public int price { get; set; }
        /// <summary>
        /// 创建的数据库的主表类型ID
        /// </summary>
        public ItemTakeType takeType { get; set; }
        /// <summary>
        /// 创建的数据库的主表ID
        /// </summary>
        public int takeId { get; set; }
        /// <summary>
        /// 道具购买时间
        /// </summary>
        public long timestamp { get; set; }
    }
}
