/*
 * Countdown window shown before a PK round. It shows the song name, artist and the player's best
 * score, runs a 3-step clock countdown when it starts, and at the end raises
 * countDownCompleteEvent and removes itself.
 */
using DG.Tweening;
using Elvinex.UI;
using EvroVan.AdSDK;
using static EvroVan.Common.Constant;
using EvroVan.Game;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Model;
using EvroVan.ThirdPart;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Events;

namespace EvroVan.UI.Game
{
    public class PkPreparePlayUi : WindowBase
    {
        public Button backButton;
        public Image panel;
        public Text songDesc;
        public Text songName;
        public Text recordText;
        public TimeCounter timeCounter;
        public UnityEvent countDownCompleteEvent = new UnityEvent();

        // Use this for initialization
        void Start()
        {
            timeCounter.StartCounter(3, () =>
            {
                // Listeners run before Remove, so they are called while the window still exists.
                countDownCompleteEvent.Invoke();
                Remove();
            }, TimeCounterAnimationType.Clock);
        }

        #region 事件监听处理

        public void onBackButtonClick()
        {
            Remove();
            WindowManager.GoHome();
        }

        #endregion

        /// <summary>
        /// Puts the best score in place of the [$1] placeholder in the text set in the scene, and
        /// clears the text when there is no record; a second call finds no placeholder left to
        /// replace.
        /// </summary>
        public void SetBestPlayText(int songId)
        {
            UserSongRecord usr = Facade.UserSongRecordService.GetBySongId(songId);
            string result = string.Empty;
            if (usr != null)
            {
                result = recordText.text;
                result = result.Replace("[$1]",usr.score.ToString());
            }
            else
            {
                result = string.Empty;
            }
            recordText.text = result;
        }

        public void updateData(SongVO info)
        {
            songName.text = info.showName;
            songDesc.text = info.showArtist;
            SetBestPlayText(info.id);
        }

        public void transIn(TweenCallback complete = null)
        {
            UIUtils.FadeAll(panel.transform, 1f, 0.5f, complete);
        }

        public void transOut(TweenCallback complete)
        {
            UIUtils.FadeAll(transform, 0f, 0.5f, complete);
        }

        public override void Remove()
        {
            // Notifies OnWindowRemove, then destroys the whole window object.
            this.OnWindowRemove.Invoke(this, true);
            GameObject.Destroy(this.gameObject);
        }
    }
}
