/*
 * Row in the language list that shows a language's display text and code. LanguageScrollView later
 * reads the code label's text back to find the current language and to set a new one.
 */
using EvroVan.Enumeration;
using UnityEngine;

namespace EvroVan.UI.Setting
{
    public class LanguageItem : MonoBehaviour
    {
        public GameObject code;
        public GameObject text;
        public GameObject selected;

        public void updateData(Language language)
        {
            text.GetComponentInChildren<UnityEngine.UI.Text>().text = language.Text;
            code.GetComponentInChildren<UnityEngine.UI.Text>().text = language.Code;
        }
    }
}
