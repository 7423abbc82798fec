/*
 * Shows the revive offer after a failed song, with a ten-second countdown that cancels the offer
 * when it runs out. setData picks the panel text: how many points are still needed to beat the
 * stored record, or which star the player reaches next. Accepting plays a rewarded ad and, on
 * success, raises OnRevive; skipping or timing out raises OnCancelRevive. The window removes
 * itself in each of these ends.
 */
using System;
using DG.Tweening;
using Elvinex.UI;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Common;
using EvroVan.Common;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.ThirdPart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Game
{
    public class ReviveUI : WindowBase
    {
        public Image background;
        public GameObject nextStarTips;
        public Text nextStarTipsText;
        public Image[] nextStarTipsImageGroup;
        public Button noButton;
        public Transform panel;
        public Text panlText;
        public Button reviveButton;
        public Button reviveLoadingButton;
        public Text[] starTips;
        public TimeCounter timeCounter;
        public Text NewRecordTipText;
        public Text NewRecordTip1Text;
        public Text NewRecordTip2Text;
        public Text NewRecordTip3Text;
        public Text NewRecordTip4Text;
        public Text NewRecordTip5Text;
        public Text ReviveText;
        public Text LoadingText;
        public Text SkipText;

        public UnityEvent OnCancelRevive = new UnityEvent();
        public UnityEvent OnRevive = new UnityEvent();

        void Start()
        {
            LanguageText();
            // On expiry the counter calls doCancelRevive and then destroys its own object.
            timeCounter.StartCounter(10, doCancelRevive);
        }

        private void LanguageText()
        {
            NewRecordTipText.text = Facade.LanguageService.GetBaseShowName("NewRecordTip");
            NewRecordTip1Text.text = Facade.LanguageService.GetBaseShowName("NewRecordTip1");
            NewRecordTip2Text.text = Facade.LanguageService.GetBaseShowName("NewRecordTip2");
            NewRecordTip3Text.text = Facade.LanguageService.GetBaseShowName("NewRecordTip3");
            NewRecordTip4Text.text = Facade.LanguageService.GetBaseShowName("NewRecordTip4");
            NewRecordTip5Text.text = Facade.LanguageService.GetBaseShowName("NewRecordTip5");
            ReviveText.text = Facade.LanguageService.GetBaseShowName("Revive");
            LoadingText.text = Facade.LanguageService.GetBaseShowName("Loading");
            SkipText.text = Facade.LanguageService.GetBaseShowName("Skip");
        }

        /// <summary>
        /// Below the record the panel shows the gap; otherwise it shows the next star for up to
        /// four stars, and for five or more stars it hides both texts.
        /// </summary>
        public void setData(int songId, int currentScore, int star, int[] starRankTable)
        {
            var userSongRecord = Facade.UserSongRecordService.GetBySongId(songId);
            var reportScore = userSongRecord == null ? 0 : userSongRecord.score;
            if (currentScore < reportScore)
            {
                // The record's score is the same value as reportScore here.
                setPanelWordNotBreakReport(userSongRecord.score, currentScore);
            }
            else if (star < 5)
            {
                setPanelWordAfterBreakReport(star);
            }
            else
            {
                panlText.gameObject.SetActive(false);
                nextStarTips.SetActive(false);
            }
        }

        private void setPanelWordNotBreakReport(int reportScore, int currentScore)
        {
            nextStarTips.SetActive(false);
            panlText.gameObject.SetActive(true);
            // Example: record 1200 and current 900 put "300" in place of "[$1]"; because the
            // replaced text is written back, a second call finds no placeholder.
            var score = reportScore - currentScore;
            var s = panlText.text;
            s = s.Replace("[$1]", score.ToString());
            panlText.text = s;
        }

        /// <summary>
        /// Example: starNum 2 turns on starTips[2] and three star images; starNum 5 or more changes
        /// nothing.
        /// </summary>
        private void setPanelWordAfterBreakReport(int starNum)
        {
            if (starNum < 1)
            {
                starTips[0].gameObject.SetActive(true);
                panelShowStar(1);
            }
            else if (starNum < 2)
            {
                starTips[1].gameObject.SetActive(true);
                panelShowStar(2);
            }
            else if (starNum < 3)
            {
                starTips[2].gameObject.SetActive(true);
                panelShowStar(3);
            }
            else if (starNum < 4)
            {
                starTips[3].gameObject.SetActive(true);
                panelShowStar(4);
            }
            else if (starNum < 5)
            {
                starTips[4].gameObject.SetActive(true);
                panelShowStar(5);
            }
        }

        private void panelShowStar(int showStarNum)
        {
            // Turns images on but never off, so the first showStarNum images in the array stay
            // visible.
            for (var i = 0; i < showStarNum; i++)
            {
                nextStarTipsImageGroup[i].gameObject.SetActive(true);
            }
        }

        public void onReviveButtonClick()
        {
            // Removes the countdown first so its timeout cannot cancel the revive while the ad is
            // loading or showing; Unity's null check also covers a counter already destroyed.
            if (timeCounter != null)
            {
                timeCounter.remove();
            }

            // Swaps in the loading button so the ad cannot be requested twice.
            reviveButton.gameObject.SetActive(false);
            reviveLoadingButton.gameObject.SetActive(true);
            
            
            AnalyticsManager.Instance.LogSelectContentEvent("play_click_revive_ad", "button");
            
            
            AdSDKManager.Instance.ShowRewarded((result) =>
            {
                // Show only reports that the ad has opened, so this returns without changing the
                // UI and waits for a later result.
                if (result == AdShowResult.Show)
                {
                    Debug.Log($"广告正在观看 ad_game_over_resurrection");
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_resurrection_show", "ad");
                    return;
                }

                if (result == AdShowResult.Success)
                {
                    Debug.Log($"广告展示完成");
                    // UI and event work is queued to the main thread dispatcher, because Unity
                    // objects may only be touched from the main thread.
                    UnityMainThreadDispatcher.Instance().Enqueue(() => { revive(); });
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_resurrection_success", "ad");
                }

                if (result == AdShowResult.Failed)
                {
                    Debug.Log($"广告加载失败");
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        // Failure and skip both restore the revive button so the player can try
                        // again.
                        reviveButton.gameObject.SetActive(true);
                        reviveLoadingButton.gameObject.SetActive(false);
                    });
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_resurrection_fail", "ad");
                }

                if (result == AdShowResult.Skip)
                {
                    Debug.Log($"广告跳过");
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        reviveButton.gameObject.SetActive(true);
                        reviveLoadingButton.gameObject.SetActive(false);
                    });
                    AnalyticsManager.Instance.LogSelectContentEvent("gg_game_over_resurrection_skip", "ad");
                }
            });
        }

        public void revive()
        {
            OnRevive.Invoke();
            // OnRevive runs before the window is removed, so listeners still see the window.
            Remove();
        }

        public void onSkipButtonClick()
        {
            timeCounter.StopCounter();
            // autoDestroy is false because doCancelRevive already removes the window after the
            // fade.
            transOut(doCancelRevive, false);
        }

        private void doCancelRevive()
        {
            // Removes the window before raising OnCancelRevive.
            Remove();
            OnCancelRevive.Invoke();
        }

        public void transIn(TweenCallback complete)
        {
            // From() plays each tween from the given value back to the current one, so everything
            // fades or grows in over 0.3 seconds.
            background.DOFade(0, 0.3f).From();
            panel.DOScale(Vector3.zero, 0.3f).From();
            // Only the revive button's tween calls complete, which coincides with the other
            // 0.3-second tweens.
            reviveButton.transform.DOScale(Vector3.zero, 0.3f).From().OnComplete(complete);
            // The skip button appears two seconds after the rest.
            noButton.transform.DOScale(Vector3.zero, 0.3f).From().SetEase(Ease.OutBack).SetDelay(2f);
        }

        public void transOut(TweenCallback complete = null, bool autoDestroy = true)
        {
            UIUtils.FadeAll(transform, 0f, 0.3f, () =>
            {
                complete?.Invoke();
                if (autoDestroy)
                {
                    Remove();
                }
            });
        }
    }
}
