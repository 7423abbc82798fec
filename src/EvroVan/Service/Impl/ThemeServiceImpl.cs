/*
 * Loads the theme config at init and serves it as a whole list or by id, filling an id cache
 * lazily as themes are looked up.
 */
using Elvinex.BeanContainer;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using System.Collections.Generic;
using UnityEngine;

namespace EvroVan.Service.Impl
{
    [Service]
    public class ThemeServiceImpl : IInnerThemeService, IThemeService
    {
        private List<Theme> themeListCache;
        private Dictionary<int, Theme> themeDictionaryCache;
        public List<Theme> ListThemes()
        {
            return themeListCache;
        }

        public Theme GetThemeById(int themeId)
        {
            // The first lookup of an id scans the list and stores the result. When no theme
            // matches, Find's default value is stored, so an unknown id is cached and returned as
            // that default.
            if (themeDictionaryCache.ContainsKey(themeId))
            { 
                return themeDictionaryCache[themeId];
            }
            
            Theme theme = themeListCache.Find(c => c.id == themeId);
            themeDictionaryCache.Add(themeId, theme);
            
            return themeDictionaryCache[themeId];
        }

        [Init(Order = ServiceInitOrderConstant.THEME_SERVICE)]
        public void Init()
        {
            themeListCache = LoadThemeList();
            themeDictionaryCache = new Dictionary<int, Theme>();
        }
        
        private List<Theme> LoadThemeList()
        {
            Debug.Log("Load Theme Data");
            return JsonManager.Load<List<Theme>>(ConfigResourceName.Theme);
        }
    }
}
