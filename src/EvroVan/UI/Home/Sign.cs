/*
 * Shows the daily sign-in window. Init marks each day item as signed, claimable or idle using the
 * check-in service. Remove hands control back to HomePage's popup chain, or closes the Home mask
 * when no HomePage exists.
 */
using static EvroVan.Common.Constant;
using EvroVan.Manager;
using EvroVan.Service;
using Elvinex.UI;
using Elvinex.Util;
using DG.Tweening;
using EvroVan.ThirdPart;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Home
{
    public class Sign : WindowBase
    {
        private static ICheckInService checkInService;

        public SignItem[] signItems;

        public Text signText;

        public Text coinPackageText;

        private void Start()
        {
            LanguageText();
            checkInService = Facade.CheckInService;
            TransIn();
            Init();
        }

        public void Init()
        {
            var checkInRewards = checkInService.ListCheckInReward();
            var cycle = checkInRewards.Count;

            var totalCheckIn = checkInService.Get().totalCheckInCount;
            // The number of days signed in the current cycle. For example, 7 rewards and 9 total
            // check-ins give 2, so items 0 and 1 show as signed and item 2 is next.
            var needReSetSign = totalCheckIn % cycle;
            // True when the last check-in came after the start of today.
            var haveCheckedInToday = checkInService.Get().lastCheckInTimestamp > TimeUtil.GetTodayMinTimestamp();
            for (var i = 0; i < signItems.Length; i++)
            {
                var signItem = signItems[i];
                // Item i takes reward i, so there must be no more items than rewards.
                signItem.Init(checkInRewards[i], i);

                if (i <= needReSetSign - 1)
                {
                    signItem.HadSigned();
                }
                else if (needReSetSign < 7)
                {
                    // Only the next unsigned day becomes clickable, and only if today's check-in
                    // is still open.
                    if (i == needReSetSign && !haveCheckedInToday)
                    {
                        signItem.CanClick();
                    }
                }
            }
        }
        
        void LanguageText()
        {
            signText.text =  Facade.LanguageService.GetBaseShowName("Sign");
            coinPackageText.text = Facade.LanguageService.GetBaseShowName("CoinsPackage");
        }

        public void CloseWindow()
        {
            TransOut(Remove);
        }

        public override void Remove()
        {
            OnWindowRemove.Invoke(this, true);

            // Destroy takes effect at the end of the frame, so the lookups below still run.
            Destroy(gameObject);
            var homePage = FindObjectOfType<HomePage>();
            if (homePage == null)
            {
                var home = FindObjectOfType<Home>();
                if (home == null)
                {
                    return;
                }
                home.CloseMask();
                return;
            }
            homePage.CheckFirstShowCatRandomWindow();
        }
    }
}
