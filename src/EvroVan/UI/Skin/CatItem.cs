/*
 * Shows one cat skin tile. UpdateData reads the cat's data, the owned-cat list and the piece
 * counts and picks a CatState, and UpdateCatItemStatus then sets the preview, selection border and
 * progress bar for that state. Clicking a Use tile makes that cat current. A
 * CatManager.OnCatChange listener moves tiles between Use and Using and leaves locked tiles
 * untouched.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using static EvroVan.Common.Constant;
using EvroVan.Service;
using EvroVan.Manager;
using EvroVan.ThirdPart;
using EvroVan.Model;

namespace EvroVan.UI.Skin
{
    public class CatItem : MonoBehaviour
    {
        /// <summary>
        /// Shared by all tiles and set in Awake; UpdateData reads it, so a tile's Awake must have
        /// run before UpdateData is called.
        /// </summary>
        private static IUserService _userService;

        private CatState catState;
        private int id;
        private string name;
        private Sprite previewImage;
        private int pieceCount;
        private int userPieceCount;
        /// <summary>
        /// Stored so OnDestroy can remove the exact delegate added in Start.
        /// </summary>
        private UnityAction<CatResource> onCatChange;
        public GameObject CatName;
        public GameObject PreviewImage;
        public GameObject Select_Border;
        public GameObject ProgressMask;
        public GameObject ProgressText;
        public GameObject ProgressBarNow;


        public void UpdateData(CatResource catResource, List<int> userOwnCatList, Dictionary<int, ItemOwn> ownCatPieceList)
        {
            id = catResource.cat.id;
            name = catResource.cat.name;
            previewImage = catResource.PreviewImage;
            pieceCount = catResource.cat.pieceCount; //总块数
            // A cat with no entry in the piece dictionary counts as zero pieces.
            userPieceCount = ownCatPieceList.ContainsKey(id) ? ownCatPieceList[id].count : 0; //玩家拥有的块数
            Debug.Log("userPieceCount" + userPieceCount);

            //刷新item的图片状态
            CatName.GetComponent<Text>().text = name; //根据猫的数据


            // Checks run in priority order: current cat, free cat (pieceCount 0), owned cat, no
            // pieces, then partial progress. For example, pieceCount 10, not owned and 3 pieces
            // gives Progress.
            if (catResource.cat.id == _userService.Get().catId) //最高优先级
            {
                catState = CatState.Using;
                UpdateCatItemStatus(catState);
            }
            else if (pieceCount == 0)
            {
                catState = CatState.Use;
                UpdateCatItemStatus(catState);
            }
            else if (userOwnCatList != null && userOwnCatList.Contains(id))  //是否已拥有
            {
                catState = CatState.Use;
                UpdateCatItemStatus(catState);
            }
            else if (userPieceCount == 0) //是否有该块
            {
                catState = CatState.NoPiece;
                UpdateCatItemStatus(catState);
            }
            else
            {
                catState = CatState.Progress;   //进度条
                UpdateCatItemStatus(catState);
            }
        }


        private void UpdateCatItemStatus(CatState type)
        {
            switch (type)
            {
                case CatState.Use:
                    PreviewImage.GetComponent<Image>().sprite = previewImage;
                    Select_Border.SetActive(false);
                    ProgressMask.SetActive(false);
                    break;

                case CatState.Using:
                    PreviewImage.GetComponent<Image>().sprite = previewImage;
                    Select_Border.SetActive(true);
                    ProgressMask.SetActive(false);
                    break;

                // No preview sprite is assigned here, so the prefab's image stays.
                case CatState.NoPiece:
                    Select_Border.SetActive(false);
                    ProgressMask.SetActive(false);
                    break;

                case CatState.Progress:
                    PreviewImage.GetComponent<Image>().sprite = previewImage;
                    ProgressMask.SetActive(true);
                    ProgressText.GetComponent<Text>().text = userPieceCount + "/" + pieceCount;
                    // The fill tweens over 0.5 s to the owned fraction: 3 of 10 pieces shows
                    // "3/10" and fills to 0.3.
                    ProgressBarNow.GetComponent<Image>().DOFillAmount(userPieceCount == 0 ? 0 : (float)userPieceCount / pieceCount, 0.5f);
                    Select_Border.SetActive(false);
                    break;
            }
        }


        /// <summary>
        /// 点击使用按钮
        /// </summary>
        public void CatItemOnClick()
        {
            // Only Use tiles respond; taps on Using, NoPiece and Progress tiles do nothing.
            if (catState != CatState.Use)
            {
                return;
            }

            // Switches the cat in CatManager, then stores the id in the user service.
            CatManager.setCat(id);
            _userService.SetCatId(id);
            AnalyticsManager.Instance.LogSelectContentEvent("skin_cat_use_" + id, "button");
        }

        private void Start()
        {
            CatManager.OnCatChange.AddListener(onCatChange = catResource => {
                //当前item是不是使用中的状态
                if (catState == CatState.Progress) //不需要更新
                {
                    return;
                }
                else if (catState == CatState.NoPiece) //不需要更新
                {
                    return;
                }
                else if (id == catResource.cat.id)
                {
                    catState = CatState.Using;
                    UpdateCatItemStatus(catState);
                }
                else
                {
                    catState = CatState.Use;
                    UpdateCatItemStatus(catState);
                }
            });
        }

        private void Awake()
        {
            _userService = Facade.UserService;
        }

        private void OnDestroy()
        {
            if (onCatChange != null)
                CatManager.OnCatChange.RemoveListener(onCatChange);
        }
    }
}
