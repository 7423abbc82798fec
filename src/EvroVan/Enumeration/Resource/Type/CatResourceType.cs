/*
 * The cat category, named "cats". Bundle paths start with that name, and Save hands content to
 * AssetBundleManager for local bundle storage.
 */
using EvroVan.Manager.Resource;

namespace EvroVan.Enumeration.Resource.Type
{
    public class CatResourceType : ResourceType
    {
        private CatResourceType(string type)
        {
            this.type = type;
        }

        /// <summary>
        /// For example, path "x" gives "cats/x".
        /// </summary>
        public override string GetBundlePath(string path)
        {
            return string.Format("{0}/{1}", type, path);
        }

        public override void Save(string name, string content)
        {
            AssetBundleManager.SaveBundleToLocalStorage(GetBundlePath(name), content);
        }

        public static readonly CatResourceType Instance = new CatResourceType("cats");
    }
}
