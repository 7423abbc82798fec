/*
 * Plain data for one ad slot: id, type, a load state starting at Fail, and an ordered list of
 * string maps with current and successful indexes into it.
 */
using System.Collections.Generic;
using EvroVan.Common;
using UnityEngine;

namespace EvroVan.AdSDK.Common
{
    public class AdInfo
    {
        public string id;
        public string type;
        public int currentLoadOrderIndex;  // 当前的index
        public int successLoadOrderIndex; // 成功加载的index
        public LoadState loadState = LoadState.Fail;
        public List<Dictionary<string, string>> order;
    }
}
