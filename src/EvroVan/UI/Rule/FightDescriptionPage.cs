/*
 * Rules popup for matches. It shows a localized title and two content paragraphs, one LvTemplate
 * row per rating rule, and the trophy change for finishing first through fourth. The text is set
 * at once in Start, while the rows and rewards are filled only after the entry transition
 * finishes. Remove plays the exit transition, then reports and destroys the window.
 */
using DG.Tweening;
using Elvinex.UI;
using static EvroVan.Common.Constant;
using EvroVan.Service;
using EvroVan.Service.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.Rule
{
    public class FightDescriptionPage : WindowBase
    {

        private const string TITLE_KEY = "PkPopDescTitle";
        private const string PK_POP_DESC_CONTENT1 = "PkPopDescContent1";
        private const string PK_POP_DESC_CONTENT2 = "PkPopDescContent2";
        
        private static ITrophyService trophyService;

        public Text winReward1St;
        public Text winReward2Nd;
        public Text winReward3Th;
        public Text winReward4Th;

        public GameObject lvTemplate;
        public Transform content;

        public Text pageTitle;
        public Text pageIconText;
        public Text content1;
        public Text content2;

        void Start()
        {
            UpdateText();
            // Because the rows are built inside the transition callback, the content list stays
            // empty while the window animates in.
            TransIn(()=>{
                trophyService = Facade.TrophyService;
                trophyService.ListRatingRules().ForEach((ratingRule)=>{
                    // Each rule clones lvTemplate under content, and GetComponent must find a
                    // LvTemplate on the clone before the rule's data can be written into it.
                    var item = Instantiate(lvTemplate.gameObject, content).GetComponent<LvTemplate>();
                    item.UpdateData(ratingRule);
                });

                int winRankingOneReward = trophyService.GetTrophyByRank(1);
                // Positive values get a plus sign, so 20 shows "+20". Zero shows "0", and a
                // negative value keeps its own minus sign, so -5 shows "-5".
                winReward1St.text = winRankingOneReward > 0 ? "+" + winRankingOneReward : winRankingOneReward.ToString();

                int winRankingTwoReward = trophyService.GetTrophyByRank(2);
                winReward2Nd.text = winRankingTwoReward > 0 ? "+" + winRankingTwoReward : winRankingTwoReward.ToString();

                int winRankingThreeReward = trophyService.GetTrophyByRank(3);
                winReward3Th.text = winRankingThreeReward > 0 ? "+" + winRankingThreeReward : winRankingThreeReward.ToString();

                int winRankingFourReward = trophyService.GetTrophyByRank(4);
                winReward4Th.text = winRankingFourReward > 0 ? "+" + winRankingFourReward : winRankingFourReward.ToString();
            });
        }

        private void UpdateText(){
            Service.ILanguageService languageService = Facade.LanguageService;
		    pageTitle.text = languageService.GetBaseShowName(TITLE_KEY);
		    // The title key fills both the page title and the icon text.
		    pageIconText.text = languageService.GetBaseShowName(TITLE_KEY);
		    content1.text = languageService.GetBaseShowName(PK_POP_DESC_CONTENT1);
            content2.text = languageService.GetBaseShowName(PK_POP_DESC_CONTENT2);
        }

          public override void Remove()
        {
            TransOut(()=>{
                OnWindowRemove.Invoke(this, true);
                Destroy(gameObject);
            });
        }
    }

}
