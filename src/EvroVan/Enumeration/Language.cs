/*
 * Defines the three supported languages as fixed instances, each with a code and a display name,
 * and turns a string back into one of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvroVan.Enumeration {
    public class Language {
        public static readonly Language EN = new Language("en", "English");
        public static readonly Language ZH_TW = new Language("zh-TW", "繁體中文");
        public static readonly Language ZH_CN = new Language("zh-CN", "简体中文");
        
        /// <summary>
        /// Parsing searches this list in order and takes the first match.
        /// </summary>
        public static readonly List<Language> AllLanguageList = new List<Language>() { EN, ZH_CN, ZH_TW };

        private Language(string code, string text) {
            Code = code;
            Text = text;
        }

        public string Code { get; private set; }

        public string Text { get; private set; }

        public override string ToString() {
            return string.Format("code={0}, text={1}", Code, Text);
        }

        /// <summary>
        /// Compares value with each code and each text, case-sensitively, so "zh-CN" and "简体中文"
        /// both give ZH_CN. Unknown input logs a warning and returns defaultLanguage, or EN when
        /// none is passed. A null value matches nothing, because string Equals(null) is false, and
        /// falls back the same way.
        /// </summary>
        public static Language ParseFromCodeOrText(string value, Language defaultLanguage = null) {
            foreach (var language in AllLanguageList) {
                if (language.Code.Equals(value) || language.Text.Equals(value)) {
                    return language;
                }
            }
            Debug.LogWarningFormat("unknown value={0}", value);
            return defaultLanguage ?? EN;
        }
    }
}
