/*
 * Central user record holding stamina, coins, stars, cat food, the chosen theme, cat and language,
 * and the sound setting. Amounts change through Increase methods taking a signed diff, negative to
 * spend and positive to add, and each change returns a success flag.
 */
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface IUserService
    {
        /// <summary>
        /// 获取用户数据
        /// </summary>
        /// <returns></returns>
        User Get();

        /// <summary>
        /// <para>改变玩家体力 增加或者消耗</para>
        /// <para></para>
        /// <para>消耗体力时为负数</para>
        /// <para></para>
        /// <para>增加体力时为整数</para>
        /// </summary>
        bool IncreaseLife(int diff);

        /// <summary>
        /// <para>改变玩家金币 增加或者消耗</para>
        /// <para></para>
        /// <para>消耗金币时为负数</para>
        /// <para></para>
        /// <para>增加金币时为整数</para>
        /// </summary>
        bool IncreaseCoin(int diff);

        bool AddStar(int amount);

        /// <summary>
        /// 使用主题
        /// </summary>
        /// <param name="themeId"></param>
        /// <returns></returns>
        bool SetThemeId(int themeId);

        bool SetLanguage(string language);
        
        bool SetCatId(int catId);
        
        #region 设置开关
        bool SetSoundOn(bool state);

        #endregion

        #region 活动

        /// <summary>
        /// Login checks: first login today, and a new user's first login.
        /// </summary>
        bool IsTodayFirstLogin();

        bool IsNewUserFirstLogin();

        #endregion

        #region 猫粮操作

        /// <summary>
        /// <para>改变玩家猫粮 增加或者消耗</para>
        /// <para></para>
        /// <para>消耗猫粮时为负数</para>
        /// <para></para>
        /// <para>增加猫粮时为正数</para>
        /// </summary>
        bool IncreaseCatFood(int diff);

        #endregion
        
        /// <summary>
        /// Creates and saves the default record, or saves the record as a whole.
        /// </summary>
        User CreateAndSaveDefaultUser();
        void SaveUser(User dataUser);
    }
}
