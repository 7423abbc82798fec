/*
 * Drives the PK mode home screen: it shows trophy count, title, cat bonus and season time, and
 * runs the matchmaking flow. A match click first checks life, shows loading and arms a 7-second
 * timeout. If already logged in it enters a room directly; otherwise it checks the network and
 * enters once the login event arrives. The startMatchingBtnHasClick and matchSuccess flags are
 * shared by these handlers, and every event listener added in Start and BindEvent is removed again
 * in OnDestroy.
 */
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.Service;
using EvroVan.ThirdPart;
using EvroVan.UI.RankList;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Pk
{
    public class PkHomePage : MonoBehaviour
    {
        public Button startMatchBtn;

        private IPkModeService pkModeService;
        public UnityEvent backBtnBeClick;
        public Season currentSeason;
        public Button seasonTipsBtn;
        public Button rankingBtn;
        public Text seasonText;
        public Text trophyNumText;
        public Text lvNameText;
        public Text catPropertyText;
        public Text CompetitionText;
        public Text RankingText;
        public Text StartCompetitionText;
        
        /// <summary>
        /// True from a match click until the room is entered, the timeout fires or the network
        /// drops; OnLoginSuccess enters a room only while it is set.
        /// </summary>
        private bool startMatchingBtnHasClick = false;
        /// <summary>
        /// Set only by OnEnterRoom; MatchingOverTime reads it to decide whether the timeout still
        /// applies.
        /// </summary>
        private bool matchSuccess = false; // 匹配成功

        private void Start()
        {
            // Labels are filled once now and again whenever the language changes; the seasonText
            // this writes is replaced by SetSeasonTime straight after.
            LanguageText();
            GameEvent.OnLanguageChanged.AddListener(LanguageText);
            currentSeason = Facade.SeasonService.CurrentSeason();
            BindEvent();
            pkModeService = Facade.PkModeService;
            SetHomePageMsg();
            UserInfoEvent.onTrophyChange.AddListener(OnTrophyChange);
        }

        private void SetHomePageMsg()
        {
            ITrophyService trophyService = Facade.TrophyService;
            // The label shows how many entries the trophy collection holds.
            trophyNumText.text = trophyService.Get().Count.ToString();
            SetLvName();
            SetCatProperty();
        }

        private void SetLvName()
        {
            lvNameText.text = Facade.TrophyService.TitleNow();
        }

        private void SetSeasonTime()
        {
            string timeText = string.Empty;

            ISeasonService seasonService = Facade.SeasonService;
            Season currentSeason = seasonService.CurrentSeason();

            // A missing season gives id -1, which later shows as "?".
            int seasonId = currentSeason?.id ?? -1;

            // endTime is read as milliseconds and turned into seconds; with no season the
            // null-coalescing gives 0, which hides the label below.
            long endTimeSecond = currentSeason?.endTime / 1000 ?? 0;
            if (endTimeSecond == 0)
            {
                Debug.LogWarning("tester -> serson end time is 0");
                seasonText.gameObject.SetActive(false);
                return;
            }

            // Both timestamps are in seconds, since GetTimeStampNow is divided by 1000 too.
            int remainingTime =
                Elvinex.Util.TimeUtil.ComputeDayByTwoTimeStamp(Elvinex.Util.TimeUtil.GetTimeStampNow() / 1000,
                    endTimeSecond);
            
            seasonText.gameObject.SetActive(true);
            var showText = Facade.LanguageService.GetBaseShowName("SeasonRemainingTime");
            
            // The localized text holds the placeholders [$1] and [$2]; for season 3 with 5 days
            // left they become "3" and "5", and a non-positive id or negative day count shows "?".
            showText = showText.Replace("[$1]", seasonId > 0 ? seasonId.ToString() : "?");
            showText = showText.Replace("[$2]", remainingTime >= 0 ? remainingTime.ToString() : "?");
            
            seasonText.text = showText;
        }

        private void SetCatProperty()
        {
            string propertyStr = string.Empty;
            int catId = Facade.UserService.Get().catId;
            UserCat userCat = Facade.UserCatService.GetByCatId(catId);
            string catName = Facade.CatService.GetCatById(catId).name;
            // For a level 3 cat with a 10 addition this reads "Lv3 <cat name> score + 10%".
            propertyStr = "Lv" + userCat.level + " " + catName + " score + " + userCat.addition + "%";
            catPropertyText.text = propertyStr;
        }

        private void CheckToShowReward()
        {
            // The window is opened from the callback, so it appears only when the service invokes
            // it with the last season's reward.
            Facade.SeasonService.GetLastSeasonReward((levelString, coinReward, catFoodReward) =>
            {
                SeasonRewardWindow seasonRewardWindow = (SeasonRewardWindow) WindowManager.Show("SeasonRewardWindow", 0.6f);
                seasonRewardWindow.updateView(levelString, coinReward, catFoodReward);
            });
            AnalyticsManager.Instance.LogSelectContentEvent("pk_show_ranking", "button");
        }
        
        public void StartMatchingBtnBeClick()
        {
            EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
            // Without enough life the GetPower window opens and nothing else happens: no loading,
            // no flag and no analytics.
            if(!CheckLifeIsEnough())
                return;
            ShowLoading();
            startMatchingBtnHasClick = true;

            // When not logged in, the room is entered later by OnLoginSuccess, which the login
            // event calls and which needs startMatchingBtnHasClick set above.
            if (pkModeService.GetIsHasLogin())
            {
                Debug.Log("已经登录了");
                pkModeService.SEnterRoom();
            }
            else
            {
                pkModeService.TryCheckNetwork();
            }
            
            AnalyticsManager.Instance.LogSelectContentEvent("pk_start", "button");
        }

        private bool CheckLifeIsEnough()
        {
            // Matching needs at least 2 life; the life is deducted only after a room is entered,
            // in OnEnterRoom.
            if (Facade.UserService.Get().life >= 2)
            {
                return true;
            }
            WindowManager.Show(WindowEnum.getPower);
            return false;
        }

        /// <summary>
        /// The count argument is ignored; trophies and title are read again from the service.
        /// </summary>
        private void OnTrophyChange(int count)
        {
            ITrophyService trophyService = Facade.TrophyService;
            trophyNumText.text = trophyService.Get().Count.ToString();
            lvNameText.text = Facade.TrophyService.TitleNow();
        }

        public void ShowLoading()
        {
            WindowManager.ShowLoading();
            matchSuccess = false;
            // Invoke calls by method name, so renaming MatchingOverTime would silently disable the
            // 7-second timeout.
            Invoke("MatchingOverTime", 7);
        }

        public void MatchingOverTime()
        {
            // A room entered within the 7 seconds makes the timeout do nothing.
            if (matchSuccess)
            {
                return;
            }
            Debug.Log("tester: -> matching over time!");
            matchSuccess = false;
            startMatchingBtnHasClick = false;
            string errString = Facade.LanguageService.GetBaseShowName("NetworkError");
            WindowManager.ShowTip(errString, 3);
            WindowManager.HideLoading();
            AnalyticsManager.Instance.LogSelectContentEvent("pk_home_network_error", "network");
        }

        public void OnLoginSuccess()
        {
            Debug.Log("tester -> onlogin outside");
            if (startMatchingBtnHasClick)
            {
                Debug.Log("tester -> onlogin inside");
                pkModeService.SEnterRoom();
            }
        }

        public void OnEnterRoom()
        {
            matchSuccess = true;
            startMatchingBtnHasClick = false;
            WindowManager.HideLoading();
            
            // 减法
            Facade.UserService.IncreaseLife(-PkConfig.PkEnergyCost);
        }

        public void OnNetworkDisconnect()
        {
            WindowManager.HideLoading();
            matchSuccess = false;
            startMatchingBtnHasClick = false;
            string errString = Facade.LanguageService.GetBaseShowName("NetworkError");
            WindowManager.ShowTip(errString, 3);           
            AnalyticsManager.Instance.LogSelectContentEvent("pk_home_network_disconnect", "network");
        }

        private void OnEnable()
        {
            SetCatProperty();
            // OnEnable runs each time the page is activated, so the season data is reloaded and
            // the reward check repeated on every return to this page.
            Facade.SeasonService.LoadDataFromServer(() =>
            {
                currentSeason = Facade.SeasonService.CurrentSeason();
                CheckToShowReward();
                // The callback may arrive after this page is no longer active, in which case the
                // season label is left alone.
                if (FindObjectOfType<PkHomePage>() == null)
                    return;
                SetSeasonTime();
            });
        }

        private void BindEvent()
        {
            startMatchBtn.onClick.AddListener(StartMatchingBtnBeClick);
            PkEvent.enterRoom.AddListener(OnEnterRoom);
            PkEvent.login.AddListener(OnLoginSuccess);
            // A second language listener refreshes the title, next to the LanguageText one added
            // in Start.
            GameEvent.OnLanguageChanged.AddListener(SetLvName);

            seasonTipsBtn.onClick.AddListener(() =>
            {
                EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
                WindowManager.Show("FightDescriptionPage");
                AnalyticsManager.Instance.LogSelectContentEvent("pk_description", "button");
            });

            rankingBtn.onClick.AddListener(() =>
            {
                EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
                WindowManager.Show("RankListPage");
                AnalyticsManager.Instance.LogSelectContentEvent("pk_ranking", "button");
            });
            
            PkEvent.networkDisconect.AddListener(OnNetworkDisconnect);
        }

        private void LanguageText()
        {
            CompetitionText.text = Facade.LanguageService.GetBaseShowName("Competition");
            RankingText.text = Facade.LanguageService.GetBaseShowName("Ranking");
            StartCompetitionText.text = Facade.LanguageService.GetBaseShowName("StartCompetition");
            seasonText.text = Facade.LanguageService.GetBaseShowName("SeasonRemainingTime");
            SetSeasonTime();
        }

        private void OnDestroy()
        {
            PkEvent.login.RemoveListener(OnLoginSuccess);
            PkEvent.enterRoom.RemoveListener(OnEnterRoom);
            PkEvent.networkDisconect.RemoveListener(OnNetworkDisconnect);
            GameEvent.OnLanguageChanged.RemoveListener(SetLvName);
            GameEvent.OnLanguageChanged.RemoveListener(LanguageText);
            UserInfoEvent.onTrophyChange.RemoveListener(OnTrophyChange);
        }
    }
}
