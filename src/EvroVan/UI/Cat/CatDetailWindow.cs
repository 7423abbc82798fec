/*
 * Shows one cat's details and lets the player level it up or put it into use. The cat arrives
 * through CatListItemRender's static click event, whose handler replaces catDetail. Start then
 * fills the texts and switches between the owned and locked panels and buttons. Later level and
 * bonus changes come in through UserCatEvent. Successful actions raise the static
 * onCatListDataChangeEvent, which CatListScrollView listens to so it can redraw. Every listener
 * added in Awake is removed in OnDestroy.
 */
using EvroVan.Common;
using EvroVan.Common.Event;
using EvroVan.ThirdPart;
using EvroVan.UI.Cat.Item;
using EvroVan.UI.Home;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EvroVan.Manager;

namespace EvroVan.UI.Cat
{
    public class CatListDataChangeEvent : UnityEvent
    {
    } 

    public class CatDetailWindow : Elvinex.UI.WindowBase
    {
        /// <summary>
        /// This event is static and shared by all windows. The cat list subscribes to it to redraw
        /// its visible rows after a level-up or a change of cat in use.
        /// </summary>
        public static readonly CatListDataChangeEvent onCatListDataChangeEvent = new CatListDataChangeEvent();
        /// <summary>
        /// These service references are static and are reassigned from the facade on every Awake.
        /// </summary>
        private static Service.IUserService userService;
        private static Service.IUserCatService userCatService;
        private static Service.ICatService catService;

        public Text catName;
        public GameObject catPreview;

        public Text catBackgroundStory;

        public GameObject catDetailBg;
        public Text catCurrentLevel;
        public Text catMaxLevel;
        public Text catAddition;
        public Text levelUpNeed;

        public GameObject catDetailBgUnlock;
        public Text catMaxLevelUnlock;

        public GameObject usingBtn;
        public GameObject useBtn;
        public GameObject noneBtn;
        public Text UpgradeText; 

        public GameObject MusicTrain;
        public GameObject MusicTrainUnlock;

        /// <summary>
        /// This default is replaced when the click event fires. For Start to show the clicked cat,
        /// setCatDetailData must run after Awake has subscribed and before Start.
        /// </summary>
        private CatVo catDetail = new CatVo();

        private void Awake()
        {
            userCatService = Common.Constant.Facade.UserCatService;
            catService = Common.Constant.Facade.CatService;
            userService = Common.Constant.Facade.UserService;
            CatListItemRender.onCatItemClickEvent.AddListener(setCatDetailData);

            UserCatEvent.onLevelChange.AddListener(RefreshLevel);
            UserCatEvent.onAdditionChange.AddListener(RefreshAddition);
            GameEvent.OnLanguageChanged.AddListener(LanguageText);
        }

        private void Start()
        {
            TransIn(null);
            catName.text = catDetail.showName;
            catBackgroundStory.text = catDetail.showBackgroundStory;
            if (catDetail.isOwn)
            {
                catPreview.GetComponent<Image>().sprite = catDetail.previewImage;
                catCurrentLevel.text = "Lv" + catDetail.level;
                catMaxLevel.text = "/" + catDetail.maxLevel;
                catAddition.text = "+" + catDetail.addition + "%";
                levelUpNeed.text = "" + catDetail.levelUpNeed;
            }
            else
            {
                catMaxLevelUnlock.text = "/" + catDetail.maxLevel;
            }

            catDetailBg.SetActive(catDetail.isOwn);
            catDetailBgUnlock.SetActive(!catDetail.isOwn);
            
            // Button states: a cat in use shows only usingBtn. An owned cat not in use shows
            // useBtn. A cat neither owned nor in use shows noneBtn.
            usingBtn.SetActive(catDetail.isUsing);
            useBtn.SetActive(catDetail.isOwn && !catDetail.isUsing);
            noneBtn.SetActive(!catDetail.isOwn && !catDetail.isUsing);
            // Localized labels are applied here, and again on every OnLanguageChanged event.
            LanguageText();
        }

        private void LanguageText()
        {
            usingBtn.GetComponentInChildren<Text>(true).text = Common.Constant.Facade.LanguageService.GetBaseShowName("Using");
            useBtn.GetComponentInChildren<Text>(true).text = Common.Constant.Facade.LanguageService.GetBaseShowName("Use");
            noneBtn.GetComponentInChildren<Text>(true).text = Common.Constant.Facade.LanguageService.GetBaseShowName("None");
            UpgradeText.text = Common.Constant.Facade.LanguageService.GetBaseShowName("Upgrade");
            MusicTrain.GetComponent<Text>().text = Common.Constant.Facade.LanguageService.GetBaseShowName("CatUpgradeAttribute");
            MusicTrainUnlock.GetComponent<Text>().text = Common.Constant.Facade.LanguageService.GetBaseShowName("CatUpgradeAttribute");
        }

        /// <summary>
        /// The new level is stored before the cost lookup, so the displayed cost belongs to the new
        /// level. The cost table is indexed by level minus one, so at level 3 the cost is entry 2
        /// of levelUpNeedCatFood.
        /// </summary>
        private void RefreshLevel(ChangeData data)
        {
            catDetail.level = data.CurrentValue;
            catCurrentLevel.text = "Lv" + catDetail.level;

            var cat = catService.GetCatById(catDetail.id);
            var catFoodNeed = cat.levelUpNeedCatFood;
            catDetail.levelUpNeed = catFoodNeed[catDetail.level - 1];
            levelUpNeed.text = "" + catDetail.levelUpNeed;
        }

        private void RefreshAddition(ChangeData data)
        {
            catDetail.addition = data.CurrentValue;
            catAddition.text = "+" + catDetail.addition + "%";
        }

        /// <summary>
        /// The sound plays whether or not the level-up succeeds. On success only the list is told
        /// to refresh, because this window's own labels update through UserCatEvent. On failure
        /// Home's cat-food-not-enough event is raised instead.
        /// </summary>
        public void LevelUpBtnClick()
        {
            CatSoundManager.PlayCatSound(catDetail.id);
            var result = userCatService.LevelUp(catDetail.id, catDetail.levelUpNeed);
            if (result)
            {
                onCatListDataChangeEvent.Invoke();
            }
            else
            {
                Home.Home.onCatFoodNotEnough.Invoke();
            }
            
        }

        /// <summary>
        /// Both the cat service and the user service record the chosen id. The buttons are swapped
        /// locally, and the analytics id is built from the cat id, so cat 7 logs "cat_use_7".
        /// </summary>
        public void UseBtnClick()
        {
            CatSoundManager.PlayCatSound(catDetail.id);
            catService.SetCatById(catDetail.id);
            userService.SetCatId(catDetail.id);
            onCatListDataChangeEvent.Invoke();
            useBtn.SetActive(false);
            usingBtn.SetActive(true);
            var paramName = string.Format("cat_use_{0}", catDetail.id);
            AnalyticsManager.Instance.LogSelectContentEvent(paramName, "button");
        }

        void setCatDetailData(CatVo catVo)
        {
            catDetail = catVo;
        }

        /// <summary>
        /// Remove is passed as the completion, so the window is destroyed only after the
        /// out-transition finishes.
        /// </summary>
        public void CloseWindow()
        {
            TransOut(Remove);
        }

        /// <summary>
        /// Listeners are told the window is being removed (with true) before the GameObject is
        /// destroyed.
        /// </summary>
        public override void Remove()
        {
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
        }

        /// <summary>
        /// Removing these is required because the events are static. Without it they would keep
        /// calling into a destroyed window.
        /// </summary>
        private void OnDestroy()
        {
            CatListItemRender.onCatItemClickEvent.RemoveListener(setCatDetailData);
            UserCatEvent.onLevelChange.RemoveListener(RefreshLevel);
            UserCatEvent.onAdditionChange.RemoveListener(RefreshAddition);
            GameEvent.OnLanguageChanged.RemoveListener(LanguageText);
        }
    }
}
