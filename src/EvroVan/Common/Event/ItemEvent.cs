using EvroVan.Enumeration;
using EvroVan.Model;
using UnityEngine;

namespace EvroVan.Common.Event {
    /// <summary>
    /// 物品变更事件
    /// </summary>
    public static class ItemEvent {
        /// <summary>
        /// 曲子变化事件
        /// 事件参数0：曲子，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onSongChange = new DataChangeEvent();

        /// <summary>
        /// 猫猫变化事件
        /// 事件参数0：猫猫，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onCatChange = new DataChangeEvent();

        /// <summary>
        /// 猫猫碎片变化事件
        /// 事件参数0：猫猫碎片，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onCatPieceChange = new DataChangeEvent();

        /// <summary>
        /// 主题变化事件
        /// 事件参数0：主题，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onThemeChange = new DataChangeEvent();
    }
}
