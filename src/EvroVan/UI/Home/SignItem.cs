/*
 * One day cell in the Sign window. Init fills in its reward and day, and CanClick or HadSigned
 * sets its look. A click checks in through the service and marks the cell signed. It then flies
 * coins to the Home coin icon and closes the Sign window when they arrive.
 */
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Manager.Audio;
using EvroVan.Service;
using Elvinex.UI;
using Elvinex.Util;
using DG.Tweening;
using EvroVan.ThirdPart;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EvroVan.UI.Home
{
    public class SignItem : MonoBehaviour
    {
        private static ICheckInService checkInService;

        public GameObject coin;

        private int day;

        public Text rewardText;

        public GameObject signed;

        public GameObject signin;

        public GameObject sunlight;
        public ParticleFlyToTarget coins;

        private void Start()
        {
            coins.OnParticleEnter.AddListener(() =>
            {
                var home = FindObjectOfType<Home>();
                // Completing any running tween first keeps repeated punches from stacking on the
                // icon's scale.
                home.coinIcon.transform.DOKill(true);
                home.coinIcon.transform.DOPunchScale(Vector3.one/2, 0.15f, 1, 1f);
            });
            checkInService = Facade.CheckInService;
            var btn = gameObject.GetComponent<Button>();

            btn.onClick.AddListener(SignBtnClick);
        }

        public void Init(int number, int dayNum)
        {
            // day is a zero-based index, and analytics reports day+1.
            day = dayNum;
            rewardText.text = number.ToString();
            // Extra coin icons show larger rewards: 80 gives two icons, 150 gives three, and 50 or
            // less gives one.
            if (number > 50 && number <= 100)
            {
                Instantiate(coin, coin.transform.parent.transform);
            }
            else if (number > 100)
            {
                Instantiate(coin, coin.transform.parent.transform);
                Instantiate(coin, coin.transform.parent.transform);
            }
        }

        public void CanClick()
        {
            gameObject.GetComponent<Button>().interactable = true;
            sunlight.SetActive(true);
            // Rotates -180 degrees every 4 s, looping incrementally forever, so the sunlight spins
            // steadily.
            sunlight.transform.DOLocalRotate(new Vector3(0, 0, -180), 4, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            signin.SetActive(true);
            signed.SetActive(false);
        }

        public void HadSigned()
        {
            gameObject.GetComponent<Button>().interactable = false;
            sunlight.SetActive(false);
            signin.SetActive(false);
            signed.SetActive(true);
        }

        public void SignBtnClick()
        {
            // When the service rejects the check-in, nothing changes.
            if (!checkInService.CheckIn())
            {
                return;
            }

            HadSigned();

            // Coins fly 0.15 s after the check-in.
            Invoke("CoinsFly", 0.15f);
            AnalyticsManager.Instance.LogSelectContentEvent(string.Format("common_sign_day_{0}",(day+1)), "button");
        }

        void CoinsFly()
        {
            // Closing the window waits until the particles finish, which leads into Sign.Remove
            // and the home popup chain.
            coins.OnParticleFlyComplete.AddListener(() =>
            {
                var sign = FindObjectOfType<Sign>();
                sign.CloseWindow();
            });
            
            
            var home = FindObjectOfType<Home>();
            // Bursts 16 coin particles from this cell to the Home coin icon.
            coins.burst(16, transform.position, home.coinIcon.transform.position);
            EffectAudioManager.playSound(EffectSound.GameOverGetCoinByAd, 1.0f, "audios/effect_sounds");
            Home.lastCoinCount = Facade.UserService.Get().coin;
        }
    }
}
