/*
 * Fills a scroll view with one ThemeItem per theme from ThemeManager. It passes along the ids of
 * the themes the user owns so each card can choose Use or Buy. After the cards, it appends two
 * empty RectTransform children under content.
 */
using System.Collections.Generic;
using static EvroVan.Common.Constant;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Service;
using UnityEngine;

namespace EvroVan.UI.Skin
{
    public class ThemeScrollViewCtrl : MonoBehaviour
    {
        /// <summary>
        /// Public and static, so the last instance to run Awake sets what every reader sees.
        /// </summary>
        public static List<ThemeResource> themes;
        public GameObject content;
        private static IItemOwnService _itemOwnService;
        public GameObject ThemeItemPrefab;
        private readonly List<int> userOwnThemeList = new List<int>();

        private void Awake()
        {
            _itemOwnService = Facade.ItemOwnService;
            themes = ThemeManager.instance.themes;
        }

        private void Start()
        {
            // Ownership is read once in Start; cards are not rebuilt here when ownership changes
            // later.
            var itemOwnList = _itemOwnService.ListItemsByType(ItemType.Theme);
            foreach (var item in itemOwnList)
            {
                userOwnThemeList.Add(item.itemId);
                Debug.Log("用户当前拥有的主题id：" + item.itemId);
            }

            foreach (var item in themes)
            {
                var themeItem = Instantiate(ThemeItemPrefab, content.transform).GetComponent<ThemeItem>();
                themeItem.updateData(item, userOwnThemeList);
            }

            var obj = new GameObject("placeholder");
            var obj2 = new GameObject("placeholder");
            obj.AddComponent<RectTransform>();
            obj.transform.SetParent(content.transform);
            obj2.AddComponent<RectTransform>();
            obj2.transform.SetParent(content.transform);
        }
    }
}
