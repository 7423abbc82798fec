/*
 * The audio category, named "audios". It overrides nothing, so every path or save call falls to
 * the base methods, which log a warning.
 */
namespace EvroVan.Enumeration.Resource.Type
{
    public class AudioResourceType : ResourceType
    {
        private AudioResourceType(string type)
        {
            this.type = type;
        }

        public static readonly AudioResourceType Instance = new AudioResourceType("audios");
    }
}
