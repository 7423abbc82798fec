/*
 * The song category. Each song name maps to a JSON file in its own folder under common/songs, and
 * Save writes content to that file through JsonManager.
 */
using EvroVan.Manager.Resource;

namespace EvroVan.Enumeration.Resource.Type
{
    public class SongResourceType : ResourceType
    {
        private const string PATH_PREFIX = "common/songs";

        private SongResourceType(string type)
        {
            this.type = type;
        }

        /// <summary>
        /// The name appears twice, as folder and file. For example, "abc" gives
        /// "common/songs/abc/abc.json".
        /// </summary>
        public override string GetResourcePath(string name)
        {
            return string.Format("{0}/{1}/{2}.json", PATH_PREFIX, name, name);
        }

        public override void Save(string name, string content)
        {
            JsonManager.SaveToLocalStorage(GetResourcePath(name), content);
        }

        public static readonly SongResourceType Instance = new SongResourceType("songs");
    }
}
