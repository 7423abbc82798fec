/*
 * Fills one ranking row from a RankingVO: the rank number, a medal icon and head background color
 * for the top three, the nickname, the trophy count and the head image. UpdateView is the
 * list-driven entry that reads the row's data, and RankListPage calls UpdateData directly for the
 * player's own row. The head image is either the default sprite or is fetched over HTTP and turned
 * into a sprite when it arrives.
 */
using Elvinex.UI.List;
using Elvinex.UI.Images;
using EvroVan.Manager.Http;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.RankList
{
    public class RankItemRender : ItemRendererBase
    {
        
        public Text order;

        public Image orderIcon;
        public Sprite gold;
        public Sprite silver;
        public Sprite copper;

        public CircleImage headImg;
        public Image headImgBg;
        public Sprite defaultHeadImg;

        public Color color1St;
        public Color color2Nd;
        public Color color3Th;
        public Color color4Below;

        public Text nickName;

        public Text trophyCount;


        /// <summary>
        /// List renderer hook. If rowData is not a RankingVO, the cast gives null and UpdateData
        /// leaves the row unchanged.
        /// </summary>
        public override void UpdateView()
        {
            var rankingVo = item.rowData as RankingVO;
            UpdateData(rankingVo);
        }

        public void UpdateData(RankingVO rankingVo)
        {
            if(rankingVo == null){
                return;
            }
            // Order -1 means the player is not ranked, so a fixed text label is shown instead of a
            // number.
            order.text = rankingVo.Order == -1 ? "未上榜" : rankingVo.Order.ToString();
            // Without an order icon the method stops after the rank text, so the nickname,
            // trophies, background color and head image keep their old values.
            if(orderIcon == null){
                return;
            }
            switch (rankingVo.Order)
            {
                case 1:
                    orderIcon.color = Color.white;
                    orderIcon.sprite = gold;
                    headImgBg.color = color1St;
                    break;
                case 2:
                    orderIcon.color = Color.white;
                    orderIcon.sprite = silver;
                    headImgBg.color = color2Nd;
                    break;
                case 3:
                    orderIcon.color = Color.white;
                    orderIcon.sprite = copper;
                    headImgBg.color = color3Th;
                    break;
                // Every order other than 1 to 3, including -1, makes the icon fully transparent
                // and gives the head background the fourth color.
                default:
                    orderIcon.color = Color.clear;
                    headImgBg.color = color4Below;
                    break;
            }
            nickName.text = rankingVo.Nickname;
            trophyCount.text = rankingVo.Trophies.ToString();
            if(string.IsNullOrEmpty(rankingVo.HeadImgUrl)){
                headImg.sprite = defaultHeadImg;
            }else{
                // The request is asynchronous: OnHeadImageLoaded sets the sprite later, and until
                // then headImg keeps its previous sprite.
                HttpManager.GetTexture2D(rankingVo.HeadImgUrl, OnHeadImageLoaded, null);
            }
        }

        private void OnHeadImageLoaded(Texture2D tex)
        {
            if(headImg == null){
                return;
            }
            // The rect covers the whole texture, and pivot (0,0) puts the sprite's origin at its
            // bottom-left corner.
            var sprite = Sprite.Create(tex,
                                new Rect(0, 0, tex.width, tex.height),
                                new Vector2(0.0f, 0.0f));
            headImg.sprite = sprite;
        }
    }
}
