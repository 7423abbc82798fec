/*
 * Loads PK-mode settings from the Pk JSON config into static properties and caches per-user head
 * sprites for PK screens. PkConfig.Init reads a list of id/value entries and passes each to
 * JsonUtil.SetValue against the PkConfig type. PkHeadImgManager first stores a user's cat head as
 * a placeholder, then replaces it with the player's own head or a downloaded one. After a
 * replacement it raises PkEvent.loadRemoteHeadImgComplete with the user id.
 */
using System.Collections.Generic;

using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.DTO;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Http;
using EvroVan.Manager.Resource;
using EvroVan.Model;

using UnityEngine;

namespace EvroVan.Manager {
    public static class PkConfig {
        public static int PkEnergyCost { get; set; }
        public static int DefaultCupRewards { get; set; }
        public static int[] WinCupRewards { get; set; }
        public static int[] RatingRuleCups { get; set; }
        public static int[] RatingRuleCatFoods { get; set; }
        public static int[] RatingRuleCoins { get; set; }
        public static string[] RatingRuleTitleNames { get; set; }

        public static void Init() {
            var dtos = JsonManager.Load<List<CommonConfigDTO>>(ConfigResourceName.Pk);
            // Each entry's id names the PkConfig member that receives the entry's value.
            foreach (var dto in dtos) {
                JsonUtil.SetValue(typeof(PkConfig), dto.id, dto.value);
            }
        }
     }



    public static class PkHeadImgManager {
        public static Dictionary<int, Sprite> dUserHead = new Dictionary<int, Sprite>();
        /// <summary>
        /// The cat placeholder is stored first so that a sprite exists at once; the local player's
        /// head comes from UserInfoService.GetHead, other users' heads come from url, and an empty
        /// url leaves the placeholder in place.
        /// </summary>
        public static void LoadRemoteHeadImg(string url, int userId, int catId) {
            dUserHead[userId] = GetCatSpriteByCatId(catId);
            var userInfo = Common.Constant.Facade.UserInfoService.Get();
            if (userInfo != null && userId == userInfo.id) {

                Common.Constant.Facade.UserInfoService.GetHead((tex) => {
                    if (tex == null) {
                        return;
                    }
                    // The rect covers the whole texture, and the pivot (0,0) puts the origin at
                    // the bottom-left corner.
                    Sprite sprite = Sprite.Create(tex,
                        new Rect(0, 0, tex.width, tex.height),
                        new Vector2(0, 0));
                    dUserHead[userId] = sprite;
                    PkEvent.loadRemoteHeadImgComplete.Invoke(userId);
                });
            } else {
                if (string.IsNullOrEmpty(url)) {
                    return;
                }
                // No fail callback is given, so a failed download keeps the placeholder and raises
                // no event.
                HttpManager.GetTexture2D(url, (tex) => {
                    Sprite sprite = Sprite.Create(tex,
                        new Rect(0, 0, tex.width, tex.height),
                        new Vector2(0, 0));
                    dUserHead[userId] = sprite;
                    PkEvent.loadRemoteHeadImgComplete.Invoke(userId);
                    Debug.Log("lily -> 头像加载完毕~~~~~~");
                });
            }
        }

        public static Sprite GetHeadSpriteByUserId(int userId) {
            // The indexer throws KeyNotFoundException for a user never passed to
            // LoadRemoteHeadImg, or for any user after ClearSaveImg.
            return dUserHead[userId];
        }

        private static Sprite GetCatSpriteByCatId(int catId) {
            var cat = CatManager.getCatById(catId);
            return cat.CatHeadImg;
        }

        public static void ClearSaveImg() {
            dUserHead.Clear();
        }

    }
}
