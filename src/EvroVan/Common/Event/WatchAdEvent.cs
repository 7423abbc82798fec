using EvroVan.Manager;
using EvroVan.Model;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Common.Event {
    /// <summary>
    /// 看广告事件
    /// </summary>
    public static class WatchAdEvent {
        /// <summary>
        /// 看广告获得金币变化事件
        /// </summary>
        public static readonly ModelDataChangeEvent onWatchAdCoinChange = new ModelDataChangeEvent();
        /// <summary>
        /// 看广告获得猫粮变化事件
        /// </summary>
        public static readonly ModelDataChangeEvent onWatchAdCatFoodChange = new ModelDataChangeEvent();
    }

    /// <summary>
    /// 数据变更事件，用来当成事件参数传递
    /// </summary>
    public class ModelDataChangeEvent : UnityEvent<object> { }
}
