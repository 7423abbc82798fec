/*
 * Shows the "new song unlocked" window: Start localizes two labels, hides the CD, texts and
 * buttons, then plays one DOTween sequence that reveals them. SetData is called separately with
 * the unlocked song; it fills the texts, wires the play and back buttons and logs the unlock
 * event. Playing starts a single game only when the user has enough life, otherwise the GetPower
 * window opens. Remove notifies OnWindowRemove and destroys the window.
 */
using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.ThirdPart;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;
namespace EvroVan.UI.Home.Windows
{
    public class UnlockSongPage : WindowBase
    {
        public GameObject titleGameObject;
        public GameObject CD;
        public Text AuthorText;
        public Button backBtn;
        public Image CdImage;
        public Button playBtn;
        public Text songNameText;
        public Image cdCycleLight;
        public ParticleSystem flashStar;
        public Text UnlockNewSongs;
        public Text PlayText;

        private void Start()
        {
            UnlockNewSongs.text = Facade.LanguageService.GetBaseShowName("UnlockNewSongs");
            PlayText.text = Facade.LanguageService.GetBaseShowName("Play");
            
            // The reset must run before the sequence is built, because the DOScale and DOFade
            // tweens animate toward 1 from whatever value is current; without it the CD, texts and
            // buttons would already be fully visible.
            SetAllContentOriginStatus();
            StarAnimation();
        }

        private void StarAnimation()
        {
            Sequence mySequence = DOTween.Sequence();
            // From() makes the title start 600 units above half the screen height and drop to its
            // scene position over 0.7 s.
            mySequence.Insert(0f, titleGameObject.transform.DOLocalMove(new Vector3(0, Screen.height / 2 + 600, 0), 0.7f).From().SetEase(Ease.InOutBack));
            // At 0.5 s the CD grows from scale 0 to 1 over 0.4 s while the next tween adds 1080
            // degrees, three full turns, over 0.9 s.
            mySequence.Insert(0.5f, CD.transform.DOScale(1, 0.4f).SetEase(Ease.OutQuad));
            mySequence.Insert(0.5f, CD.transform.DORotate(new Vector3(0, 0, 1080), 0.9f, RotateMode.LocalAxisAdd)
                .SetEase(Ease.OutQuad));

            // Callbacks are keyed by sequence time, not by call order: the light appears at 0.5 s
            // with the CD and the stars at 1.5 s.
            mySequence.InsertCallback(1.5f,()=>
            {
                ShowFlashStar();
            });
            mySequence.InsertCallback(0.5f,()=>
            {
                CdCycleLightComeOut();
            });
            // Name, author and play button pop in 0.1 s apart (0.9, 1.0, 1.1 s), and the back
            // button fades in last at 1.4 s.
            mySequence.Insert(0.9f, songNameText.transform.DOScale(Vector3.one, 0.3f));
            mySequence.Insert(1f, AuthorText.transform.DOScale(Vector3.one, 0.3f));
            mySequence.Insert(1.1f, playBtn.transform.DOScale(Vector3.one, 0.3f));
            mySequence.Insert(1.4f, backBtn.image.DOFade(1, 0.3f));
        }

        private void CdCycleLightComeOut()
        {
            cdCycleLight.gameObject.SetActive(true);
            // The ring grows to 1.5 while fading to alpha 0 over twice that time, so it is still
            // visible once the growth has finished.
            cdCycleLight.transform.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuad);
            cdCycleLight.DOFade(0, 0.8f).SetEase(Ease.OutQuad);
        }
        
        private void ShowFlashStar()
        {
            flashStar.gameObject.SetActive(true);
        }
        private void CDComeOut()
        {
            CD.transform.DOScale(1,0.5f).SetEase(Ease.OutCubic);
            CD.transform.DORotate(new Vector3(0, 0, 1440), 0.7f, RotateMode.LocalAxisAdd)
                .SetEase(Ease.OutCubic);
        }

        private void SetAllContentOriginStatus()
        {
            CD.transform.localScale = Vector3.zero;
            AuthorText.transform.localScale = Vector3.zero;
            songNameText.transform.localScale = Vector3.zero;
            playBtn.transform.localScale = Vector3.zero;
            // Only the alpha is set to 0, keeping the button's color so the later fade restores
            // it.
            backBtn.image.color = UIUtils.getTransparentColor(backBtn.image.color, 0);
        }
        public void SetData(SongVO songVo)
        {
            songNameText.text = songVo.showName;
            AuthorText.text = songVo.showArtist;
            playBtn.onClick.AddListener(() =>
            {
                EffectAudioManager.playSound(EffectSound.CommonClickPianoSound);
                // Life is only checked here, not deducted; the window is removed only once the
                // game has been started.
                if (Facade.UserService.Get().life >= GameConfig.PlaySongEnergyCost)
                {
                    WindowManager.PlaySingleGame(songVo.id);
                    Remove();
                }
                else
                {
                    WindowManager.Show("GetPower", 0.8f);
                }
            });
            
            backBtn.onClick.AddListener(Remove);
            AnalyticsManager.Instance.LogUnlockAchievementEvent("song_" + songVo.id);
        }

        public override void Remove()
        {
            OnWindowRemove.Invoke(this, true);
            Destroy(gameObject);
        }
    }
}
