/*
 * Declares shared events for changes to player info. One passes the whole UserInfo object and the
 * other passes the trophy count as an int.
 */
using EvroVan.Enumeration;
using EvroVan.Model;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Common.Event {
    /// <summary>
    /// 玩家用户信息相关事件
    /// </summary>
    public class UserInfoEvent {
        /// <summary>
        /// 玩家用户基本信息变化事件
        /// </summary>
        public static readonly UserInfoChange<UserInfo> onUserInfoChange = new UserInfoChange<UserInfo>();
        /// <summary>
        /// 玩家用户奖杯变化事件
        /// </summary>
        public static readonly UserInfoChange<int> onTrophyChange = new UserInfoChange<int>();
    }

    /// <summary>
    /// A single generic subclass serves both payload types.
    /// </summary>
    public class UserInfoChange<T> : UnityEvent<T> { }
}
