/*
 * Serializable state holding a triggered cat, the trigger's timestamp and a first-show flag.
 */
using System;

namespace EvroVan.Model
{
    [Serializable]
    public class CatRandom
    {
        public long lastTriggerTimestamp { get; set; }
        public Cat triggerCat { get; set; }
        /// <summary>
        /// 开始游戏页面第一次展示
        /// </summary>
        public bool firstShow { get; set; }
    }
}
