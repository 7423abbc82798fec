using EvroVan.Manager;
using EvroVan.Model;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Common.Event {
    /// <summary>
    /// 用户事件
    /// </summary>
    public static class UserEvent {
        /// <summary>
        /// 生命变化事件
        /// </summary>
        public static readonly DataChangeEvent onLifeChange = new DataChangeEvent();
        /// <summary>
        /// 金币变化事件
        /// </summary>
        public static readonly DataChangeEvent onCoinChange = new DataChangeEvent();
        /// <summary>
        /// 星星变化事件
        /// </summary>
        public static readonly DataChangeEvent onStarChange = new DataChangeEvent();
        /// <summary>
        /// 猫粮变化事件
        /// 事件参数0：猫猫，事件参数1：事件类型
        /// </summary>
        public static readonly DataChangeEvent onCatFoodChange = new DataChangeEvent();
    }
}
