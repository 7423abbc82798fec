/*
 * Names the bundled configuration files as a closed set of shared instances, each wrapping one
 * bare file name. Callers use Name() or ToString() to get that name and GetLocalPath() to turn it
 * into a local resource path through the Config resource type. Adding a config file means adding
 * another static field here. Localized configs come in pairs, where the companion's name is the
 * base name plus _language, such as album and album_language.
 */
using UnityEngine;

namespace EvroVan.Enumeration.Resource {
    /// <summary>
    /// The static fields come after the methods. Since each one is a single shared object,
    /// comparing two of them by reference is enough.
    /// </summary>
    public class ConfigResourceName {
        private readonly string name;
        /// <summary>
        /// Private, so the static fields below are the only instances that can exist.
        /// </summary>
        private ConfigResourceName(string name) {
            this.name = name;
        }

        /// <summary>
        /// A method rather than a property, it returns the raw name, for example "cats_language"
        /// for CatLanguage.
        /// </summary>
        public string Name() {
            return name;
        }

        /// <summary>
        /// Hands the stored name to GetResourcePath on Type.ResourceType.Config, so the path layout
        /// is decided there and not here. For Song the call passes "songs".
        /// </summary>
        public string GetLocalPath() {
            return Type.ResourceType.Config.GetResourcePath(name);
        }

        /// <summary>
        /// Returns the same string as Name(), so an instance shows up as the bare file name in
        /// string formatting and logs.
        /// </summary>
        public override string ToString() {
            return name;
        }

        /// <summary>
        /// 成就配置
        /// </summary>
        public static readonly ConfigResourceName Achievement = new ConfigResourceName("achievements");

        /// <summary>
        /// android的广告Key
        /// </summary>
        public static readonly ConfigResourceName AdKeyAndroid = new ConfigResourceName("ad_key_android");
        /// <summary>
        /// iOS的广告Key
        /// </summary>
        public static readonly ConfigResourceName AdKeyIos = new ConfigResourceName("ad_key_ios");

        /// <summary>
        /// 专辑配置
        /// </summary>
        public static readonly ConfigResourceName Album = new ConfigResourceName("album");

        /// <summary>
        /// 专辑的多语言化
        /// </summary>
        public static readonly ConfigResourceName AlbumLanguage = new ConfigResourceName("album_language");

        /// <summary>
        /// 基础配置
        /// </summary>
        public static readonly ConfigResourceName Base = new ConfigResourceName("base");

        /// <summary>
        /// 基础配置的多语言化
        /// </summary>
        public static readonly ConfigResourceName BaseLanguage = new ConfigResourceName("base_language");

        /// <summary>
        /// 按钮音效
        /// </summary>
        public static readonly ConfigResourceName ButtonSound = new ConfigResourceName("button_sound");

        /// <summary>
        /// 猫猫配置
        /// </summary>
        public static readonly ConfigResourceName Cat = new ConfigResourceName("cats");

        /// <summary>
        /// 猫猫配置的多语言化
        /// </summary>
        public static readonly ConfigResourceName CatLanguage = new ConfigResourceName("cats_language");

        /// <summary>
        /// 游戏结束盲盒配置
        /// </summary>
        public static readonly ConfigResourceName GameEndGiftBox = new ConfigResourceName("game_end_gift_box");

        /// <summary>
        /// 热门歌曲
        /// </summary>
        public static readonly ConfigResourceName HotSong = new ConfigResourceName("hot_songs");

        /// <summary>
        /// 乐器配置
        /// </summary>
        public static readonly ConfigResourceName Instrument = new ConfigResourceName("instrument");

        /// <summary>
        /// 竞技
        /// </summary>
        public static readonly ConfigResourceName Pk = new ConfigResourceName("pk");

        /// <summary>
        /// 资源文件版本配置
        /// </summary>
        public static readonly ConfigResourceName ResourcesVersion = new ConfigResourceName("resources_version");

        /// <summary>
        /// 奖励配置
        /// </summary>
        public static readonly ConfigResourceName Reward = new ConfigResourceName("rewards");

        /// <summary>
        /// 服务器配置
        /// </summary>
        public static readonly ConfigResourceName Server = new ConfigResourceName("servers");

        /// <summary>
        /// 歌曲配置
        /// </summary>
        public static readonly ConfigResourceName Song = new ConfigResourceName("songs");

        /// <summary>
        /// 歌曲配置的多语言化
        /// </summary>
        public static readonly ConfigResourceName SongLanguage = new ConfigResourceName("songs_language");

        /// <summary>
        /// 任务游戏
        /// /// </summary>
        public static readonly ConfigResourceName Task = new ConfigResourceName("tasks");

        /// <summary>
        /// 主题配置
        /// </summary>
        public static readonly ConfigResourceName Theme = new ConfigResourceName("themes");
    }
}
