/*
 * Drives the screen for a multiplayer PK round. PlaySong loads the song's play data, fills the top
 * score bar with one slot per room user (the local user first) and tells the PK service that
 * loading is done. The service's gameStart event, or its start-wait timeout, shows the countdown
 * window, and the game starts when that countdown completes. Local points come in through
 * GameEvent.OnGetScore, are scaled by the game's speed rate and the cat's bonus, then shown and
 * sent to the service; remote scores and user-over events re-sort the bar. A local win or loss
 * reports game over and starts a 3-second watchdog, and the local user-over event or a network
 * error opens PkGameOverPage.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using EvroVan.Game;
using EvroVan.Service;
using EvroVan.VO;
using EvroVan.Common.Event;
using EvroVan.Manager;
using static EvroVan.Common.Constant;
using EvroVan.Manager.Audio;
using EvroVan.AdSDK;
using UnityEngine;
using UnityEngine.UI;
using EvroVan.ThirdPart;

namespace EvroVan.UI.Game
{
    public class PkGameUI : MonoBehaviour
    {
        private IPlaySongLogService playSongLogService;
        private SongVO songVo;
        public GameObject bigStarPrefab;
        public RectTransform viewContainor;
        public Button backButton;
        public PkGame game;
        public Text scoreText;
        public GameObject starEmpty;
        public GameObject timeCounterPrefab;
        public GameObject giftBoxPrefab;
        public SongPlayData songJsonData;
        public GameObject firstTimeTIpsWord;
        public GameObject[] topUserItem;
        /// <summary>
        /// Every user in the room, with the local user at index 0; entry i is bound to
        /// topUserItem[i] in SetUserItemList.
        /// </summary>
        public List<UserItem> userItemList = new List<UserItem>();
        /// <summary>
        /// Users still playing: sorted by score and moved into slots by CheckTopItemRankingPos, and
        /// an entry is removed when that remote user's over event arrives.
        /// </summary>
        public List<UserItem> aliveUserItemList = new List<UserItem>();
        private int displayScore;
        /// <summary>
        /// Running score including the cat bonus, kept as a float so fractional gains from the
        /// rates add up; it is truncated to int only for display and sync.
        /// </summary>
        private float realScore;
        private int starCount;
        private int[] starRankTable;
        private int thisGameGetCoinNum;
        private int totalKeyCount;
        private int giftBoxGetCount;
        private bool _isWin;
        private bool isFirstTime;
        private bool InterstitialAdHasCallBack;
        private IPkModeService pkModeService;
        private int myUserId;
        /// <summary>
        /// Set by game.speedRateChange (see BindEvent); it starts at 1, so points are unscaled
        /// until the game reports a rate.
        /// </summary>
        private float speedGetScoreRate = 1.0f;
        private float catGetScoreRate;
        /// <summary>
        /// Sum of speed-scaled gains without the cat bonus; GetCatExtraScore subtracts it from
        /// realScore to get the cat's share.
        /// </summary>
        private float scoreNotCatRate;
        /// <summary>
        /// Handle of the watchdog started on local game over, so OnUserOver can stop it when the
        /// local user's over event arrives.
        /// </summary>
        private Coroutine checkUserOverOverTime = null;
        /// <summary>
        /// Starting local positions of the top-bar slots by index; slot i is where the user
        /// currently ranked i+1 is placed.
        /// </summary>
        public List<Vector3> userItemPosList = new List<Vector3>();

        /// <summary>
        /// Local game events are subscribed here and removed in OnDestroy; PK service events are
        /// bound later, in PlaySong.
        /// </summary>
        void Awake()
        {
            GameManager.Init();
            GameEvent.OnGameLose.AddListener(OnGameLose);
            GameEvent.OnGameWin.AddListener(OnGameWin);
            GameEvent.OnGetScore.AddListener(OnGetScore);
            GameEvent.OnGetGiftBox.AddListener(OnGiftBoxClick);
            KeyNodeEvent.onKeyTouch.AddListener(OnKeyTouch);
            fitIphoneX();
        }

        void Start()
        {
            playSongLogService = Facade.PlaySongLogService;
            pkModeService = Facade.PkModeService;
            SetCatGetScoreRate();
        }


        /// <summary>
        /// The cat's addition is a percentage turned into a fraction: an addition of 20 gives 0.2,
        /// so every scaled point earns 1.2.
        /// </summary>
        private void SetCatGetScoreRate() {
            var myData = pkModeService.GetMyPkUserData();
            var catId = myData.catId;
            var cat = Facade.UserCatService.GetByCatId(catId);
            catGetScoreRate = cat.addition;
            catGetScoreRate = catGetScoreRate / 100;
            Debug.LogFormat("tracer -> current cat get score rate: {0}", catGetScoreRate);
        }

        void fitIphoneX()
        {
            // Aspects below 0.48, e.g. 1125/2436 ≈ 0.46, move the container's top edge down by 80
            // units.
            if (Camera.main.aspect < 0.48f)
            {
                viewContainor.offsetMax = new Vector2(0, -80);
            }
        }

        /// <summary>
        /// Items are bound to their slot objects before score texts, head images and saved
        /// positions are set, because all three read those bindings; SLoadingComplete is sent after
        /// the PK listeners are bound.
        /// </summary>
        public void PlaySong(SongVO song)
        {
			this.songVo = song;
			songJsonData = Facade.SongService.GetSongPlayDataBySongId (songVo.id);
            game.LoadTheme(song.themeId);
            totalKeyCount = songJsonData.getTotalKeyCount();
            // Five thresholds from the key count: with 90 keys the table is 30, 60, 89, 135, 179.
            starRankTable = new int[5] {
                totalKeyCount / 3,
                totalKeyCount / 3 * 2,
                totalKeyCount - 1,
                totalKeyCount + totalKeyCount / 2,
                totalKeyCount * 2 - 1,
            };
            Debug.Log("init star rank table: " + starRankTable[0] + "," + starRankTable[1] + "," + starRankTable[2] + "," + starRankTable[3] + "," + starRankTable[4]);
            myUserId = pkModeService.GetMyPkUserData().userId;
            BindPkEvent();
            BindEvent();
            SetUserItemList();
            UpdateAllScoreText();
            SetTopAllHeadImg();
            SaveAllItemPos();
            pkModeService.SLoadingComplete();

            BgAudioManager.StopBgSoundSlowly();
        }

        /// <summary>
        /// Appends one position per user item, so index i matches topUserItem[i] as bound in
        /// SetUserItemList.
        /// </summary>
        public void SaveAllItemPos()
        {
            foreach (var userItem in userItemList)
            {
                userItemPosList.Add(userItem.container.transform.localPosition);
            }
        }

        void SetUserItemList()
        {
            PkUserData myUserData = pkModeService.GetMyPkUserData();
            List<PkUserData> otherUserDataList = pkModeService.GetRoomAllUserData();
            // The local user is added first and skipped when met again in the room list, so they
            // always get topUserItem[0]; topUserItem needs at least as many entries as users or
            // indexing throws.
            userItemList.Add(new UserItem(myUserData));
            foreach (var otherUserData in otherUserDataList)
            {
                if (otherUserData.userId == myUserData.userId) continue;
                userItemList.Add(new UserItem(otherUserData));
            }

            for (int i = 0; i < userItemList.Count; i++)
            {
                // Each slot needs HeadImgBg/mask/HeadImage and ScoreText children; if one is
                // missing, Find returns null and this line throws.
                var imgComp = topUserItem[i].transform.Find("HeadImgBg").transform.Find("mask").transform.Find("HeadImage").GetComponent<Image>();
                var scoreTextComp = topUserItem[i].transform.Find("ScoreText").GetComponent<Text>();
                userItemList[i].container = topUserItem[i];
                userItemList[i].scoreText = scoreTextComp;
                userItemList[i].headImg = imgComp;
                userItemList[i].score = 0;
                aliveUserItemList.Add(userItemList[i]);
            }
        }

        void SetTopAllHeadImg()
        {
            foreach (var item in userItemList)
            {
                // An exception for one user leaves that head image as it was and the loop moves on
                // to the next user.
                try
                {
                    var headImg = item.headImg;
                    headImg.sprite = PkHeadImgManager.GetHeadSpriteByUserId(item.userData.userId);
                    headImg.color = new Color(1, 1, 1, 1);
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Shows the score carried in each user's PkUserData, not the UserItem.score field that
        /// SetUserItemScoreById keeps.
        /// </summary>
        public void UpdateAllScoreText()
        {
            foreach (var item in userItemList)
            {
                item.scoreText.text = item.userData.score + string.Empty;
            }
        }

        /// <summary>
        /// Greys every Image under the slot and moves it to the slot for its final ranking; ranking
        /// is 1-based, so ranking 1 takes userItemPosList[0].
        /// </summary>
        private void SetUserLoseStatus(PkUserOverData userOverData)
        {
            var container = GetUserItemByUserId(userOverData.userId).container;
            var imageComponents = container.GetComponentsInChildren<Image>();
            foreach (var image in imageComponents)
            {
                var c = new Color(0.5f, 0.5f, 0.5f, 1.0f);
                image.color = c;
            }
            //换到该玩家排名对应的位置
            container.transform.localPosition = userItemPosList[userOverData.ranking-1];
            GetUserItemByUserId(userOverData.userId).scoreText.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        }

        public void SetUserItemScoreById(int userId, int userScore)
        {
            var userItem = GetUserItemByUserId(userId);
            userItem.score = userScore;
            userItem.scoreText.text = userItem.score + string.Empty;
            CheckTopItemRankingPos();
        }

        /**
         * 按照分数高低动态调换Item排序
         */
        public void CheckTopItemRankingPos()
        {
            // Descending by score; List.Sort is not stable, so users with equal scores may trade
            // slots between calls.
            aliveUserItemList.Sort((x, y) => y.score.CompareTo(x.score));
            for (int i = 0; i < aliveUserItemList.Count; i++)
            {
                // Stops once there are more alive users than saved slot positions.
                if (userItemPosList.Count < i+1) return;
                aliveUserItemList[i].container.transform.localPosition = userItemPosList[i];
            }
        }

        public void BindPkEvent()
        {
            // gameStart and waitingGameStartOverTime both lead to OnPkGameStart, so the countdown
            // shows when either one fires; RemovePkEvent removes the same six handlers.
            PkEvent.gameStart.AddListener(OnPkGameStart);
            PkEvent.scoreSync.AddListener(OnPkUserScoreChange);
            PkEvent.userOver.AddListener(OnUserOver);
            PkEvent.loadRemoteHeadImgComplete.AddListener(OnHeadImgLoadComplete);
            PkEvent.waitingGameStartOverTime.AddListener(OnPkGameStart);
            PkEvent.networkDisconect.AddListener(OnNetworkDisconnect);
        }

        public void RemovePkEvent()
        {
            PkEvent.gameStart.RemoveListener(OnPkGameStart);
            PkEvent.scoreSync.RemoveListener(OnPkUserScoreChange);
            PkEvent.userOver.RemoveListener(OnUserOver);
            PkEvent.loadRemoteHeadImgComplete.RemoveListener(OnHeadImgLoadComplete);
            PkEvent.waitingGameStartOverTime.RemoveListener(OnPkGameStart);
            PkEvent.networkDisconect.RemoveListener(OnNetworkDisconnect);
        }

        public void OnPkGameStart()
        {
            //这就可以游戏
            showPrepareUI();
        }

        public void OnPkUserScoreChange(PkScoreSyncData scoreSyncData)
        {
            var userItem = GetUserItemByUserId(scoreSyncData.userId);
            SetUserItemScoreById(scoreSyncData.userId, scoreSyncData.score);
        }

        public void OnUserOver(PkUserOverData userOverData)
        {
            // For the local user, the result page opens at once and the watchdog is stopped; for
            // anyone else, their slot gets the final score, leaves the alive list and is greyed
            // into its ranking slot, and the remaining alive users are re-sorted into slots.
            if (userOverData.userId == myUserId)
            {
                //跳转到结算界面
                //直接跳走，关闭通信事件监听
                ShowPkGameOverPage();
                if (checkUserOverOverTime != null) {
                    StopCoroutine(checkUserOverOverTime);
                }
            }
            else
            {
                //改变 userItem状态, 改变容器位置
                for (int i = 0; i < aliveUserItemList.Count; i++)
                {
                    if(aliveUserItemList[i].userData.userId == userOverData.userId)
                    {
                        aliveUserItemList[i].scoreText.text = userOverData.score.ToString();
                        aliveUserItemList.Remove(aliveUserItemList[i]);
                    }
                }
                SetUserLoseStatus(userOverData);
                //重新调整位置
                CheckTopItemRankingPos();
                EffectAudioManager.playSound(EffectSound.PkOtherPlayerDie, 1, "audios/effect_sounds");
            }
        }

        /// <summary>
        /// Runs when a remote head image finishes loading; user ids not in the room are ignored.
        /// </summary>
        private void OnHeadImgLoadComplete(int userId) {
            var userItem = GetUserItemByUserId(userId);
            if (userItem == null) return;
            userItem.headImg.sprite = PkHeadImgManager.GetHeadSpriteByUserId(userId);
        }

        public void OnNetworkDisconnect() {
            ProcessNetworkError();
        }

        /// <summary>
        /// Shows a 3-second tip, stops the game and opens the result page 2 seconds later; Invoke
        /// finds the method by its name string, so renaming ShowPkGameOverPage stops this call
        /// without a compile error.
        /// </summary>
        public void ProcessNetworkError() {
            Debug.LogWarning("PK scene on network error!! go to the over page");
            string noticeText = Facade.LanguageService.GetBaseShowName("NetworkError");
            WindowManager.ShowTip(noticeText,3f);
            game.NetworkErrorAndStopGame();
            Invoke("ShowPkGameOverPage", 2f);
            // Removing the handler means a later disconnect event no longer reaches this method.
            PkEvent.networkDisconect.RemoveListener(OnNetworkDisconnect);
            AnalyticsManager.Instance.LogSelectContentEvent("pk_gameui_process_network_error", "network");
        }

        private void ShowPkGameOverPage() {
            this.RemovePkEvent();
            // All PK events are unbound before the page is shown; the page is then given the cat's
            // share of the score.
            var gameOverPage = WindowManager.Show("PkGameOverPage", 0.5f) as PkGameOverPage;
            gameOverPage.SetExtraScore(GetCatExtraScore());
        }

        public void showPrepareUI()
        {
            // Resets the gift count and the local score to 0, which also syncs 0 to the service,
            // before the countdown window appears.
            giftBoxGetCount = 0;
            UpdateScore(0);
            EffectAudioManager.playSound(EffectSound.SingleGameCountDown, 1, "audios/effect_sounds");
            var ui = WindowManager.Show("PkPreparePlayUI",0.45f) as PkPreparePlayUi;
            // If the window could not be shown as a PkPreparePlayUi, no countdown listener is
            // added and the game is not started.
            if (!ui)
            {
                return;
            }
            ui.updateData(songVo);
            // When the countdown completes, auto play is turned off and NewStart launches the
            // round.
            ui.countDownCompleteEvent.AddListener(() =>
            {
                game.AutoPlay = false;
                NewStart();
                game.HitLineFlash();
            });

        }

        public void setFirstTimeTipsWordPos()
        {
            firstTimeTIpsWord.transform.position = game.HitLine.transform.position;
        }

        void NewStart()
        {
            // Starts the song, marks the game as running and hides the single-player score text;
            // the Android audio player preloaded here is released again in OnGameLose and
            // OnGameWin.
            game.PlaySong(songVo, songJsonData);
            game.SetGameRunningStatus(true);
            game.CatTransIn();
            game.HitLineFlash();
            scoreText.gameObject.SetActive(false);
            AndroidAudioTrackPlayer.preloadAudioPlayer(44100);
        }

        private void OnGetScore(int s)
        {
            // Example: s = 10, speed rate 1.5, cat rate 0.2 gives diff 15, so realScore grows by
            // 18 and scoreNotCatRate by 15; the display uses the truncated total, so fractions
            // carry over to later hits.
            var diffScore = s * speedGetScoreRate;
            realScore += diffScore + diffScore * catGetScoreRate;
            scoreNotCatRate += diffScore;
            var score = (int)realScore;
            Debug.LogFormat("tracer -> real score: {0}, display score: {1}", realScore, score);
            UpdateScore(score);
        }

        /// <summary>
        /// On each score change this updates the local slot, re-sorts the bar and pushes the value
        /// to the service.
        /// </summary>
        private void UpdateScore(int s)
        {
            displayScore = s;
            SetUserItemScoreById(myUserId, displayScore);
            pkModeService.SLocalUserScoreSync(s);

        }
		

        void OnKeyTouch(KeyNode node)
        {
            int section = node.sectionIndex;
            int key = node.keyStartIndex + node.keyCount - 1;
            int progressIndex = songJsonData.getTotalProgressIndex(section, key) + totalKeyCount * game.PlayCount;
        }

        /// <summary>
        /// Lose and win differ only in the flag sent to the service; both stop the game, drop the
        /// disconnect handler and release the Android audio player.
        /// </summary>
        void OnGameLose()
        {
            ReportGameOverAndCheckIsOverTime(false);
            game.SetGameRunningStatus(false);
            PkEvent.networkDisconect.RemoveListener(OnNetworkDisconnect);
            AndroidAudioTrackPlayer.releaseAudioPlayer();
        }

        void OnGameWin()
        {
            ReportGameOverAndCheckIsOverTime(true);
            game.SetGameRunningStatus(false);
            PkEvent.networkDisconect.RemoveListener(OnNetworkDisconnect);
            AndroidAudioTrackPlayer.releaseAudioPlayer();

        }

        /// <summary>
        /// A copy of the gift box is spawned at the tapped box's position and flies to the cat; the
        /// tapped box itself is not moved here.
        /// </summary>
        void OnGiftBoxClick(GiftBox gift)
        {

            var newGift = Instantiate(giftBoxPrefab).GetComponent<GiftBox>();
            newGift.transform.position = gift.transform.position;
            newGift.flyToAndRemove(game.Cat.transform.position);
            giftBoxGetCount++;
        }

        public void BackButtonClick()
        {
            BackToStart();
        }

        public void BackToStart()
        {
            WindowManager.PlaySingleGame(songVo.id);
        }


        /// <summary>
        /// Removes everything bound in Awake and BindPkEvent.
        /// </summary>
        void OnDestroy()
        {
            GameEvent.OnGameLose.RemoveListener(OnGameLose);
            GameEvent.OnGameWin.RemoveListener(OnGameWin);
            GameEvent.OnGetScore.RemoveListener(OnGetScore);
            GameEvent.OnGetGiftBox.RemoveListener(OnGiftBoxClick);
            KeyNodeEvent.onKeyTouch.RemoveListener(OnKeyTouch);
            RemovePkEvent();
        }

        /// <summary>
        /// Linear search over every room user; returns null and logs an error when the id is not in
        /// the room.
        /// </summary>
        private UserItem GetUserItemByUserId(int userId)
        {
            foreach (var item in userItemList)
            {
                if (item.userData.userId == userId)
                {
                    return item;
                }
            }
            Debug.LogError("房间中没有该userid的用户");
            return null;
        }

        // 是指这个玩家 在玩的过程中，由于猫带来的额外分数. 用以ShowPkGameOverPage来计算猫额外获得的分数
        private int GetCatExtraScore() {
            // Example: realScore 18 and scoreNotCatRate 15 give 3; the cast truncates toward zero.
            var extraScore = realScore - scoreNotCatRate;
            return (int)extraScore;
        }

        /// <summary>
        /// Reports the result, then starts a 3-second watchdog; if the local user's over event has
        /// not stopped it by then, the service's UserOverOverTime is called.
        /// </summary>
        private void ReportGameOverAndCheckIsOverTime(bool isWin) {
            pkModeService.SGameOver(isWin);
            checkUserOverOverTime = StartCoroutine(DelayCheckIsUserOverEventOverTime());
        }

        private IEnumerator DelayCheckIsUserOverEventOverTime() {
            yield return new WaitForSeconds(3f);
            pkModeService.UserOverOverTime();
        }

        private void BindEvent() {
            // The new rate applies only to points scored after the change.
            game.speedRateChange.AddListener((rate) => {
                Debug.LogFormat("tracer -> get score rate change, current rate is {0}", rate);
                speedGetScoreRate = rate;
            });
        }


    }

    /// <summary>
    /// Pairs a room user's data with the top-bar slot that shows them; score holds the last value
    /// shown and is what CheckTopItemRankingPos sorts by.
    /// </summary>
    public class UserItem
    {
        public UserItem(PkUserData userdata)
        {
            this.userData = userdata;
        }
        public PkUserData userData;

        public Image headImg;

        public Text scoreText;

        public GameObject container;

        public int score;
    }
}
