/*
 * The config category. Each name maps to a JSON file in a shared configs folder, and Save writes
 * content to that file through JsonManager.
 */
using EvroVan.Manager.Resource;

namespace EvroVan.Enumeration.Resource.Type
{
    public class ConfigResourceType : ResourceType
    {
        private const string PATH_PREFIX = "common/configs";

        private ConfigResourceType(string type)
        {
            this.type = type;
        }

        /// <summary>
        /// For example, name "main" gives "common/configs/main.json". The type string "configs"
        /// plays no part in the path.
        /// </summary>
        public override string GetResourcePath(string name)
        {
            return string.Format("{0}/{1}.json", PATH_PREFIX, name);
        }

        public override void Save(string name, string content)
        {
            JsonManager.SaveToLocalStorage(GetResourcePath(name), content);
        }

        public static readonly ConfigResourceType Instance = new ConfigResourceType("configs");
    }
}
