/*
 * Theme list and lookup by id; the theme in use is set through IUserService.SetThemeId.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface IThemeService
    {
        /// <summary>
        /// 获取主题
        /// </summary>
        List<Theme> ListThemes();

        /// <summary>
        /// 通过id获取主题数据
        /// </summary>
        Theme GetThemeById(int themeId);
    }
}
