/*
 * Maps the system language that Unity reports to a Language code. The property is read fresh on
 * each access, and only English and the Chinese variants are recognised.
 */
using EvroVan.Enumeration;
using UnityEngine;

namespace Elvinex.Util
{
    public static class LocalLanguageUtil
    {
        /// <summary>
        /// 客户端当前的系统语言
        /// </summary>
        public static string currentLanguage
        {
            get
            {
                // Plain Chinese is treated as Traditional. Every other system language logs a
                // warning and falls back to English.
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        return Language.EN.Code;
                    case SystemLanguage.ChineseSimplified:
                        return Language.ZH_CN.Code;
                    case SystemLanguage.ChineseTraditional:
                    case SystemLanguage.Chinese:
                        return Language.ZH_TW.Code;
                }
                Debug.LogWarningFormat("Unknown or Unsupported language = {0}, return EN language", Application.systemLanguage.ToString());
                return Language.EN.Code;
            }
        }
    }
}
