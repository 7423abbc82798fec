/*
 * Serializable theme configuration: identity, take type, local and remote asset paths, plus price
 * and task id.
 */
using System;
using EvroVan.Enumeration;

namespace EvroVan.Model
{
    [Serializable]
    public class Theme
    {
        public int id { get; set; }
        public string name { get; set; }
        public ItemTakeType type { get; set; }
        public string localPath { get; set; }
        public string remotePath { get; set; }
        public int price { get; set; }
        public int taskId { get; set; }
    }
}
