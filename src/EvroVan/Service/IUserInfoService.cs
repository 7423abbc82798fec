/*
 * Player profile and avatar. The profile is saved locally as JSON together with its head image,
 * and reads go to the server only when nothing is cached. The avatar is only ever handed over
 * through a Texture2D callback, so callers cannot read it synchronously.
 */
using System;
using EvroVan.Model;
using UnityEngine;

namespace EvroVan.Service
{
    /// <summary>
    /// 玩家信息服务
    /// </summary>
    public interface IUserInfoService
    {
        /// <summary>
        /// 初始化userInfo简易版
        /// </summary>
        void InitUserInfo();

        /// <summary>
        /// 把userInfo的json和头像texture2D 保存到本地
        /// </summary>
        void SaveUserInfo(UserInfo userInfo, Action<Texture2D> headCallback = null);

        /// <summary>
        /// 没有缓存过从服务器拿
        /// </summary>
        void GetFromServer();

        /// <summary>
        /// 没有缓存过从服务器拿
        /// </summary>
        void GetFromServer(Action<UserInfo> success, Action<int, string> fail);

        /// <summary>
        /// 获取userInfo
        /// </summary>
        UserInfo Get();

        /// <summary>
        /// 获取缓存过的head 二极制流
        /// </summary>
        /// <param name="callback"></param>
        void GetHead(Action<Texture2D> callback);

        void InitUserHead(Action<Texture2D> callback = null);

        void clearUserInfo();
    }
}
