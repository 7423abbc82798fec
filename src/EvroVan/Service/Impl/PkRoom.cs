/*
 * Holds the state of one four-player match room: a dictionary of user data keyed by user id, the
 * room status, and a single timer reused for each waiting phase. PkModeService creates a room on
 * entering and calls UserIn, AllReady, GameStart, SyncScore, UserOver and GameOver as server
 * messages arrive, and each call updates the status or user records in place. Timer callbacks run
 * off the main thread, so they hand their PkEvent notifications to UnityMainThreadDispatcher.
 * Reward totals are only stored here after the service computes them.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Manager;
using UnityEngine;

namespace EvroVan.Service.Impl {
    public class PkRoom
    {
        private int roomId;
        private int songId;

        /// <summary>
        /// The same object as the service's own user data, also stored in the dictionary under its
        /// id.
        /// </summary>
        private PkUserData myPkUserData;
        /// <summary>
        /// key值：userId
        /// </summary>
        private readonly Dictionary<int, PkUserData> dRoomUserData = new Dictionary<int, PkUserData>();
        private PkRoomStatus roomStatus;

        /// <summary>
        /// Only one timer exists at a time; starting a new phase stops the previous one.
        /// </summary>
        private Timer checkOverTimeTimer;
        private int getCoinNum;
        private int getCupNum;
        private int getFishNum;

        public PkRoom(PkUserData myData, int roomId)
        {
            myPkUserData = myData;
            this.roomId = roomId;
            // The local user is the first entry, so it counts toward the four players.
            dRoomUserData[myPkUserData.userId] = myData;
            roomStatus = PkRoomStatus.WaitUserEnter;
            // Starts the repeating 15-second wait for other players to join.
            StartCheckUserInTimer();
        }

        public void UserIn(PkUserData pkUserData)
        {
            PkHeadImgManager.LoadRemoteHeadImg(pkUserData.avatarUrl, pkUserData.userId, pkUserData.catId);
            
            // A repeated id overwrites its entry and does not raise the count.
            dRoomUserData[pkUserData.userId] = pkUserData;
            // Reaching exactly four entries swaps the join wait for a one-shot 10-second wait for
            // everyone to be ready.
            if (dRoomUserData.Count == 4)
            {
                roomStatus = PkRoomStatus.RoomFull;
                StartCheckAllReadyInTimer();
            }

            // Each arrival restarts the current timer's countdown; once the room fills, this
            // restarts the new ready timer.
            RefreshUserInTimer();
        }

        public void UserOut(int userId)
        {
            // Leaving users are never removed from the dictionary; outside a running or finished
            // game the departure is only logged.
            if (roomStatus == PkRoomStatus.GameOver || roomStatus == PkRoomStatus.GameRunning)
            {
                return;
            }
            Debug.LogFormat("pkdev -> user {0} out", userId);
        }

        public void AllReady(int matchSongId)
        {
            songId = matchSongId;
            roomStatus = PkRoomStatus.AllUserReady;
            // Fills empty places before the game so rankings and lists hold four users, then stops
            // the ready wait.
            CheckRoomUserData();
            StopCheckOverTimeTimer();
        }

        public void LocalLoadingComplete()
        {
            if (roomStatus == PkRoomStatus.GameRunning)
            {
                Debug.Log("pkdev -> find wait game start over time, start the game now");
                PkEvent.waitingGameStartOverTime.Invoke();
            }
        }

        public void GameStart()
        {
            roomStatus = PkRoomStatus.GameRunning;
        }

        public void SyncScore(int userId, int score)
        {
            if (!CheckIsContainkeyInDict(userId))
            {
                return;
            }

            // A score arriving before the start message means the game is already under way, so
            // the room starts itself and raises waitingGameStartOverTime.
            if (roomStatus != PkRoomStatus.GameRunning && roomStatus != PkRoomStatus.GameOver)
            {
                Debug.Log("pkdev -> get score but game not start");
                GameStart();
                PkEvent.waitingGameStartOverTime.Invoke();
            }
            PkUserData tempUserData = dRoomUserData[userId];
            tempUserData.score = score;
        }

        public void UserOver(PkUserOverData userOverData)
        {
            if (!CheckIsContainkeyInDict(userOverData.userId))
            {
                return;
            }
            PkUserData tempUserData = dRoomUserData[userOverData.userId];
            tempUserData.score = userOverData.score;
            tempUserData.ranking = userOverData.ranking;
            // The finish flag is stored in isAlive, which GetRankingData and EndGameImmediately
            // read to split and count users.
            tempUserData.isAlive = userOverData.isFinished;
        }

        private bool CheckIsContainkeyInDict(int userId)
        {
            if (!dRoomUserData.ContainsKey(userId))
            {
                Debug.LogError("user not exit");
                return false;
            }

            return true;
        }

        public void GameOver()
        {
            roomStatus = PkRoomStatus.GameOver;
        }

        /// <summary>
        /// Works out the local ranking by counting down from 4 for every user already not alive,
        /// padded placeholders included. Example: 2 real users plus 2 placeholders, with nobody
        /// else out, gives 4 - 2 = 2. Returns null unless the game is running.
        /// </summary>
        public PkUserOverData EndGameImmediately()
        {
            if (GetRoomStatus() == PkRoomStatus.GameRunning)
            {
                var userId = myPkUserData.userId;
                var ranking = 4;
                
                foreach (var roomUserId in dRoomUserData.Keys)
                {
                    if (!dRoomUserData[roomUserId].isAlive)
                    {
                        ranking--;
                    }
                }
                var tempUserOverData = new PkUserOverData
                {
                    score = dRoomUserData[userId].score,
                    ranking = ranking,
                    isFinished = false,
                    userId = userId
                };
                // Records the result on the local user's entry before returning it.
                UserOver(tempUserOverData);
                return tempUserOverData;
            }

            return null;
        }

        public List<PkUserData> GetRoomAllUserData()
        {
            // A new list each call, but the entries are the shared PkUserData objects, so changing
            // them changes the room.
            List<PkUserData> list = new List<PkUserData>();
            foreach (var userId in dRoomUserData.Keys)
            {
                list.Add(dRoomUserData[userId]);
            }

            return list;
        }

        public List<PkUserData> GetRankingData()
        {
            List<PkUserData> list = new List<PkUserData>();
            List<PkUserData> listAlive = GetUserByIsAlive(true);
            List<PkUserData> listNotAlive = GetUserByIsAlive(false);
            // Users still alive are ordered by score, highest first, and placed before users
            // already out, who are ordered by stored ranking, lowest number first. Example: alive
            // scores 300 and 500 plus one user out at ranking 3 gives 500, 300, then the ranking-3
            // user.
            listAlive.Sort((x, y) => {
                return y.score.CompareTo(x.score);
            });
            listNotAlive.Sort((x, y) => {
                return x.ranking.CompareTo(y.ranking);
            });

            foreach (var userData in listAlive)
            {
                list.Add(userData);
            }
            foreach (var userData in listNotAlive)
            {
                list.Add(userData);
            }
            return list;
        }

        public int GetScoreByUserId(int userId)
        {
            // Throws KeyNotFoundException for an id not in the room.
            return dRoomUserData[userId].score;
        }

        public PkSettlementData GetSettlementReward()
        {
            // Values stay 0 until SetSettlementReward has run.
            return new PkSettlementData
            {
                coin = getCoinNum,
                cup = getCupNum,
                fish = getFishNum
            };
        }

        public PkRoomStatus GetRoomStatus()
        {
            return roomStatus;
        }

        public PkUserData GetUserDataById(int userId)
        {
            if (!dRoomUserData.ContainsKey(userId))
            {
                return null;
            }

            return dRoomUserData[userId];
        }

        private List<PkUserData> GetUserByIsAlive(bool isAlive)
        {
            var list = new List<PkUserData>();
            foreach (var userId in dRoomUserData.Keys)
            {
                if (dRoomUserData[userId].isAlive == isAlive)
                {
                    list.Add(dRoomUserData[userId]);
                }
            }

            return list;
        }

        public void SetSettlementReward(int coin, int cup, int fish)
        {
            getCoinNum = coin;
            getCupNum = cup;
            getFishNum = fish;
        }

        private void CheckRoomUserData()
        {
            // Example: with 3 users one placeholder is added; with 4 or more nothing changes.
            if (dRoomUserData.Count >= 4)
            {
                return;
            }

            var missingNum = 4 - dRoomUserData.Count;
            for (int i = 0; i < missingNum; i++)
            {
                var pkUserData = new PkUserData
                {
                    userId = RandomUtil.GenerateInt(0, 1000000),
                    catId = 201,
                    level = 1,
                    ranking = 4,
                    isAlive = false,
                    score = 0,
                    nickname = "unKnow"
                };
                PkHeadImgManager.LoadRemoteHeadImg(pkUserData.avatarUrl, pkUserData.userId, pkUserData.catId);
                dRoomUserData[pkUserData.userId] = pkUserData;
            }
        }

        private void StartCheckUserInTimer()
        {
            var second = 15f;
            StartTimerAndStopLastTimer(second, ProcessUserInOverTime);
        }

        private void RefreshUserInTimer()
        {
            RefreshTimer();
        }

        private void ProcessUserInOverTime(object src, ElapsedEventArgs args)
        {
            // Elapsed runs on a thread-pool thread, so the event is queued for Unity's main
            // thread.
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Debug.LogFormat("pkdev -> waiting user in over time, current user num is {0}", dRoomUserData.Count);
                PkEvent.waitingUserInOverTime.Invoke();
            });
        }

        private void StartCheckAllReadyInTimer()
        {
            var second = 10f;
            StartTimerAndStopLastTimer(second, ProcessAllReadyOverTime, false);
        }

        private void ProcessAllReadyOverTime(object src, ElapsedEventArgs args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Debug.Log("pkdev -> waiting all ready over time");
                PkEvent.waitingAllReadyOverTime.Invoke();
            });
        }
        
        /// <summary>
        /// One-shot 10-second wait that raises waitingGameStartOverTime on the main thread.
        /// </summary>
        private void StartCheckGameStartTimer()
        {
            var second = 10f;
            StartTimerAndStopLastTimer(second, ProcessGameStartOverTime, false);
        }

        private void ProcessGameStartOverTime(object src, ElapsedEventArgs args)
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                Debug.Log("pkdev -> waiting game start over time");
                PkEvent.waitingGameStartOverTime.Invoke();
            });
        }

        public void StopCheckOverTimeTimer()
        {
            if (checkOverTimeTimer != null)
            {
                checkOverTimeTimer.Stop();
            }
            // Clearing the field makes RefreshTimer do nothing until a new timer is started.
            checkOverTimeTimer = null;
        }

        private void RefreshTimer()
        {
            // Stopping and starting a System.Timers.Timer restarts its full interval.
            if (checkOverTimeTimer != null)
            {
                checkOverTimeTimer.Stop();
                checkOverTimeTimer.Start();
            }
        }

        private void StartTimerAndStopLastTimer(float second, ElapsedEventHandler handler, bool isRepeat = true)
        {
            if (checkOverTimeTimer != null)
            {
                checkOverTimeTimer.Stop();
            }

            // Seconds to milliseconds: 15 becomes 15000.
            var time = (int) (second * 1000);
            checkOverTimeTimer = new Timer();
            checkOverTimeTimer.Elapsed += handler;
            // Repeating timers, as used for the join wait, fire every interval until stopped; the
            // others fire once.
            checkOverTimeTimer.AutoReset = isRepeat;
            checkOverTimeTimer.Interval = time;
            checkOverTimeTimer.Enabled = true;
        }
    }
}
