/*
 * Provides one process-wide UnityEvent per inbound message type, which ProtocolDispatcher invokes
 * after parsing. Game code subscribes with AddListener on these static fields; because the fields
 * live for the whole application, a listener stays attached until it is removed with
 * RemoveListener.
 */
using UnityEngine.Events;

namespace EvroVan.Protocol
{
    public class ProtocolEvent
    {
        /// <summary>
        /// Each field's type fixes the message type its listeners receive, for example c_login for
        /// cLogin.
        /// </summary>
        public static CLoginUnityEvent cLogin = new CLoginUnityEvent();
        public static CEnterRoomUnityEvent cEnterRoom = new CEnterRoomUnityEvent();
        public static CUserInUnityEvent cUserIn = new CUserInUnityEvent();
        public static CUserOutUnityEvent cUserOut = new CUserOutUnityEvent();
        public static CUserReadyUnityEvent cUserReady = new CUserReadyUnityEvent();
        public static CAllReadyUnityEvent cAllReady = new CAllReadyUnityEvent();
        public static CGameStartUnityEvent cGameStart = new CGameStartUnityEvent();
        public static CScoreSyncUnityEvent cScoreSync = new CScoreSyncUnityEvent();
        public static CUserOverUnityEvent cUserOver = new CUserOverUnityEvent();
        public static CGameOverUnityEvent cGameOver = new CGameOverUnityEvent();
    }
    
    /// <summary>
    /// Each subclass closes UnityEvent over one message type, one for each field above.
    /// </summary>
    public class CLoginUnityEvent : UnityEvent<c_login> { }
    public class CEnterRoomUnityEvent : UnityEvent<c_enter_room> { }
    public class CUserInUnityEvent : UnityEvent<c_user_in> { }
    public class CUserOutUnityEvent : UnityEvent<c_user_out> { }
    public class CUserReadyUnityEvent : UnityEvent<c_user_ready> { }
    public class CAllReadyUnityEvent : UnityEvent<c_all_ready> { }
    public class CGameStartUnityEvent : UnityEvent<c_game_start> { }
    public class CScoreSyncUnityEvent : UnityEvent<c_score_sync> { }
    public class CUserOverUnityEvent : UnityEvent<c_user_over> { }
    public class CGameOverUnityEvent : UnityEvent<c_game_over> { }
}
