/*
 * Stages of a match room, declared in order from waiting for players to game over. No explicit
 * values are given, so they are 0 to 4 by position, and reordering them changes every stored or
 * compared number.
 */
namespace EvroVan.Enumeration
{
    public enum PkRoomStatus
    {
        /// <summary>
        /// 等待玩家进入
        /// </summary>
        WaitUserEnter,
        /// <summary>
        /// 房间满了
        /// </summary>
        RoomFull,
        /// <summary>
        /// 玩家全部准备完毕
        /// </summary>
        AllUserReady,
        /// <summary>
        /// 游戏中
        /// </summary>
        GameRunning,
        /// <summary>
        /// 游戏结束
        /// </summary>
        GameOver
    }
}
