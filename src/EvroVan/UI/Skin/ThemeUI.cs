/*
 * Theme selection window. Start adds every ThemeManager theme to the ThemeHList as a 500x650 item,
 * with 300-unit spacers at both ends. On each selection change it updates the theme name and fades
 * out the blur overlay. When the fade ends, it renders the blur camera once with the HomeTheme
 * background shifted -1 on Z, restores the background, shows the use button only for owned themes,
 * and fades both back in. The back and use buttons both close the window and return home.
 */
using System.Collections.Generic;
using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Service;
using EvroVan.UI.Home;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Skin
{
    public class ThemeUI : WindowBase
    {
        private GameObject background;
        public Image blurImage;
        public Camera blurCamera;
        public ThemeHList listView;
        public Text themeName;

        public Button userButton;

        public GameObject itemTemplete;
        private IItemOwnService itemOwnService;
        private List<ThemeResource> themes;
        private int usingThemeId;

        private void Awake()
        {
            itemOwnService = Facade.ItemOwnService;
            themes = ThemeManager.instance.themes;
            listView.OnSelectChange.AddListener(OnListSelectChange);
        }


        private void Start()
        {
            foreach (var item in themes)
            {
                Debug.Log("theme::::::::::::::::::::::" + item.name);
                listView.AddItemData(item, new Vector2(500, 650), itemTemplete);
            }

            listView.SetSpacer(300, 300);
        }

        public void OnListSelectChange(int selectIndex)
        {
            // selectIndex indexes the same themes list that Start fed to the list view, so the two
            // stay in the same order.
            themeName.text = themes[selectIndex].name;

            // Needs a HomeTheme in the scene; it is looked up again on every selection change.
            background = FindObjectOfType<HomeTheme>().gameObject;
            // This -1 Z shift is undone by the +1 after the blur render, so the background ends
            // where it started once the fade completes.
            background.transform.position += new Vector3(0, 0, -1);
            blurImage.DOFade(0f, 1f).OnComplete(() =>
            {
                blurCamera.transform.position = Vector3.zero;
                blurCamera.gameObject.SetActive(true);
                blurCamera.Render();
                blurCamera.gameObject.SetActive(false);
                background.transform.position += new Vector3(0, 0, 1);

                //当前选中主题已经拥有
                if (itemOwnService.GetItemCountByItemIdAndType(themes[selectIndex].id, ItemType.Theme) != 0)
                    userButton.gameObject.SetActive(true);
                else
                    userButton.gameObject.SetActive(false);

                userButton.GetComponent<Image>().DOFade(1, 0.5f);
                blurImage.DOFade(1f, 0.5f);
            });
        }

        public void OnBackButtonClick()
        {
            Remove();
            WindowManager.GoHome();
        }

        /// <summary>
        /// Does not set the theme itself; like the back button, it only closes the window and goes
        /// home.
        /// </summary>
        public void OnUseButtonClick()
        {
            Remove();
            WindowManager.GoHome();
        }
    }
}
