/*
 * Shows a popup where the player watches a rewarded ad for cat food, with the watches left, the
 * next reward and a countdown to the next recovery of watches. Start caches the services and the
 * cat food record, seeds the countdown from the last recovery timestamp and starts a once-a-second
 * CutDown that refreshes the view and re-reads the record when the countdown ends. A successful ad
 * is queued onto the main thread, where AfterVideoBtnClickProcess credits the reward and, 0.15
 * seconds later, flies 16 particles to the Home screen's cat food icon. The services and the
 * record are static, so all instances share them.
 */
using System;
using DG.Tweening;
using Elvinex.UI;
using Elvinex.Util;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using EvroVan.ThirdPart;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace EvroVan.UI.Home.Windows
{
    public class GetCatFood : WindowBase
    {
        private static ICatFoodService catFoodService;
        private static IUserService userService;
        
        /// <summary>
        /// Cached cat food record that ClickWatchAd, CutDown, UpdateView and RecoverCountDown read;
        /// it only changes when catFoodService.Get() is called again.
        /// </summary>
        private static Model.CatFood catFoodRef;

        public GameObject startCatFood;
        public Text catFoodText;
        public Text rewardText;
        public Text timesText;
        public ParticleFlyToTarget catFoodParticle;
        
        private const string GET_CAT_FOOD_TITLE = "GetCatFoodTitle";
        private const string GET_CAT_FOOD_CONTENT = "GetCatFoodContent";
        public Text pageTitle;
        public Text pageContext;
        
        /// <summary>
        /// Seconds left until the next recovery, lowered by one on each CutDown tick.
        /// </summary>
        private int countDownTime;

        // Start is called before the first frame update
        void Start()
        {
            pageTitle.text = Facade.LanguageService.GetBaseShowName(GET_CAT_FOOD_TITLE);
            pageContext.text = Facade.LanguageService.GetBaseShowName(GET_CAT_FOOD_CONTENT);
            catFoodParticle.OnParticleFlyComplete.AddListener(() =>
            {
            });
            // Each particle that arrives punches the Home cat food icon; DOKill(true) completes
            // any running punch first, so punches do not stack.
            catFoodParticle.OnParticleEnter.AddListener(() =>
            {
                Home home = FindObjectOfType<Home>();
                home.catFoodIcon.transform.DOKill(true);
                home.catFoodIcon.transform.DOPunchScale(Vector3.one * 0.5f, 0.15f);
            });
            catFoodService = Facade.CatFoodService;
            userService = Facade.UserService;
            catFoodRef = catFoodService.Get();
            InitRecoverCountDown();
            // Re-renders whenever the watch-ad cat food event fires; UpdateView ignores the
            // event's payload.
            WatchAdEvent.onWatchAdCatFoodChange.AddListener(UpdateView);

            TransIn();
        }

        public void ClickWatchAd(){
            // With no watches left no ad is shown: the record is re-read from the service and only
            // a click sound plays.
            if (catFoodRef.ownedWatchAdCount <= 0)
            {
                catFoodRef = catFoodService.Get();
                EffectAudioManager.playSound( EffectSound.CommonClickPianoSound, 1f );
                
                return;
            }
            Debug.Log("watchAd button onclicked!");
            AdSDKManager.Instance.ShowRewarded(result =>
            {
                Debug.Log("ad result" + result);
                if (result == AdShowResult.Show)
                { Debug.Log("广告正在观看"); }
                if (result == AdShowResult.Success)
                {
                    Debug.Log("广告观看完毕");
                    // The reward step is queued through the main-thread dispatcher, so it and its
                    // Invoke run on Unity's main thread.
                    UnityMainThreadDispatcher.Instance().Enqueue(AfterVideoBtnClickProcess);
                }
                if(result == AdShowResult.Failed)
                {
                    Debug.Log("广告展示失败");
                }
                if (result == AdShowResult.Skip)
                {
                    Debug.Log("跳过了广告");
                }
            });
        }
        
        // 广告按钮统一处理方法
        public void AfterVideoBtnClickProcess()
        {
            catFoodService.AddWatchAdCatFood();
            // Invoke finds CatFoodFly by name, so renaming that method stops the particle burst
            // without a compile error.
            Invoke("CatFoodFly", 0.15f);
        }
        
        private void CatFoodFly()
        {
            Home home = FindObjectOfType<Home>();
            catFoodParticle.burst(16, startCatFood.transform.parent.position, home.catFoodIcon.transform.position);

            EffectAudioManager.playSound( EffectSound.GameOverGetCoinByAd, 1f );
            
            // Read after the service has added the reward, so Home gets the new total.
            Home.lastCatFoodCount = userService.Get().catFood;
        }
        

        private void CutDown()
        {
            countDownTime--;
            // Once ownedWatchAdCount reaches the reward table's length the view stops refreshing
            // and the countdown is never reset, though countDownTime keeps falling.
            if (catFoodRef.ownedWatchAdCount >= GameConfig.WatchCatFoodAdReward.Length)
            {
                return;
            }
            UpdateView();
            if (countDownTime > 0) return;
            catFoodRef = catFoodService.Get();
            // Starts a new cycle; the config value is in milliseconds, so 600000 becomes 600
            // seconds.
            countDownTime = GameConfig.WatchCatFoodAdRecoveryTime / 1000;
        }

        private void UpdateView(object data = null){
            if (catFoodRef == null) return;
            timesText.text = catFoodRef.ownedWatchAdCount.ToString();
            
            catFoodText.text =userService.Get().catFood.ToString();
            if (catFoodRef.ownedWatchAdCount <= 0)
            {
                rewardText.text = RecoverCountDown();
            }
            else
            {
                // The reward table is indexed by watches left minus one: with 3 watches left the
                // text is "+" followed by WatchCatFoodAdReward[2].
                rewardText.text = "+" + GameConfig.WatchCatFoodAdReward[catFoodRef.ownedWatchAdCount-1];
            }
        }
        
        //获得距离下次回复猫粮的倒计时
        public static string RecoverCountDown()
        {
            // 当前时间
            var pastTime = TimeUtil.GetTimeStampNow()  - catFoodRef.lastRecoverTimestamp;
            // Milliseconds left in the current cycle, truncated to seconds: with a 3600000 ms
            // cycle and 5000000 ms elapsed, 5000000 % 3600000 = 1400000, and 3600000 - 1400000 =
            // 2200000, giving 2200 s.
            int rt = (int)(GameConfig.WatchCatFoodAdRecoveryTime - pastTime % GameConfig.WatchCatFoodAdRecoveryTime)/1000;
            int ss = rt % 60;
            int mm = rt / 60 % 60;
            int hh = rt / 3600;
            // 2200 s gives hh 0, mm 36, ss 40 and shows as 00:36:40.
            return string.Format("{0:00}:{1:00}:{2:00}", hh, mm, ss);
        }

        //初始化下次回复猫粮的倒计时
        private void InitRecoverCountDown()
        {
            Debug.Log("----------InitRecoverCountDown");
            // 当前时间
            var pastTime = TimeUtil.GetTimeStampNow()  - catFoodRef.lastRecoverTimestamp;
            // Same remainder as RecoverCountDown, kept here as the number of seconds CutDown
            // counts down.
            int rt = (int)(GameConfig.WatchCatFoodAdRecoveryTime - pastTime % GameConfig.WatchCatFoodAdRecoveryTime);
            rt /= 1000;
            countDownTime = rt;
            // CutDown is found by name; its first tick comes after one second, then one every
            // second.
            InvokeRepeating("CutDown", 1, 1);
            UpdateView();
        }

        public void CloseWindow()
        {
            TransOut(Remove);
        }

        public override void Remove()
        {
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
        }
    }
}
