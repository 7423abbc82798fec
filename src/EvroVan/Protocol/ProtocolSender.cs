/*
 * Builds and sends every client-to-server request. Each method logs the request with a ">>"
 * prefix, fills the matching s_ protobuf message, serializes it with ToByteArray, and passes it to
 * ProtocolManager.Request under the s_ name from ProtocolEnum. No method waits for a reply;
 * responses arrive later through ProtocolDispatcher and the ProtocolEvent listeners. The int
 * parameters are cast to the uint protobuf fields.
 */
using Google.Protobuf;
using EvroVan.Common.Event;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Protocol
{
    public static class ProtocolSender
    {
        public static void Login(int userId, string token)
        {
            UnityEngine.Debug.LogFormat(">>Login: userId={0}", userId);
            // In C#'s default unchecked context, a negative userId wraps around, for example -1
            // becomes 4294967295; the same holds for catId and score below.
            var request = new s_login() { UserId = (uint)userId, Token = token };
            ProtocolManager.Request(ProtocolEnum.sLogin, request.ToByteArray());
        }

        public static void EnterRoom(int catId)
        {
            UnityEngine.Debug.LogFormat(">>enter room with catId:{0}", catId);
            var request = new s_enter_room() {CatId = (uint)catId};
            ProtocolManager.Request(ProtocolEnum.sEnterRoom, request.ToByteArray());
        }

        public static void UserReady()
        {
            UnityEngine.Debug.LogFormat(">>user ready");
            // The message is sent with no fields set, so the frame carries the protocol name and
            // little or no payload.
            var request = new s_user_ready();
            ProtocolManager.Request(ProtocolEnum.sUserReady, request.ToByteArray());
        }

        public static void LoadingComplete()
        {
            UnityEngine.Debug.LogFormat(">>loading complete");
            var request = new s_loading_complete();
            ProtocolManager.Request(ProtocolEnum.sLoadingComplete, request.ToByteArray());
        }

        public static void ScoreSync(int score)
        {
            UnityEngine.Debug.LogFormat(">>sync score: {0}", score);
            var request = new s_score_sync() {Score = (uint)score};
            ProtocolManager.Request(ProtocolEnum.sScoreSync, request.ToByteArray());
        }
        
        public static void UserOver(bool isWin)
        {
            UnityEngine.Debug.LogFormat(">>user over, is finish:{0}", isWin);
            // The isWin argument is written to the Finish field, which the log line calls "is
            // finish".
            var request = new s_user_over() {Finish = isWin};
            ProtocolManager.Request(ProtocolEnum.sUserOver, request.ToByteArray());
        }

        public static void ExitRoom()
        {
            UnityEngine.Debug.LogFormat(">>exit room");
            var request = new s_exit_room();
            ProtocolManager.Request(ProtocolEnum.sExitRoom, request.ToByteArray());
        }

        public static void LogOut()
        {
            UnityEngine.Debug.LogFormat(">>log out");
            // An s_logout with no unknown fields serializes to zero bytes, so the frame is just
            // "s_logout" followed by '|'.
            var request = new s_logout();
            ProtocolManager.Request(ProtocolEnum.sLogout, request.ToByteArray());
        }
    }
}
