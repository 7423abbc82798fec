/*
 * Lists the ways a player can come to hold an item: free, bought with coins or cat food, earned
 * from a task, an achievement, a level or a favor threshold, drawn in a lottery, or unlocked from
 * pieces. Free is 0, so an unset value of this type reads as free.
 */
namespace EvroVan.Enumeration
{
    public enum ItemTakeType
    {
        /// <summary>
        /// 免费
        /// </summary>
        Free = 0,
        /// <summary>
        /// 花费金币购买
        /// </summary>
        Coin = 1,
        /// <summary>
        /// 任务
        /// </summary>
        Task = 2,
        /// <summary>
        /// 抽奖
        /// </summary>
        LotteryDraw = 3,
        /// <summary>
        /// 碎片解锁
        /// </summary>
        PieceUnlock = 4,
        /// <summary>
        /// 等级达到获得
        /// </summary>
        LevelUnlock = 5,
        /// <summary>
        /// 成就获得
        /// </summary>
        Achievement = 6,
        /// <summary>
        /// 花费猫粮购买
        /// </summary>
        CatFood = 7,
        /// <summary>
        /// 达成好感度
        /// </summary>
        FavorUnlock = 8
    }
}
