/*
 * Holds the wire names of every protocol: s_ names are sent by ProtocolSender and c_ names are
 * received and dispatched by ProtocolDispatcher. Each value is the UTF-8 text placed before the
 * '|' separator in a frame, so it must match the server byte for byte.
 */
namespace EvroVan.Protocol
{
    // 定义协议常量，时刻要和服务器确定协议名关联性
    public static class ProtocolEnum
    {
        /// <summary>
        /// Not every s_ name has a c_ counterpart, and not every c_ name answers an s_ request;
        /// pairing depends on the server.
        /// </summary>
        public static string sLogin = "s_login";
        public static string cLogin = "c_login";
        
        public static string sEnterRoom = "s_enter_room";
        public static string cEnterRoom = "c_enter_room";
        
        public static string cUserIn = "c_user_in";
        public static string cUserOut = "c_user_out";
        
        public static string sUserReady = "s_user_ready";
        public static string cUserReady = "c_user_ready";
        
        public static string cAllReady = "c_all_ready";
        
        public static string sLoadingComplete = "s_loading_complete";
        public static string cGameStart = "c_game_start";
        
        public static string sScoreSync = "s_score_sync";
        public static string cScoreSync = "c_score_sync";
        
        public static string sUserOver = "s_user_over";
        public static string cUserOver = "c_user_over";
        public static string cGameOver = "c_game_over";

        public static string sExitRoom = "s_exit_room";

        public static string sLogout = "s_logout";
    }
}
