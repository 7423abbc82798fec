/*
 * Pause window. It shows localized Play and Pause labels, and its play button fades the window out
 * over 0.5 seconds, then raises OnPlayButtonClick and removes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using Elvinex.UI;
using DG.Tweening;
using UnityEngine.Events;
using EvroVan.VO;
using static EvroVan.Common.Constant;

namespace EvroVan.UI.Game {
	public class ResumePlayUI : WindowBase {
		public Image background;
		public Button playButton;
		public Text PlayText;
		public Text PauseText;
		public UnityEvent OnPlayButtonClick = new UnityEvent();

		// Use this for initialization
		void Start () {
			LanguageText ();
		}

		private void LanguageText() {
			PlayText.text = Facade.LanguageService.GetBaseShowName ("Play");
			PauseText.text = Facade.LanguageService.GetBaseShowName ("Pause");
		}

		#region 事件监听处理

		public void onPlayButtonClick() {
			// Listeners run when the fade completes, not at the moment of the tap.
			transOut(() => { OnPlayButtonClick.Invoke(); Remove(); });
		}

		#endregion

		public void transOut(TweenCallback complete) {
			UIUtils.FadeAll (transform, 0f, 0.5f, complete);
		}
	}
}
