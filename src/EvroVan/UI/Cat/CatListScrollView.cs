/*
 * A scrolling cat list built on FastVList. Start fetches the cat service through the facade, using
 * null-conditional access so a missing facade or service leaves the list empty. Detail-window data
 * changes and language changes redraw only the visible rows. A backup change to the user's cats
 * rebuilds the whole list through Init, which clears it and adds one row per CatVo, each with the
 * value 241 and the shared row prefab.
 */
using Elvinex.UI.List;
using EvroVan.Common;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

namespace EvroVan.UI.Cat
{
    public class CatFavorFullEvent : UnityEvent
    {
    }

    public class HideCatRandomBtnEvent : UnityEvent
    {
    }
    
    public class CatListScrollView : FastVList
    {
        private static ICatService catService;
        public GameObject catListItemPrefab;

        protected override void Start()
        {
            base.Start();
            
            catService = Common.Constant.Facade?.CatService;
            CatDetailWindow.onCatListDataChangeEvent.AddListener(RefreshVisibleList);
            GameEvent.OnLanguageChanged.AddListener(RefreshVisibleList);
            BackupEvent.onUserCatsChange.AddListener(OnUserCatsChange);

            Init();
        }


        private void OnUserCatsChange()
        {
            Init();
        }

        private void Init()
        {
            var list = catService?.ListAllCatVo();
            Clear();

            list?.ForEach(vo =>
            {
                AddItemData(vo, 241f, catListItemPrefab);
            });
            
        }

        protected override void OnEnable()
        {
            // Visible rows are redrawn on re-enable, so changes made while the list was hidden
            // show up. Before any rows exist, visiableList is null and nothing happens.
            if (visiableList == null) return;
            
            visiableList.ForEach(item =>
            {
                item.renderer.UpdateView();
            });
            
        }


        void RefreshVisibleList()
        {
            Debug.Log("收到事件啦");
            // UpdateData(true) is called first, then each visible renderer redraws itself from its
            // data.
            UpdateData(true);
            visiableList.ForEach(item =>
            {
                item.renderer.UpdateView();
            });
            
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            CatDetailWindow.onCatListDataChangeEvent.RemoveListener(RefreshVisibleList);
            GameEvent.OnLanguageChanged.RemoveListener(RefreshVisibleList);
            BackupEvent.onUserCatsChange.RemoveListener(OnUserCatsChange);
        }

        void OnDisable()
        {

        }

        
    }
}
