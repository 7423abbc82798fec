/*
 * A closed set of content categories, each a singleton subclass that the static fields below
 * expose. The base methods are fallbacks that log a warning: GetBundlePath returns the type name
 * and GetResourcePath returns the given name, so callers still get a string back. Parse turns a
 * name back into its singleton.
 */
using UnityEngine;

namespace EvroVan.Enumeration.Resource.Type
{
    public abstract class ResourceType
    {
        public static readonly ResourceType Audio = AudioResourceType.Instance;
        public static readonly ResourceType Cat = CatResourceType.Instance;
        public static readonly ResourceType Config = ConfigResourceType.Instance;
        public static readonly ResourceType Song = SongResourceType.Instance;

        /// <summary>
        /// Each subclass constructor sets this category name. ToString returns it and Parse matches
        /// against it.
        /// </summary>
        protected string type;

        protected ResourceType()
        {
        }

        public virtual string GetBundlePath(string path)
        {
            Debug.LogWarningFormat("ResourceType:{0} NOT support GetBundlePath", type);
            return type;
        }

        public virtual string GetResourcePath(string name)
        {
            Debug.LogWarningFormat("ResourceType:{0} NOT support GetResourcePath", type);
            return name;
        }

        public virtual void Save(string name, string content)
        {
            Debug.LogWarningFormat("ResourceType:{0} NOT support Save", type);
        }

        public override string ToString()
        {
            return type;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. For example, "songs" returns Song, but "Songs"
        /// logs a warning and returns null, so callers must handle null.
        /// </summary>
        public static ResourceType Parse(string type)
        {
            if (type == Audio.type)
            {
                return Audio;
            }
            else if (type == Cat.type)
            {
                return Cat;
            }
            else if (type == Config.type)
            {
                return Config;
            }
            else if (type == Song.type)
            {
                return Song;
            }

            Debug.LogWarningFormat("can't parse ResourceType:{0}", type);
            return null;
        }
    }
}
