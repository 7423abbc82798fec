/*
 * Lays out the cat catalogue as rows of up to three in a scroll view. Start loads the cat
 * resources, the user's owned cat ids and the owned cat-piece records, and splits the cats into
 * rows. It then creates one CatRowItem per row under content and sizes content to fit. After that
 * it listens for ItemEvent.onCatPieceChange, and on each change it rebuilds the row lists and
 * pushes them into the existing row items in child order, without creating or removing rows.
 */
using System.Collections.Generic;
using static EvroVan.Common.Constant;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Manager;
using EvroVan.Model;
using EvroVan.Service;
using UnityEngine;

namespace EvroVan.UI.Skin
{
    public class CatScrollViewCtrl : MonoBehaviour
    {
        /// <summary>
        /// Static, so every instance's Awake writes the same Facade service here. It must be set
        /// before Start calls getRowCatList.
        /// </summary>
        private static IItemOwnService _itemOwnService;

        public GameObject CatRowItemPrefab;
        public GameObject content;
        private readonly List<CatResource> allCatsCopy = new List<CatResource>();

        private readonly List<List<CatResource>> rowCatsList = new List<List<CatResource>>();
        private readonly List<int> userOwnCatList = new List<int>();
        private Dictionary<int, ItemOwn> ownCatPieceList = new Dictionary<int, ItemOwn>();

        private void Awake()
        {
            _itemOwnService = Facade.ItemOwnService;
        }

        private void Start()
        {
            getRowCatList();
            // Rounds up so a partial last row still gets an item: 7 cats give ceil(7/3.0) = 3
            // rows.
            var rowCount = System.Math.Ceiling(allCatsCopy.Count / 3.0);
            for (var i = 0; i < rowCount; i++)
            {
                var catRowItem = Instantiate(CatRowItemPrefab, content.transform).GetComponent<CatRowItem>();
                catRowItem.UpdateData(rowCatsList[i], userOwnCatList, ownCatPieceList);
            }

            resizeContent();

            ItemEvent.onCatPieceChange.AddListener(UpdateRowCatList);
        }

        private void UpdateRowCatList(ChangeData data)
        {
            Debug.Log(" 猫咪碎片有改变");
            getRowCatList();
            var items = content.GetComponentsInChildren<CatRowItem>();
            for (var i = 0; i < items.Length; i++) items[i].UpdateNewData(rowCatsList[i], userOwnCatList, ownCatPieceList);
        }

        /// <summary>
        /// Refreshes the ownership data first, then rebuilds allCatsCopy and rowCatsList from the
        /// list CatManager.getCatList returns.
        /// </summary>
        private void getRowCatList()
        {
            getUserOwnCatList();
            getOwnCatPieceList();
            var catResources = new List<CatResource>();
            catResources = CatManager.getCatList();
            allCatsCopy.Clear();
            rowCatsList.Clear();
            foreach (var cat in catResources) allCatsCopy.Add(cat);
            Debug.Log("allCatsCopy.Count" + allCatsCopy.Count);
            var rowCount = System.Math.Ceiling(catResources.Count / 3.0);
            for (var i = 0; i < rowCount; i++)
            {
                // The last row holds the remainder: with 7 cats, row 2 gets 7 - 6 = 1 item and
                // earlier rows get 3.
                var itemCount = catResources.Count - i * 3 >= 3 ? 3 : catResources.Count - i * 3;
                var catList = new List<CatResource>();
                for (var j = 0; j < itemCount; j++) catList.Add(catResources[j + i * 3]);

                rowCatsList.Add(catList);
            }
        }

        /// <summary>
        ///     获取当前用户拥有的猫
        /// </summary>
        private void getUserOwnCatList()
        {
            var itemOwnList = _itemOwnService.ListItemsByType(ItemType.Cat);
            foreach (var item in itemOwnList)
            {
                userOwnCatList.Add(item.itemId);
                Debug.Log("用户当前拥有的猫id：" + item.itemId);
            }
        }

        private void getOwnCatPieceList()
        {
            // Replaces the dictionary reference instead of filling it, so row items receive the
            // new one only through UpdateData or UpdateNewData.
            ownCatPieceList = _itemOwnService.DictItemsByType(ItemType.CatPiece);
        }

        private void resizeContent()
        {
            float contentSizeY = 0;
            var items = content.GetComponentsInChildren<CatRowItem>();
            foreach (var item in items) contentSizeY += item.GetComponent<RectTransform>().sizeDelta.y;

            // Adds a fixed 200 to the summed row heights and pins the width to 750. For example,
            // three 300-high rows give a 750 x 1100 content rect.
            contentSizeY += 200f;
            content.GetComponent<RectTransform>().sizeDelta = new Vector2(750, contentSizeY);
        }
    }
}
