/*
 * Builds one LanguageItem per entry in Language.AllLanguageList, marks the row whose code equals
 * the user's saved language, and makes each row selectable by click. A selection exists only as
 * each row's selected object being active, and it is saved by passing that row's code text to
 * SetLanguage.
 */
using System.Collections.Generic;
using static EvroVan.Common.Constant;
using EvroVan.Enumeration;
using EvroVan.Service;
using UnityEngine;

namespace EvroVan.UI.Setting
{
    public class LanguageScrollView : MonoBehaviour
    {
        private static IUserService _userService;
        public GameObject content;

        public GameObject LanguageItemPrefab;

        void Awake()
        {
            _userService = Facade.UserService;
        }

        void Start()
        {
            List<Language> all = Language.AllLanguageList;
            foreach (Language lang in all)
            {
                var item = Instantiate(LanguageItemPrefab, content.transform).GetComponent<LanguageItem>();
                item.updateData(lang);
            }

            LanguageItemListener();
        }

        private void LanguageItemListener()
        {
            // This runs in Start right after the rows are instantiated, so GetComponentsInChildren
            // finds all of them.
            LanguageItem[] items = content.GetComponentsInChildren<LanguageItem>();
            foreach (var item in items)
            {
                string code = _userService.Get().language;
                // A row is marked when its code label equals the user's saved language. If no row
                // matches, every row stays unmarked.
                if (item.code.GetComponent<UnityEngine.UI.Text>().text.Equals(code))
                {
                    item.selected.SetActive(true);
                }

                item.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                {
                    Manager.Audio.EffectAudioManager.playSound(Manager.Audio.EffectSound.HomeClickCat);
                    // Clearing every row first leaves exactly one marker visible after a click.
                    UnSelectAllItem();
                    SelectedItem(item);
                });
            }
            

        }

        void SelectedItem(LanguageItem item)
        {
            item.selected.SetActive(true);
            _userService.SetLanguage(item.code.GetComponent<UnityEngine.UI.Text>().text);
        }

        void UnSelectAllItem()
        {
            var items = content.GetComponentsInChildren<LanguageItem>();
            foreach (var item in items)
            {
                item.selected.SetActive(false);
            }
        }
    }
}
