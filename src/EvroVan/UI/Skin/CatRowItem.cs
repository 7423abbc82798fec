/*
 * Fills one row of cat tiles. UpdateData instantiates a CatItem for each resource under CatBox,
 * and UpdateNewData refreshes the existing tiles in child order.
 */
using System.Collections.Generic;
using UnityEngine;
using EvroVan.Model;
using EvroVan.Manager;

namespace EvroVan.UI.Skin
{
    public class CatRowItem : MonoBehaviour
    {
        public GameObject CatItemPrefab;
        public GameObject CatBox;


        public void UpdateData(List<CatResource> catRowItem, List<int> userOwnCatList, Dictionary<int, ItemOwn> ownCatPieceList)
        {
            foreach (CatResource item in catRowItem)
            {
                Instantiate(CatItemPrefab, CatBox.transform).GetComponent<CatItem>().UpdateData(item, userOwnCatList, ownCatPieceList);

            }
        }
        public void UpdateNewData(List<CatResource> catRowItem, List<int> userOwnCatList, Dictionary<int, ItemOwn> ownCatPieceList)
        {
            CatItem[] cats = CatBox.GetComponentsInChildren<CatItem>();
            // Tiles and resources are paired by index, so catRowItem needs at least as many
            // entries as there are active tiles.
            for (int i = 0; i < cats.Length; i++)
            {
                cats[i].UpdateData(catRowItem[i], userOwnCatList, ownCatPieceList);
            }
        }
    }

}
