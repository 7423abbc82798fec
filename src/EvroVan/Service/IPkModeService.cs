/*
 * Client side of an online score match. Methods starting with S send a message to the match
 * server, and methods starting with C handle a message the server pushes, each taking the matching
 * protocol type. A match runs through connect, enter room, ready, loading complete, score syncs
 * and game over, with server messages arriving between these steps. The getters read room members,
 * this round's ranking, scores by user id and settlement data.
 */
using System.Collections.Generic;
using EvroVan.Common.Event;
using EvroVan.Protocol;
using EvroVan.Service.Impl;

namespace EvroVan.Service
{
    /// <summary>
    /// pk协议
    /// </summary>
    public interface IPkModeService {
        /// <summary>
        /// 连接pk服务端
        /// </summary>
        void ConnectPkServer(UnityEngine.Events.UnityAction<bool> callback);

        /// <summary>
        /// 断开连接
        /// </summary>
        void DisConnectPkServer();

        /// <summary>
        /// 快速进入房间
        /// </summary>
        void SEnterRoom();

        /// <summary>
        /// 发送准备完毕
        /// </summary>
        void SReady();

        /// <summary>
        /// 发送进度条加载完毕
        /// </summary>
        void SLoadingComplete();

        /// <summary>
        /// 发送游戏结束(有人通关或有人体力归零),服务端收到会统一发送game_over消息
        /// </summary>
        void SGameOver(bool isWin);

        /// <summary>
        ///  当前客户端玩家分数上传
        /// </summary>
        /// <param name="score"></param>
        void SLocalUserScoreSync(int score);

        /// <summary>
        /// 从当前房间退出(本地操作, 我只管退出,下一次连接会自动创建新的房间)
        /// </summary>
        void SExitRoom();

        /// <summary>
        /// 发送退出pk模式
        /// </summary>
        void SLogOut();

        void OpenRoomPageCompete();

        void TryCheckNetwork();

        /// <summary>
        /// 获取当前玩家的pk用户数据
        /// </summary>
        /// <returns></returns>
        PkUserData GetMyPkUserData();

        /// <summary>
        /// 获取房间内所有用户数据
        /// </summary>
        /// <returns></returns>
        List<PkUserData> GetRoomAllUserData();

        /// <summary>
        /// 获取当局排名数据
        /// </summary>
        /// <returns></returns>
        List<PkUserData> GetPkGameOverRankingData();

        /// <summary>
        /// 是否已经登录服务器
        /// </summary>
        bool GetIsHasLogin();

        ///用户请求超时
        void UserOverOverTime();

        /// <summary>
        /// 获取pk结束的结算数据
        /// </summary>
        /// <returns></returns>
        PkSettlementData GetSettlementData();

        #region server-on

        /// <summary>
        /// 玩家进入房间成功
        /// </summary>
        /// <param name="enterRoomData"></param>
        void CEnterRoom(c_enter_room enterRoomData);

        /// <summary>
        /// Handles the server's notice that a player has joined the room.
        /// </summary>
        void CUserIn(c_user_in playInData);

        /// <summary>
        /// 所有玩家全部准备消息
        /// </summary>
        /// <param name="playerAllReadyData"></param>
        void CUserAllReady(c_all_ready playerAllReadyData);

        /// <summary>
        /// 开始游戏
        /// </summary>
        /// <param name="gameStartData"></param>
        void CGameStart(c_game_start gameStartData);

        /// <summary>
        /// 游戏时分数实时同步消息
        /// </summary>
        /// <param name="scoreChangeData"></param>
        void CScoreSync(c_score_sync scoreChangeData);

        /// <summary>
        /// 玩家游戏结束
        /// </summary>
        void CUserOver(c_user_over userOverData);

        /// <summary>
        /// 玩家退出消息
        /// </summary>
        void CUserOut(c_user_out userOutData);

        /// <summary>
        /// 整场pk游戏结束
        /// </summary>
        /// <param name="gameOverData"></param>
        void CGameOver(c_game_over gameOverData);

        #endregion

        /// <summary>
        /// 通过用户Id找分数
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        int GetScoreByUserId(int userId);
    }
}
