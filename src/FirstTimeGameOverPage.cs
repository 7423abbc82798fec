/*
 * Runs the animated results page shown after the first song. Start hides every element, localizes
 * the labels, then plays a timeline: the song name fades in, the score rolls up, then the stars
 * fade in and light one after another, and the back button appears last. Score and star count come
 * from updateData and only affect the animation if set before Start runs. Until then they default
 * to 352 and 3. The back button sends the player home and removes this window once that completes.
 */
using UnityEngine;
using Elvinex.UI;
using UnityEngine.UI;
using DG.Tweening;
using EvroVan.Manager;
using EvroVan.VO;
using static EvroVan.Common.Constant;
using EvroVan.Manager.Audio;

public class FirstTimeGameOverPage : WindowBase {
	public GameObject coinContainer;
	public Text coinText;
	public Image[] lightStars;
	public Text scoreText;
	public Text songName;
	public GameObject starsContainer;
	public ParticleSystem glowWithColorRibbon;
	public ParticleSystem starBoom;
	public Button backBtn;
	public Text enterGameText;
	public Text startMusicalJourneyText;

	private int totalCoin;
	private int totalScore = 352;
	private int scoreTextDisplayScore;
	private bool isRoolScoreAnimationRunning;
	private bool isRoolCoinAnimationRunning;
	private int coinTextDisplayScore;
	private int displayCoinAddEachTime;
	private int displayScoreAddEachTime;

	public int totalStarNum = 3;

	public SongVO songInfo;

	void Awake () {
	}

	void Start () {
		hideEveryContext();
		BindEvent ();
		setLanguge();
		startAnimation();
	}

	float GetViewPortBottomHeight() {
		// Uses half the canvas height implied by a 750-unit reference width, offset by the button
		// parent's y. For example, aspect 0.5 and parent y -600 give 750 - 600 = 150.
		float bottomHeight = (750 / Camera.main.aspect / 2) - (-backBtn.transform.parent.localPosition.y);
		Debug.LogFormat("jdoe -> bottom height {0}", bottomHeight);
		return bottomHeight;
	}

	void startAnimation() {
		Sequence sequence = DOTween.Sequence ();
		// Timeline: the name fades in over 0 to 0.5 s, and the counter rolls from 0 to totalScore
		// between 0.4 s and 2.9 s with easing. Ribbon particles start at 0.5 s, and the stars
		// begin at 1.1 s while the score is still rolling.
		sequence.Append (songName.DOFade (1, 0.5f))
			.InsertCallback(0.5f, () => {
				glowWithColorRibbon.Play();
			})
			.Insert(0.4f, DOTween.To(x => scoreText.text = ((int)x).ToString (), 0, totalScore, 2.5f).SetEase(Ease.OutCubic))
			.InsertCallback(0.4f, () => {
				PlayScoreRollSound();
			})
			.InsertCallback(1.1f, () => {
				fadeMoveInStars();
			});
	}

	void PlayScoreRollSound() {
		// Scores of 50 or less roll silently.
		if (totalScore > 50) {
			EffectAudioManager.playSound (EffectSound.GameOverScoreRoll);
		}
	}

	void fadeMoveInStars() {
		Vector3 originPos = starsContainer.transform.localPosition;
		// The stars start 30 units lower and rise back into place while fading in. Star lighting
		// begins only after the fade completes.
		starsContainer.transform.localPosition = new Vector3 (originPos.x, originPos.y - 30, 0);
		starsContainer.transform.DOLocalMove(originPos, 0.5f, false);

		UIUtils.FadeAll(starsContainer.transform, 1.0f, 0.5f, () => {
			playStarJumpAnimation(0);
		});
		startMusicalJourneyText.DOFade (1, 0.5f);
	}

	/// <summary>
	/// Each call lights one star, moves the burst particle onto it, and shrinks the star from 1.5
	/// to its normal scale after 0.3 s. Completion then calls the next index. With totalStarNum 2,
	/// indices 0 and 1 light, index 2 fails the check and the back button fades in. totalStarNum
	/// above the length of lightStars would index past the array.
	/// </summary>
	void playStarJumpAnimation(int starIndex = 0) {
		if (starIndex < totalStarNum) {
			lightStars [starIndex].gameObject.SetActive (true);
			Vector3 pos = lightStars [starIndex].transform.localPosition;
			starBoom.gameObject.SetActive (true);
			starBoom.transform.localPosition = pos;
			starBoom.Play ();
			lightStars [starIndex].transform.DOScale (1.5f, 0.3f).From ().SetDelay (0.3f).OnComplete (delegate() {
				playStarJumpAnimation (starIndex + 1);
			});
			EffectAudioManager.playSound (EffectSound.SingleGameGetStar);
		} else {
			UIUtils.FadeAll (backBtn.transform, 1.0f, 1f);
		}
	}

	public void hideEveryContext() {
		songName.color = UIUtils.getTransparentColor (songName.color, 0.0f);
		startMusicalJourneyText.color = UIUtils.getTransparentColor (startMusicalJourneyText.color, 0.0f);
		UIUtils.FadeAll(backBtn.transform, 0.0f, 0.0f);
		UIUtils.FadeAll(starsContainer.transform, 0.0f, 0.0f);
		UIUtils.FadeAll(coinContainer.transform, 0.0f, 0.0f);
	}

	/// <summary>
	/// The coin label updates immediately, while score and star count are only read later by the
	/// animation.
	/// </summary>
	public void updateData(SongVO info, int score, int starCount, int coinCount, bool haveShowLuckTimeUI = false, bool isFirstTime = false) {
		songInfo = info;
		songName.text = info.showName;

		totalCoin = coinCount;
		updateCoinText ();
		totalScore = score;
		totalStarNum = starCount;
	}

	public void setLanguge() {
		enterGameText.text = Facade.LanguageService.GetBaseShowName("EnterGame");
		startMusicalJourneyText.text = Facade.LanguageService.GetBaseShowName("StartMusicalJourney");
	}

	public void updateCoinText() {
		coinText.text = "+ " + totalCoin;
	}

	public void transOut(TweenCallback complete) {
		UIUtils.FadeAll (transform, 0, 0.5f, complete);
	}

	public void BindEvent() {
		backBtn.onClick.AddListener (delegate() {
			WindowManager.GoHome(delegate {
				Remove();
			});
		});
	}

	public override void Remove() {
		// Listeners are notified before the object is destroyed.
		OnWindowRemove.Invoke(this, true);
		Destroy (this.gameObject);
	}

}
