/*
 * One theme card in the skin shop. updateData shows the preview, looks up the price and picks a
 * state: Using for the user's current theme, Use for free or already owned themes, and Buy
 * otherwise. updateBtnStatus then shows exactly one of the four buttons for that state. Buying
 * checks the coin balance against the cost and calls the buy service. On success it opens the
 * congratulation popup on the parent canvas and switches the card to Use; when coins are short it
 * raises the home coin-not-enough event instead.
 */
using System.Collections.Generic;
using static EvroVan.Common.Constant;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Service;
using EvroVan.ThirdPart;
using EvroVan.UI.Home;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Skin
{
    public class ThemeItem : MonoBehaviour
    {
        /// <summary>
        /// These static fields are reassigned from Facade in each card's Awake, so updateData needs
        /// at least one card to have woken first.
        /// </summary>
        private static IUserService userService;
        private static IBuyService buyService;
        private ThemeBtnState btnState;
        public GameObject buyBtn;
        private int cost;
        public GameObject getBtn;
        public GameObject getNewThemePrefab;
        private int id;
        public GameObject previewImage;
        public GameObject useBtn;
        public GameObject usingBtn;

        private void Awake()
        {
            userService = Facade.UserService;
            buyService = Facade.BuyService;
        }

        public void updateData(ThemeResource data, List<int> userOwnThemeList)
        {
            previewImage.GetComponent<Image>().sprite = data.PreviewImage;
            id = data.id;
            // The price comes from ThemeService, keyed by the resource id, not from the passed
            // resource.
            cost = Facade.ThemeService.GetThemeById(id).price;
            // The current theme wins first, so a paid theme in use shows Using without checking
            // ownership. A negative cost matches no branch and leaves the buttons as they were.
            if (id == userService.Get().themeId)
            {
                btnState = ThemeBtnState.Using;
                updateBtnStatus(btnState);
            }
            else if (cost == 0)
            {
                //主题价格为0的状态，未使用
                btnState = ThemeBtnState.Use;
                updateBtnStatus(btnState);
            }
            else if (cost > 0)
            {
                //主题价格大于0的状态
                //判断用户是否已经购买该主题
                if (userOwnThemeList != null && userOwnThemeList.Contains(id))
                    btnState = ThemeBtnState.Use;
                else
                    btnState = ThemeBtnState.Buy;

                updateBtnStatus(btnState);
            }
        }

        public void updateBtnStatus(ThemeBtnState type)
        {
            if (type == ThemeBtnState.Use)
            {
                useBtn.SetActive(true);
                usingBtn.SetActive(false);
                buyBtn.SetActive(false);
                getBtn.SetActive(false);
            }
            else if (type == ThemeBtnState.Buy)
            {
                buyBtn.SetActive(true);
                // The label shows the price as plain text, for example 120 becomes "120".
                buyBtn.GetComponentInChildren<Text>().text = string.Empty + cost;
                usingBtn.SetActive(false);
                useBtn.SetActive(false);
                getBtn.SetActive(false);
            }
            else if (type == ThemeBtnState.Get)
            {
                getBtn.SetActive(true);
                usingBtn.SetActive(false);
                buyBtn.SetActive(false);
                useBtn.SetActive(false);
            }
            else if (type == ThemeBtnState.Using)
            {
                usingBtn.SetActive(true);
                useBtn.SetActive(false);
                buyBtn.SetActive(false);
                getBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Reads from the passed card, not from this instance.
        /// </summary>
        public int getThemeItemId(ThemeItem item)
        {
            return item.id;
        }

        public ThemeBtnState getThemeItemType(ThemeItem item)
        {
            return item.btnState;
        }

        public void useBtnOnClick()
        {
            // Only sets the user's theme id; this card's button state is not refreshed here.
            userService.SetThemeId(id);
            AnalyticsManager.Instance.LogSelectContentEvent("skin_theme_use_" + id, "button");
        }

        public void buyBtnOnClick()
        {
            // A failed Buy only logs, leaving the card in the Buy state.
            if (userService.Get().coin >= cost)
            {
                Debug.Log("用户的coin：" + userService.Get().coin);
                Debug.Log("主题费用：" + cost);
                var isBuySucc = buyService.Buy(id, ItemType.Theme);
                if (isBuySucc)
                {
                    Debug.Log("购买成功");
                    ShowGetNewTheme(id);
                    btnState = ThemeBtnState.Use;
                    updateBtnStatus(btnState);
                    AnalyticsManager.Instance.LogSelectContentEvent(string.Format("success_buy_theme_{0}", id),
                        "button");
                }
                else
                {
                    Debug.Log("购买失败");
                }
            }
            else
            {
                // When coins are short, notifies the home screen and logs a click analytics event
                // tagged with the theme id.
                Home.Home.onCoinNotEnough.Invoke();
                Debug.Log("金币不足");
                AnalyticsManager.Instance.LogSelectContentEvent(string.Format("skin_theme_click_buy_{0}", id),
                    "button");
            }
        }

        public void ShowGetNewTheme(int themeId)
        {
            // Parents the popup to the nearest Canvas above this card, so the card must sit under
            // one.
            var newGetTheme = Instantiate(getNewThemePrefab, new Vector3(0f, 0f, 0f), Quaternion.identity, transform.gameObject.GetComponentInParent<Canvas>().transform)
                .GetComponent<CongratulationToGetNewSkin>();
            newGetTheme.setData(themeId);
        }

        public void UsingBtnOnClick()
        {
        }

        public void GetBtnOnClick()
        {
        }

        private void Start()
        {
        }
    }
}
