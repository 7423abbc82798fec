/*
 * Shows a coin reward popup with a spinning light. Closing hides the amount, then 0.15 seconds
 * later flies 16 coin particles from its panel to the Home coin icon. The window only reports
 * removal and destroys itself when the particle flight completes, so Remove starts the closing
 * rather than ending it.
 */
using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Home.Windows
{
    public class GetReward : WindowBase
    {
        public GameObject bglight;
        public ParticleFlyToTarget coins;
        public Text number;
        public Text OkText;

        // Start is called before the first frame update
        void Start()
        {
            OkText.text = Facade.LanguageService.GetBaseShowName("Ok");
            coins.OnParticleFlyComplete.AddListener(() =>
            {
                OnWindowRemove.Invoke(this, true);
                Destroy(gameObject);
            });
            coins.OnParticleEnter.AddListener(() =>
            {
                Home home = FindObjectOfType<Home>();
                home.coinIcon.transform.DOKill(true);
                home.coinIcon.transform.DOPunchScale(Vector3.one * 0.5f, 0.15f);
            });
            TransIn();
            // Turns -180 degrees every 4 seconds with endless incremental loops, so the light
            // keeps spinning instead of snapping back.
            bglight.transform.DOLocalRotate(new Vector3(0, 0, -180), 4, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }

        public void Init(int number)
        {
            this.number.text = "×" + number;
        }

        public void Move()
        {
        }

        public void CloseWindow()
        {
            Remove();
        }

        public override void Remove()
        {
            number.transform.parent.gameObject.SetActive(false);
            Invoke("CoinsFly", 0.15f);
        }


        private void CoinsFly()
        {
            Home home = FindObjectOfType<Home>();
            coins.burst(16, number.transform.parent.position, home.coinIcon.transform.position);
            
            EffectAudioManager.playSound( EffectSound.GameOverGetCoinByAd, 1f );
            
            // Stores the user's coin total on Home once the particles are on their way.
            Home.lastCoinCount = Facade.UserService.Get().coin;
        }
    }
}
