/*
 * Scrolling lists that keep data items separate from on-screen renderers and bind renderers only
 * to items overlapping the viewport. Items are added to dataList, filtered into filterList, laid
 * out into positions, and then tested against the visible rectangle. Items leaving view are
 * hidden, and newly visible ones get renderers from per-template pools. Edits only set flags that
 * FixedUpdate acts on, so several edits in one frame cost one refilter and one layout. FastHList
 * supplies the horizontal layout and visibility pass on top of FastListBase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Elvinex.UI.List
{
    public class FastListBase : ScrollRect
    {
        /// <summary>
        /// dataList holds every item in insertion order, and filterList holds the subset passing
        /// the filter in the same order. visiableList holds the items currently bound to renderers.
        /// </summary>
        public List<ListItemBase> filterList;
        public List<ListItemBase> dataList;
        public List<ListItemBase> visiableList;
        protected bool needUpdateLayout = false;
        protected bool needUpdateData = false;
        /// <summary>
        /// Inactive renderer GameObjects kept for reuse, keyed by the template they were created
        /// from.
        /// </summary>
        protected Dictionary<GameObject, List<GameObject>> _itemPool;
        protected Vector2 viewSize;
        protected Rect viewRect;
        public SelectIndexChangeEvent OnSelectChange = new SelectIndexChangeEvent();

        /// <summary>
        /// The default filter passes every item.
        /// </summary>
        protected Predicate<ListItemBase> _filter = (ListItemBase item) =>
        {
            return true;
        };

        public Predicate<ListItemBase> filter
        {
            get
            {
                return _filter;
            }
            // Assigning a filter schedules a refilter on the next FixedUpdate.
            set
            {
                _filter = value;
                needUpdateData = true;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            dataList = new List<ListItemBase>();
            filterList = new List<ListItemBase>();
            visiableList = new List<ListItemBase>();
            _itemPool = new Dictionary<GameObject, List<GameObject>>();
            // The viewport size is captured once here, and every visibility pass reuses it for
            // viewRect.
            viewSize = GetComponent<RectTransform>().rect.size;
            viewRect = new Rect(0, 0, viewSize.x, viewSize.y);
        }

        public virtual void ViewItemAt(int index, bool animation)
        { }

        public virtual ListItemBase AddItemData(object data, Vector2 size, GameObject itemTemplete)
        {
            ListItemBase item = CreateItem(data, size, itemTemplete);
            dataList.Add(item);
            needUpdateData = true;
            return item;
        }

        /// <summary>
        /// Creates the pool entry the first time a template is seen, so GetItemRenderer can index
        /// _itemPool directly. It also subscribes to item changes so that a layout-affecting change
        /// marks layout dirty.
        /// </summary>
        private ListItemBase CreateItem(object data, Vector2 size, GameObject itemTemplete)
        {
            var listItem = new ListItemBase(data);
            listItem.itemTemplete = itemTemplete;
            if (!_itemPool.ContainsKey(itemTemplete))
            {
                _itemPool.Add(itemTemplete, new List<GameObject>());
            }
            listItem.updateSize(size);
            listItem.OnItemChange += OnItemChange;
            return listItem;
        }

        protected virtual void OnItemChange(ListItemBase item, bool bLayoutDirty)
        {
            if (bLayoutDirty)
            {
                needUpdateLayout = true;
            }
        }

        /// <summary>
        /// index is a position in dataList, not in the filtered order.
        /// </summary>
        public ListItemBase InsertItemData(int index, object data, Vector2 size, GameObject itemTemplete)
        {
            ListItemBase item = CreateItem(data, size, itemTemplete);
            dataList.Insert(index, item);
            needUpdateData = true;
            return item;
        }

        public void RemoveItemData(ListItemBase item)
        {
            dataList.Remove(item);
            item.OnItemChange -= OnItemChange;
            needUpdateData = true;
        }

        /// <summary>
        /// index is a position in filterList, the displayed order, which differs from dataList when
        /// the filter hides items.
        /// </summary>
        public void RemoveItemDataAt(int index)
        {
            RemoveItemData(filterList[index]);
        }

        /// <summary>
        /// Refilters and lays out immediately rather than waiting for FixedUpdate.
        /// </summary>
        public void Clear()
        {
            dataList.Clear();
            UpdateData();
            UpdateItemListLayout();
        }

        public void UpdateData(bool updateLayoutNow = false)
        {
            needUpdateData = false;
            filterList = dataList.FindAll(_filter);
            if (updateLayoutNow)
            {
                UpdateItemListLayout();
            }
            else
            {
                needUpdateLayout = true;
            }
        }

        public virtual void UpdateItemListLayout()
        {
            needUpdateLayout = false;
        }

        public virtual void UpdateItemVisible(bool animation)
        { }

        /// <summary>
        /// Takes the first pooled instance for the template and reactivates it. When the pool is
        /// empty it instantiates the template under content, gives the new renderer that pool list
        /// and runs ItemRendererInit, so initialization happens once per instance.
        /// </summary>
        protected ItemRendererBase GetItemRenderer(GameObject itemTemplete)
        {
            var rendererPool = _itemPool[itemTemplete];
            if (rendererPool.Count > 0)
            {
                var obj = rendererPool[0];
                obj.SetActive(true);
                rendererPool.RemoveAt(0);
                return obj.GetComponent<ItemRendererBase>();
            }
            else
            {
                var obj = GameObject.Instantiate(itemTemplete, content).GetComponent<ItemRendererBase>();
                obj.pool = rendererPool;
                ItemRendererInit(obj);
                return obj;
            }
        }

        protected virtual void ItemRendererInit(ItemRendererBase item)
        { }

        /// <summary>
        /// A refilter sets needUpdateLayout, so the layout follows in the same call. When nothing
        /// is pending but the ScrollRect is still moving, only visibility is refreshed, since
        /// scrolling changes which items overlap but not their positions.
        /// </summary>
        void FixedUpdate()
        {
            if (needUpdateData)
            {
                UpdateData();
            }
            if (needUpdateLayout)
            {
                UpdateItemListLayout();
            }
            else if (velocity.sqrMagnitude != 0)
            {
                UpdateItemVisible(false);
            }
        }

        public virtual void TransIn(DG.Tweening.TweenCallback complete = null)
        {

        }

        public virtual void TransOut(DG.Tweening.TweenCallback complete = null)
        {
        }
    }
}
