/*
 * Runs the game-over gift box window, which opens one or two boxes of cat food and offers extra
 * food for a rewarded ad. Start localizes the labels and wires the buttons. SetData records the
 * box count and asks the advertisement service for the food. Tapping the box, its lower half or
 * the open button runs one timed opening sequence that spawns reward items. A second box's item
 * flies onto the first and merges into it, and then the ad button appears. The close button fires
 * Remove, which notifies listeners and destroys the window.
 */
using System.Collections.Generic;
using DG.Tweening;
using Elvinex.UI;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Game.GameOverAdReward
{
    public class GameOverAdRewardUI : WindowBase
    {
        public GameObject box;
        public Image boxBody;
        public Button boxBodyHalf;
        public Button boxBtn;
        public Image boxHead;
        public GameObject boxBodyTopLayer;
        public Tweener boxLightShakeAction;
        public ParticleSystem boxLightInsideBox;
        public ParticleSystem flyOutStar;
        public ParticleSystem StrongLight;
        public ParticleSystem catCombineGlow;
        public ParticleSystem boxBoomGlow;
        public Button openBtn;
        public Button closeBtn;
        public Button getAdRewardBtn;
        private bool congratulationToGetCatPageHasShow = false;
        public GameObject congratulationToGetCatPagePrefab;
        public Image lightInBox;
        public UnityEvent onGameOverAdRewardDestroy;
        public GameObject rewardItemPrefab;
        public GameObject RewardParent;
        public GameObject TopCanvas;
        /// <summary>
        /// Only a count of exactly 2 takes the two-item path in RewardJumpOut and shows the
        /// double-box tip; every other value gives a single reward item.
        /// </summary>
        public int giftBoxCount;
        public Text seeAdGetCatFoodNum;
        public Text TitleText;
        public Text CloseText;
        public Text OpenText;
        public GameObject doubleBoxTextGObj;

        int catIdCanCompose = -1;
        /// <summary>
        /// Set by JumpFirstReward and later read by JumpSecondReward and the ad reward callback.
        /// Both readers run only after the first jump has started.
        /// </summary>
        private GameObject firstGift;
        private GameObject secondGift;


        void Start ()
        {
            TitleText.text = Facade.LanguageService.GetBaseShowName("CatPackage");
            CloseText.text = Facade.LanguageService.GetBaseShowName("Close");
            OpenText.text = Facade.LanguageService.GetBaseShowName("Open");
            SetSeeAdGetCatFoodNum();
            bindEvent();
        }

        /// <summary>
        /// Shows the extra amount a rewarded ad adds. OnAdRewardBtnClick adds this same config
        /// value to the first item.
        /// </summary>
        void SetSeeAdGetCatFoodNum() {
            seeAdGetCatFoodNum.text = "+" + GameConfig.GiftRewardSeeAdGetCatFoodNum;
    }

        /// <summary>
        /// Counts other than 2 leave the tip object in whatever active state the scene gave it.
        /// </summary>
        void CheckIsShowDoubleBoxTips() {
            if (giftBoxCount == 2) { 
            doubleBoxTextGObj.SetActive(true);
            
            }
    }

        /// <summary>
        /// The count must be set before the box is tapped, because RewardJumpOut reads it when the
        /// rewards spawn.
        /// </summary>
        public void SetData(int boxCount) {
            giftBoxCount = boxCount;
            CheckIsShowDoubleBoxTips();
            Facade.AdvertisementService.GetGiftBoxCatFood(boxCount);
        }

        public void startAnimation()
    {

        // Insert uses absolute times on one sequence. From 0 to 0.6s the top layer shakes, from
        // 0.6 to 0.9s the lid dips 120 units, and from 0.9s it arcs 1000 high towards (-200, 1500)
        // for a second. The boom glow plays at 0.8s, the inner light at 1.1s, and the rewards
        // spawn at 1.8s while the lid is still flying.
        DOTween.Sequence().
        Insert(0f, this.boxBodyTopLayer.transform.DOShakePosition(0.6f, 30f, 20, 90, false, true)).
        Insert(0.6f, this.boxHead.transform.DOLocalMoveY(-120f, 0.3f)).
        Insert(0.9f, this.boxHead.transform.DOLocalJump(new Vector3(-200f, 1500, 0), 1000, 1, 1f)).
        InsertCallback(0.8f, () => {
            this.boxBoomGlow.Play();
        }).
        InsertCallback(1.1f, () =>
        {
            this.showLightInBox();
        }).
        InsertCallback(1.8f, () =>
        {
            this.RewardJumpOut();
        });
        
    }

        public void showLightInBox()
    {
        this.boxLightInsideBox.gameObject.SetActive(true);
        this.boxLightInsideBox.Play();
       

    }

        void playBoxLoopLightSHakeAction() {

            // SetLoops(-1) repeats the 5-degree wobble forever. The tweener is kept so
            // stopBoxShakeAndLight can pause it.
            boxLightShakeAction = boxBtn.transform.DOShakeRotation(1f, new Vector3(0, 0, 5), 20, 90, true).SetLoops(-1,
                LoopType.Restart);
        }

        void RewardJumpOut() {
             GameObject reward1 = Instantiate(rewardItemPrefab, RewardParent.transform);
             GameOverAdRewardItem reward1Item = reward1.GetComponent<GameOverAdRewardItem>();
              reward1Item.SetItemData(GameConfig.GiftRewardGetCatFoodNum);
              // On the single-box path the shake and lights stop once the first item lands. On the
              // two-box path JumpSecondReward stops them 0.2s into its own sequence.
              this.JumpFirstReward(reward1, () => {
                  if (giftBoxCount == 2)
                   {
                     GameObject reward2 = Instantiate(rewardItemPrefab, RewardParent.transform);
                     GameOverAdRewardItem reward2Item = reward2.GetComponent<GameOverAdRewardItem>();

                    reward2Item.SetItemData(GameConfig.GiftRewardGetCatFoodNum);
                    this.JumpSecondReward(reward2, () =>
                        {
                        this.ShowVideoRewardBtn();
                        });



                  } else {
                      this.stopBoxShakeAndLight();
                      this.ShowVideoRewardBtn();
                   }
              });
              // The close button appears as soon as the items start jumping, so the window can be
              // closed before the rewards settle or the ad button shows.
              this.closeBtn.gameObject.SetActive(true);



        }

        /// <summary>
        /// The item grows from scale 0 to 1.3 with an OutBack overshoot while moving to (0,120)
        /// over 0.6s. At 1.1s it settles to scale 1 at (0,200), and at 1.3s it plays the coin sound
        /// and runs complete.
        /// </summary>
        void JumpFirstReward(GameObject reward, UnityAction complete = null) {

            this.firstGift = reward;
            Vector3 pos = new Vector3(0, 120, 0);
            Vector3 posEnd = new Vector3(0, 200, 0);
            reward.transform.localScale = new Vector3(0, 0, 0);
            DOTween.Sequence()
                .Insert(0f, reward.transform.DOLocalMove(pos, 0.6f))
                .Insert(0f, reward.transform.DOScale(1.3f, 0.6f).SetEase(Ease.OutBack))
                .InsertCallback(0f, () =>
                {
                    this.flyOutStar.Play();
                })
                .InsertCallback(0.6f, () =>
                {
                    this.PlayItemProgressAnimation(reward,0);
                 
                })
                .Insert(1.1f, reward.transform.DOScale(1, 0.3f))
                .Insert(1.1f, reward.transform.DOLocalMove(posEnd, 0.1f))
                .InsertCallback(1.3f, () => {
                    EffectAudioManager.playSound(EffectSound.SongListUnlockCoinSong);
                    complete.Invoke();
                });

        }

        void JumpSecondReward(GameObject reward, UnityAction complete = null)
        {
            this.secondGift = reward;
            Vector3 pos = new Vector3(0, 120, 0);
            reward.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            Vector3 posEnd;
            Vector3 pos1;
            // This is captured when the call is made. The first item has finished its jump by
            // then, so pos1 is normally (0,200).
            pos1 = this.firstGift.transform.localPosition;

            // The second item starts at 0.3 scale and flies onto the first while growing to 1.5.
            // At 1.0s the merge glow plays on the first item. At 1.2s the second item is hidden
            // and the first gains 7 and pops from 0.6 back to 1. complete runs at 1.8s.
            DOTween.Sequence()
                .Insert(0f, reward.transform.DOLocalMove(this.firstGift.transform.localPosition, 0.6f))
                .Insert(0f, secondGift.transform.DOScale(1.5f, 0.6f).SetEase(Ease.OutBack))
                .InsertCallback(0f, () =>
                {
                    this.flyOutStar.Play();
                })
                .InsertCallback(0.2f, ()=> {
                    this.stopBoxShakeAndLight();
                })
                .Insert(1.1f, secondGift.transform.DOLocalMove(pos1, 0.1f))
                .Insert(1.1f, secondGift.transform.DOScale(1, 0.1f))
                .InsertCallback(1f , () => {
                    EffectAudioManager.playSound(EffectSound.SongListUnlockCoinSong);
                    this.catCombineGlow.transform.localPosition = this.firstGift.transform.localPosition;
                    this.catCombineGlow.Play();
                })
                .InsertCallback(1.2f, () =>
                {
                    // This adds a fixed 7, not GiftRewardGetCatFoodNum.
                    firstGift.gameObject.GetComponent<GameOverAdRewardItem>().AddNum(7);
                    this.secondGift.gameObject.SetActive(false);
                    firstGift.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                    firstGift.transform.DOScale(1, 0.2f);
                })
                

                .InsertCallback(1.8f, () => {
                    if (complete != null)
                    {
                        complete();
                    }
                });

        }

        void PlayItemProgressAnimation(GameObject reward,int SecondTimeNum = 0) {
        }

        /// <summary>
        /// The position is copied when the call is made, so ShakeSlowly receives where the item was
        /// then, even if it moves before the callback runs.
        /// </summary>
        void StartDoTweenShakeSlowly(GameObject reward) {
            Vector3 rewardOriginPos;
            rewardOriginPos = new Vector3(reward.transform.localPosition.x,
                reward.transform.localPosition.y, reward.transform.localPosition.z);
            DOTween.Sequence().AppendCallback(() => {
                ShakeSlowly(reward,rewardOriginPos);
            });
        }

        void ShakeSlowly(GameObject reward,Vector3 rewardOriginPos) {
        }

        void CloseInsideBoxLight()
    {
        this.boxLightInsideBox.gameObject.SetActive(false);
    }

        void ShowVideoRewardBtn()
    {
        getAdRewardBtn.gameObject.SetActive(true);
    }

        void OnAdRewardBtnClick() {
            // The ad result callback can arrive off Unity's main thread, so the reward and all UI
            // changes are queued on UnityMainThreadDispatcher. Only Success does anything; other
            // results leave the button visible.
            AdSDKManager.Instance.ShowRewarded(result => {
                if (result == AdShowResult.Success)
                {
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        EffectAudioManager.playSound(EffectSound.SongListUnlockCoinSong);
                        Facade.AdvertisementService.GetAdvertisementRewardCatFood();
                        getAdRewardBtn.gameObject.SetActive(false);
                        // Pops the merged item from 1.3 back to 1 over 0.5s so the added amount is
                        // noticed.
                        firstGift.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                        firstGift.transform.DOScale(1, 0.5f);
                        firstGift.GetComponent<GameOverAdRewardItem>().AddNum(GameConfig.GiftRewardSeeAdGetCatFoodNum);
                    });

                }
            });
        }
        void BoxOnClick()
    {
        // Listeners are cleared first so further taps during the 1.8s timeline cannot restart the
        // animation.
        this.removeAllOpenBoxClickEvent();
      
        this.startAnimation();
           
    }

        void stopBoxShakeAndLight()
    {
        this.boxLightShakeAction.Pause();

        // Invoke looks these methods up by name, so renaming them breaks the call without a
        // compile error. The strong light stops after 0.5s and the stars after 1.3s.
        Invoke("stopStrongLight", 0.5f);
        Invoke("stopFlyOutStar", 1.3f);
    }

        void stopStrongLight()
    {
        this.StrongLight.Stop();
    }

        void stopFlyOutStar()
    {
        this.flyOutStar.Stop();
    }

        /// <summary>
        /// The close and ad buttons keep their listeners.
        /// </summary>
        void removeAllOpenBoxClickEvent()
    {
        boxBtn.onClick.RemoveAllListeners();
        openBtn.onClick.RemoveAllListeners();
        boxBodyHalf.onClick.RemoveAllListeners();

    }

        void bindEvent() {
             boxBtn.onClick.AddListener(() =>

             {
                 this.BoxOnClick();
             });
             openBtn.onClick.AddListener(() =>
             {
                 this.BoxOnClick();
             });
             closeBtn.onClick.AddListener(() =>
             {
                 this.Remove();
             });
             boxBodyHalf.onClick.AddListener(() =>
             {
                 this.BoxOnClick();
             });
            getAdRewardBtn.onClick.AddListener(OnAdRewardBtnClick);
        }

        /// <summary>
        /// OnWindowRemove is raised with true and then this window's own event; Destroy comes last
        /// so the handlers still see a live object.
        /// </summary>
        public override void Remove()
        {
            OnWindowRemove.Invoke(this, true);

            this.onGameOverAdRewardDestroy.Invoke();
            Destroy(this.gameObject);
        }
    }
}
