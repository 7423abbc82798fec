/*
 * Tab bar that pairs each button in btns with the page at the same index in pages, so pages needs
 * at least as many entries as btns. Pairs are built and click listeners added in Awake, and Start
 * selects the first pair, so btns must not be empty. Selecting a pair hides every page and resets
 * every button to the unselected sprite or HomeBottomButton state where present. It then shows the
 * chosen page and marks its button.
 */
using System;
using System.Collections.Generic;
using EvroVan.UI.Home;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Skin
{
    public class Skin_Page
    {
        public Button button;
        public GameObject page;
    }

    public class SkinPageSwitchBar : MonoBehaviour
    {
        private readonly List<Skin_Page> skin_pages = new List<Skin_Page>();

        private Skin_Page currentSelected;
        public List<Button> btns = new List<Button>();

        public Sprite SelectedSprite;
        public Sprite unSelectedSprite;
        public List<GameObject> pages = new List<GameObject>();

        private void Awake()
        {
            combinePage2Btn();
            registerBtnsClickEvent();
        }

        private void Start()
        {
            selectOne(skin_pages[0]);
        }

        private void Update()
        {
        }

        private void combinePage2Btn()
        {
            for (var i = 0; i < btns.Count; i++)
            {
                var skin_page = new Skin_Page();
                skin_page.button = btns[i];
                skin_page.page = pages[i];
                skin_pages.Add(skin_page);
            }
        }

        private void registerBtnsClickEvent()
        {
            skin_pages.ForEach(skin_page => skin_page.button.onClick.AddListener(() =>
            {
                if (!currentSelected.Equals(skin_pages)) selectOne(skin_page);
            }));
        }

        public void selectOne(Skin_Page skin_Page)
        {
            skin_pages.ForEach(sp =>
            {
                // When no sprite is assigned, the swap is skipped and the button image stays as it
                // is.
                if (unSelectedSprite) sp.button.GetComponent<Image>().sprite = unSelectedSprite;

                if (sp.button.GetComponent<HomeBottomButton>()) sp.button.GetComponent<HomeBottomButton>().setSelectState(false);

                sp.page.SetActive(false);
            });
            // Recorded before the chosen page is activated; the click listeners read it to compare
            // against the clicked pair.
            currentSelected = skin_Page;

            skin_Page.page.SetActive(true);
            if (SelectedSprite) skin_Page.button.GetComponent<Image>().sprite = SelectedSprite;

            if (skin_Page.button.GetComponent<HomeBottomButton>()) skin_Page.button.GetComponent<HomeBottomButton>().setSelectState(true);
        }
    }
}
