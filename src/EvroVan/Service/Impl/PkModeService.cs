/*
 * Runs the client side of a four-player match over the socket connection. ConnectPkServer first
 * builds myPkUserData from the user services and then connects. OnSocketConnect sends the login,
 * and CLogin marks hasLogin once the server replies. S-prefixed methods send requests through
 * ProtocolSender, while C-prefixed handlers bound in Init feed server messages into the current
 * PkRoom and then raise PkEvent notifications. Most room calls assume CEnterRoom has already
 * created room, and Settlement grants cups, coins and fish for the local user's final ranking and
 * stores them on that room.
 */
using System.Collections.Generic;
using Elvinex.BeanContainer;
using Elvinex.Socket;
using Elvinex.Util;
using EvroVan.Common;
using EvroVan.Common.Event;
using EvroVan.Model;
using EvroVan.Protocol;
using UnityEngine;
using EvroVan.Manager;
using EvroVan.Service.InnerInterface;

namespace EvroVan.Service.Impl 
{
    [Service]
    public class PkModeService : IInnerPkModeService, IPkModeService
    {
        /// <summary>
        /// Built by GetMyUserData on each connect or room entry; the same object is placed into the
        /// room's dictionary, so room updates to score, ranking and isAlive show here too.
        /// </summary>
        private PkUserData myPkUserData;
        private PkRoom room;
        /// <summary>
        /// Set only by the server's login reply in CLogin, and cleared on logout, on disconnect, or
        /// when GetIsHasLogin finds the socket closed.
        /// </summary>
        private bool hasLogin = false;
        /// <summary>
        /// Holds the one pending connect result; OnSocketConnect or OnSocketError invokes it once
        /// and clears it, and a second ConnectPkServer call before then replaces it.
        /// </summary>
        private UnityEngine.Events.UnityAction<bool> connectCallback;

        [Init]
        public void Init()
        {
            // Listeners are added once here and stay bound for the service's lifetime.
            BindSocketEvent();
            BindProtocolEvent();
            BindUserEvent();
        }

        public void ConnectPkServer(UnityEngine.Events.UnityAction<bool> callback)
        {
            // User data must be loaded before connecting because SLogin, run on connect, reads
            // myPkUserData.userId; if loading fails the callback gets false and no connection is
            // tried.
            GetMyUserData(() =>
            {
                // Already connected: log in if the server has not confirmed a login yet, and
                // report success at once without waiting for a socket event.
                if (SocketClient.Connected)
                {
                    if (!hasLogin)
                    {
                        OnSocketConnect();
                    }
                    callback?.Invoke(true);
                    return;
                }
                // Otherwise the result is reported later from the socket connect or error event.
                connectCallback = callback;
                SocketClient.Connect();
            }, () => callback?.Invoke(false));
        }

        private void GetMyUserData( UnityEngine.Events.UnityAction success = null, UnityEngine.Events.UnityAction fail = null)
        {
            // Uses the cached user info when present and asks the server only when it is null;
            // either path rebuilds myPkUserData from scratch, resetting room fields such as score
            // and isAlive.
            var userInfo = Constant.Facade.UserInfoService.Get();
            if (userInfo != null)
            {
                myPkUserData = new PkUserData
                {
                    catId = Constant.Facade.UserService.Get().catId,
                    lvTitle = Constant.Facade.TrophyService.TitleNow(),

                };
                myPkUserData.userId = userInfo.id;
                myPkUserData.nickname = userInfo.nickname;

                success?.Invoke();
                return;
            }

            Constant.Facade.UserInfoService.GetFromServer(callBackUserInfo =>
            {

                Debug.LogFormat("pkdev -> load user info success, user info: {0}", callBackUserInfo);
                myPkUserData = new PkUserData
                {
                    catId = Constant.Facade.UserService.Get().catId,
                    lvTitle = Constant.Facade.TrophyService.TitleNow(),
                };
                myPkUserData.userId = callBackUserInfo.id;
                myPkUserData.nickname = callBackUserInfo.nickname;
                success?.Invoke();
            },
            (code, msg) =>
            {
                Debug.LogFormat("pkdev -> load userInfo fail, code: {0}, msg: {1}", code, msg);
                // Only the failure callback runs; myPkUserData keeps whatever value it had before.
                fail?.Invoke();
            });
        }

        public void DisConnectPkServer()
        {
            Debug.Log(">>主动断开服务器连接");
            // Logout is sent before the socket is closed, since the message needs the open
            // connection.
            SLogOut();
            hasLogin = false;
            SocketClient.Disconnect();
        }

        private void OnSocketConnect()
        {
            SLogin();
            // The callback reports success as soon as the login request is sent, before CLogin
            // confirms it.
            connectCallback?.Invoke(true);
            connectCallback = null;
        }

        private void OnSocketError(System.Exception e)
        {
            // A connect under way has failed
            if (SocketClient.Connected) return;
            connectCallback?.Invoke(false);
            connectCallback = null;
        }

        private void OnSocketDisconnect()
        {
            // If the game is running, EndGameImmediately ranks the local user from the players
            // already out and the reward is granted here; otherwise it returns null and nothing is
            // settled. The room itself is kept.
            hasLogin = false;
            if (room != null)
            {
                var tempUserOverData = room.EndGameImmediately();
                if (tempUserOverData != null)
                {
                    Settlement(tempUserOverData);    
                }

                room.StopCheckOverTimeTimer();
            }

            PkEvent.networkDisconect.Invoke();
            Debug.Log("网络断开");
        }

        private void OnUserChange(User user)
        {
            Debug.Log("user change");
            SocketClient.Disconnect();
        }

        #region 发数据给服务器：

        public void SLogin()
        {
            if (hasLogin)
            {
                return;
            }
            // Assumes myPkUserData is already set, which ConnectPkServer does before connecting.
            var token = Constant.Facade.AuthService.GetToken();
            ProtocolSender.Login(myPkUserData.userId, token);
        }

        public void SEnterRoom()
        {
            // Reloads user data first so the cat id sent is the current one.
            GetMyUserData(() =>
            {
                ProtocolSender.EnterRoom(myPkUserData.catId);
            });
        }

        //发送Ready命令
        public void SReady()
        {
            ProtocolSender.UserReady();
        }

        public void SLoadingComplete()
        {
            ProtocolSender.LoadingComplete();
            if (room != null)
            {
                // Lets the room raise waitingGameStartOverTime if the game start arrived before
                // local loading finished.
                room.LocalLoadingComplete();
            }
        }

        //Sync到服务器
        public void SLocalUserScoreSync(int score)
        {
            // The local score is written into the room before sending; room must exist, as there
            // is no null check here.
            room.SyncScore(myPkUserData.userId, score);
            ProtocolSender.ScoreSync(score);
        }

        //发送游戏结束，是否胜利
        public void SGameOver(bool isWin)
        {
            ProtocolSender.UserOver(isWin);
        }

        //发送退出房间
        public void SExitRoom()
        {
            ProtocolSender.ExitRoom();
            // With room dropped, later handlers that use room without a null check, such as
            // CUserIn, need a new CEnterRoom first.
            room = null;
        }

        //发送退出登录
        public void SLogOut()
        {
            hasLogin = false;
            ProtocolSender.LogOut();
        }

        #endregion 发数据给服务器
        
        #region 绑定监听
        private void BindSocketEvent()
        {
            Debug.Log("Bind socket event");
            SocketEvent.OnConnect.AddListener(OnSocketConnect);
            SocketEvent.OnDisconnect.AddListener(OnSocketDisconnect);
            SocketEvent.OnError.AddListener(OnSocketError);
        }

        private void BindProtocolEvent()
        {
            Debug.Log("Bind protocol event");
            ProtocolEvent.cLogin.AddListener(CLogin);
            ProtocolEvent.cAllReady.AddListener(CUserAllReady);
            ProtocolEvent.cEnterRoom.AddListener(CEnterRoom);
            ProtocolEvent.cUserOver.AddListener(CUserOver);
            ProtocolEvent.cGameOver.AddListener(CGameOver);
            ProtocolEvent.cGameStart.AddListener(CGameStart);
            ProtocolEvent.cUserIn.AddListener(CUserIn);
            ProtocolEvent.cUserOut.AddListener(CUserOut);
            ProtocolEvent.cScoreSync.AddListener(CScoreSync);
            ProtocolEvent.cUserReady.AddListener(CUserReady);
        }

        private void BindUserEvent()
        {
            BackupEvent.onUserChange.AddListener(OnUserChange);

        }
        #endregion 绑定监听

        #region 解绑


        private void RemoveSocketEvent()
        {
            SocketEvent.OnConnect.RemoveListener(OnSocketConnect);
            SocketEvent.OnDisconnect.RemoveListener(OnSocketDisconnect);
        }

        private void RemoveProtocolEvent()
        {
            ProtocolEvent.cLogin.RemoveListener(CLogin);
            ProtocolEvent.cAllReady.RemoveListener(CUserAllReady);
            ProtocolEvent.cEnterRoom.RemoveListener(CEnterRoom);
            ProtocolEvent.cUserOver.RemoveListener(CUserOver);
            ProtocolEvent.cGameOver.RemoveListener(CGameOver);
            ProtocolEvent.cGameStart.RemoveListener(CGameStart);
            ProtocolEvent.cUserIn.RemoveListener(CUserIn);
            ProtocolEvent.cUserOut.RemoveListener(CUserOut);
            ProtocolEvent.cScoreSync.RemoveListener(CScoreSync);
            ProtocolEvent.cUserReady.RemoveListener(CUserReady);
        }
        
        #endregion

        #region Socket接收事件

        public void CLogin(c_login loginData)
        {
            // Server confirmation of the login; the only place hasLogin becomes true.
            hasLogin = true;
            PkEvent.login.Invoke();
        }

        //获取进入的房间
        public void CEnterRoom(c_enter_room enterRoomData)
        {
            // Clears cached head images from a previous room before loading the local avatar.
            PkHeadImgManager.ClearSaveImg();
            PkHeadImgManager.LoadRemoteHeadImg(Constant.Facade.UserInfoService.Get().avatarUrl,myPkUserData.userId, myPkUserData.catId);
            myPkUserData.isAlive = true;
            // Every room entry replaces the previous PkRoom, which starts its own 15-second wait
            // for players.
            room = new PkRoom(myPkUserData, (int)enterRoomData.RoomId);
            PkEvent.enterRoom.Invoke();
        }

        public void CUserIn(c_user_in cUserIn)
        {
            // Ranking starts at 4, last place, and isAlive stays true until a user-over message
            // says otherwise.
            var tempPkUserData = new PkUserData
            {
                userId = (int)cUserIn.UserId,
                catId = (int)cUserIn.CatId,
                ranking = 4,
                isAlive = true,
                score = 0,
                nickname = cUserIn.Nickname,
                avatarUrl = cUserIn.AvatarUrl,
                lvTitle = Constant.Facade.TrophyService.TitleByCup((int)cUserIn.Cup),

            };
            // Zero or null fields are replaced with fallback values so the user record is always
            // filled.
            if (tempPkUserData.catId == 0)
            {
                tempPkUserData.catId = 201;
            }

            if (tempPkUserData.level == 0)
            {
                tempPkUserData.level = 1;
            }

            if (tempPkUserData.userId == 0)
            {
                // A missing id becomes a random one from RandomUtil so the user still gets its own
                // dictionary entry in the room.
                tempPkUserData.userId = RandomUtil.GenerateInt(1, 10000);
            }

            if (tempPkUserData.nickname == null)
            {
                tempPkUserData.nickname = "offline";
            }

            room.UserIn(tempPkUserData);

            PkEvent.userIn.Invoke(tempPkUserData);
        }

        public void CUserOut(c_user_out userOutData)
        {
            int outUserId = (int) userOutData.UserId;
            room.UserOut(outUserId);
            PkEvent.userOut.Invoke(outUserId);
        }

        public void CUserReady(c_user_ready userReadyData)
        {
        }

        /// <summary>
        /// The room records the song, pads itself to four users and stops its wait timer before
        /// listeners see the countdown.
        /// </summary>
        public void CUserAllReady(c_all_ready cAllReady)
        {
            var tempAllReadyData = new PkAllReadyData
            {
                songId = (int) cAllReady.SongId,
                countDownSecond = (int) cAllReady.CountDownSecond,
            };
            room.AllReady((int)cAllReady.SongId);
            PkEvent.allReady.Invoke(tempAllReadyData);
        }

        public void CGameStart(c_game_start gameStartData)
        {
            // A start that arrives after the room already switched to running, for example because
            // SyncScore saw an early score, is ignored so gameStart fires once.
            if (room.GetRoomStatus() == Enumeration.PkRoomStatus.GameRunning)
            {
                return;
            }
            room.GameStart();
            PkEvent.gameStart.Invoke();
        }

        public void CScoreSync(c_score_sync cScoreSync)
        {
            int userId = (int) cScoreSync.UserId;
            int score = (int) cScoreSync.Score;
            // Score messages can arrive without a room; the event is raised either way.
            if (room != null)
            {
                room.SyncScore(userId, score);
            }
            PkEvent.scoreSync.Invoke(new  PkScoreSyncData()
            {
                userId = userId,
                score = score
            });
        }

        public void CUserOver(c_user_over userOverData)
        {
            // Unknown users and users already marked not alive are ignored, which stops a repeated
            // over message for a user marked not alive from settling twice.
            var checkUserData = room?.GetUserDataById((int) userOverData.UserId);
            if (checkUserData == null || !checkUserData.isAlive)
            {
                Debug.LogWarningFormat("pkdev -> user over invoke err, pkUserData: {0}",checkUserData);
                return;
            }
            var tempOverUserData = new PkUserOverData
            {
                userId = (int) userOverData.UserId,
                score = (int) userOverData.Score,
                ranking = (int) userOverData.Ranking,
                isFinished = userOverData.Finish,
                
            };
            // Rewards are granted only for the local user and use the server's ranking;
            // room.UserOver then stores score, ranking and the finish flag.
            if (userOverData.UserId == myPkUserData.userId)
            {
                Settlement(tempOverUserData);
            }
            room.UserOver(tempOverUserData);
            PkEvent.userOver.Invoke(tempOverUserData);
        }

        public void CGameOver(c_game_over gameOverData)
        {
            room.GameOver();
            PkEvent.gameOver.Invoke();
        }

        #endregion Socket接收事件

        public PkUserData GetMyPkUserData()
        {
            return myPkUserData;
        }

        public List<PkUserData> GetRoomAllUserData()
        {
            return room.GetRoomAllUserData();
        }

        public PkSettlementData GetSettlementData()
        {
            return room.GetSettlementReward();
        }

        public List<PkUserData> GetPkGameOverRankingData()
        {
            return room.GetRankingData();
        }

        /// <summary>
        /// Replays userIn events for every other user already in the room, so a page opened after
        /// they joined can show them.
        /// </summary>
        public void OpenRoomPageCompete()
        {
            if (room != null)
            {
                var roomUserDataList = room.GetRoomAllUserData();
                foreach (var roomData in roomUserDataList)
                {
                    if (roomData.userId == myPkUserData.userId)
                    {
                        continue;
                    }
                    PkEvent.userIn.Invoke(roomData);
                }
            }
        }

        /// <summary>
        /// Reconnects only when the socket is down; the result is only logged.
        /// </summary>
        public void TryCheckNetwork()
        {
            if (!SocketClient.Connected)
            {
                ConnectPkServer((result) =>
                {
                    if (result)
                    {
                        Debug.Log("connect success");
                    }
                    else
                    {
                        Debug.Log("connect fail");
                    }
                });
            }
        }

        /// <summary>
        /// Ends the local user's game when the server's result does not arrive in time: settles
        /// with the ranking EndGameImmediately works out and notifies listeners as if an over
        /// message had come.
        /// </summary>
        public void UserOverOverTime()
        {
            if (room != null)
            {
                Debug.LogWarning("pkdev -> game over over time");
                var tempUserOverData = room.EndGameImmediately();
                if (tempUserOverData == null)
                {
                    Debug.LogWarning("PkUserData is null");
                    return;
                }
                Settlement(tempUserOverData);
                PkEvent.userOver.Invoke(tempUserOverData);
            }
        }

        public int GetScoreByUserId(int userId)
        {
            return room.GetScoreByUserId(userId);
        }

        /// <summary>
        /// Linear scan of the room's users; returns null when none matches, but a null room raises
        /// a NullReferenceException inside GetRoomAllUserData.
        /// </summary>
        public PkUserData GetPkUserDataByUserId(int userId)
        {
            var roomUserDataList = GetRoomAllUserData();
            foreach (var roomData in roomUserDataList)
            {
                if (roomData.userId == userId)
                {
                    return roomData;
                }
            }

            return null;
        }

        public bool GetIsHasLogin()
        {
            // A closed socket always reads as logged out, even if no disconnect event reset the
            // flag.
            if (!SocketClient.Connected)
            {
                hasLogin = false;
            }
            return hasLogin;
        }

        /// <summary>
        /// Needs room to be non-null, because the reward is stored on it with SetSettlementReward.
        /// </summary>
        private void Settlement(PkUserOverData userOverData)
        {
            if (userOverData == null)
            {
                Debug.LogWarning("user over date is null!");
                return;
            }
            // All three rewards come from the same ranking; for example ranking 2 gives 75 coins,
            // 26 fish and the second entry of PkConfig.WinCupRewards.
            var getCupNum = ComputeCupNumByRanking(userOverData.ranking);
            var getCoinNum = ComputeGetCoinNumByRanking(userOverData.ranking);
            var getFishNum = ComputeGetFishNumByRanking(userOverData.ranking);
            Constant.Facade.TrophyService.Add(getCupNum);
            Constant.Facade.UserService.IncreaseCoin(getCoinNum);
            Constant.Facade.UserService.IncreaseCatFood(getFishNum);
            
            room.SetSettlementReward(getCoinNum, getCupNum, getFishNum);
        }

        private int ComputeCupNumByRanking(int ranking)
        {
            // Rankings outside 1 to 4 give no cups and keep the array index in range; ranking 1
            // reads index 0.
            if (ranking > 4 || ranking < 1)
            {
                return 0;
            }
            return PkConfig.WinCupRewards[ranking - 1];
        }

        private int ComputeGetCoinNumByRanking(int ranking)
        {
            // Third and fourth place earn the same 50 coins; any other ranking earns none.
            switch (ranking)
            {
                case 1: return 100;
                case 2: return 75;
                case 3: return 50;
                case 4: return 50;
                default: return 0;
            }
        }

        private int ComputeGetFishNumByRanking(int ranking)
        {
            // Same shape as the coin table: 32, 26, then 16 for both third and fourth, and 0
            // otherwise.
            switch (ranking)
            {
                case 1: return 32;
                case 2: return 26;
                case 3: return 16;
                case 4: return 16;
                default: return 0;
            }
        }
    }
}
