/*
 * Pre-game window for normal play. It shows localized labels and the current cat, preloads ads,
 * and hides the auto-play cat unless the user has at least 10 stars. Play spends the energy cost
 * and fades out only if that succeeds, then raises OnPlayButtonClick; auto-play fades out and
 * raises OnAutoPlayButtonClick without spending energy. Tapping the cat toggles a tip bubble with
 * a scale animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Elvinex.UI;
using DG.Tweening;
using UnityEngine.Events;
using EvroVan.Service;
using EvroVan.VO;
using EvroVan.Manager;
using EvroVan.Game;
using EvroVan.Model;
using EvroVan.AdSDK;
using UnityEngine.Advertisements;
using static EvroVan.Common.Constant;
using EvroVan.Manager.Audio;
using EvroVan.ThirdPart;

namespace EvroVan.UI.Game {
	public class PreparePlayUI : WindowBase {
		public Button backButton;
		public Image panel;
		public Button playButton;
		public Text songDesc;
		public Text songName;
		public Text recordText;
		public Image cat;
		public GameObject autoPlayCat;
		public RectTransform tip;
		public Text PlayText;
		public Text WantToHearMyPlayingText;
		public Text OkText;
		public UnityEvent OnAutoPlayButtonClick = new UnityEvent();
		public UnityEvent OnPlayButtonClick = new UnityEvent();

		// Use this for initialization
		void Start () {
			LanguageText (); 
			cat.sprite = CatManager.CurrentCat.PreviewImage;
			cat.SetNativeSize ();
			AdSDKManager.Instance.PreLoadReward(2);
			AdSDKManager.Instance.PreLoadInterstitial(2);
			AdSDKManager.Instance.CheckFacebookConnect ();
			CheckIsShowAutoPlayCat ();
		}

		private void LanguageText() {
			PlayText.text = Facade.LanguageService.GetBaseShowName ("Play");
			WantToHearMyPlayingText.text = Facade.LanguageService.GetBaseShowName ("WantToHearMyPlaying");
			OkText.text = Facade.LanguageService.GetBaseShowName ("Ok");
		}

		//根据自动弹奏权限 设置是否显示自动弹奏猫
		private void CheckIsShowAutoPlayCat() {
			var user = Facade.UserService.Get ();
			// 10 is the threshold: with 9 stars the auto-play cat is hidden, and with 10 it stays
			// as set in the scene.
			var isShow = user.star >= 10;
			if (!isShow) {
				autoPlayCat.SetActive (false);
			}
		}

		#region 事件监听处理

		public void onBackButtonClick() {
			
			WindowManager.GoHome(() => {
				Remove();
			});
		}

		public void onPlayButtonClick() {
			// A negative amount spends energy; on false nothing happens and the button stays
			// usable.
			bool success = Facade.UserService.IncreaseLife (-GameConfig.PlaySongEnergyCost);
			if (success) {
				// Disabled before the 0.5 s fade, so further taps while it runs cannot spend
				// energy again.
				playButton.interactable = false;
				transOut(() => { OnPlayButtonClick.Invoke(); Remove(); });
				AnalyticsManager.Instance.LogSelectContentEvent ("play_start", "button");
			}
		}

		public void onCatClick() {
			if (tip.gameObject.activeSelf)
			{
				// A running tween is first completed to its end state, so a quick second tap
				// starts from a settled scale.
				tip.transform.DOKill(true);
				tip.transform.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
					{
						tip.gameObject.SetActive(false);
					});
			}
			else
			{
				tip.gameObject.SetActive(true);
				// Starts from zero so the OutBack ease grows the bubble with a small overshoot
				// past full size.
				tip.transform.localScale = Vector3.zero;
				tip.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
			}
		}

		public void onAutoPlayClick()
		{
			transOut(() => { OnAutoPlayButtonClick.Invoke(); Remove(); });
			AnalyticsManager.Instance.LogSelectContentEvent ("play_auto", "button");
		}

		#endregion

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

		public void updateData(SongVO info) {
			songName.text = info.showName;
			songDesc.text = info.showArtist;
			SetBestPlayText (info.id);
	     }

		/// <summary>
		/// The panel fades in first, then the play button, 0.5 s each, and complete runs after the
		/// button.
		/// </summary>
		public void transIn(TweenCallback complete = null) {
			UIUtils.FadeAll (panel.transform, 1f, 0.5f, ()=>{
				UIUtils.FadeAll(playButton.transform, 1f, 0.5f, complete);

			});
		}

		public void transOut(TweenCallback complete) {
			UIUtils.FadeAll (transform, 0f, 0.5f, complete);
		}

		public override void Remove()
		{
			// Only OnPlayButtonClick listeners are cleared here; OnAutoPlayButtonClick keeps its
			// listeners.
			OnPlayButtonClick.RemoveAllListeners ();
			this.OnWindowRemove.Invoke(this, true);
			GameObject.Destroy(this.gameObject);
		}
	}
}
