using EvroVan.Model;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Common.Event {
    /// <summary>
    /// 猫数据变更事件
    /// </summary>
    public static class UserCatEvent {
        /// <summary>
        /// 猫猫好感度变化事件
        /// 事件参数0：猫猫，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onFavorChange = new DataChangeEvent();
        /// <summary>
        /// 猫猫等级变化事件
        /// 事件参数0：猫猫，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onLevelChange = new DataChangeEvent();
        /// <summary>
        /// 猫猫属性加成变化事件
        /// 事件参数0：猫猫，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onAdditionChange = new DataChangeEvent();

    }
}
