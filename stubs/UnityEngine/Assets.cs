// Stand-in for Unity's asset types and Resources: TextAsset, Texture/Texture2D, Sprite, Material, Shader, Resources.Load.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    public class TextAsset : Object {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }


    public class Texture : Object {
        internal int w = 2, h = 2;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }

    public class Texture2D : Texture {
        byte[] encoded;
        public Texture2D(int width, int height) { w = width; h = height; }
        // Reads the size from a PNG or JPEG header; the pixels are not decoded.
        public bool LoadImage(byte[] data) {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            } else if (data[0] == 0xFF && data[1] == 0xD8) {
                int i = 2;
                while (i + 9 < data.Length && data[i] == 0xFF) {
                    int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8]; break; }
                    i += 2 + len;
                }
            } else return false;
            encoded = data;
            return true;
        }
        /// <summary>
        /// Unity uploads the pixels to the GPU here, while in this stub Apply does nothing.
        /// </summary>
        public void Apply() { }
        /// <summary>
        /// Unity encodes the pixels, but this returns the bytes LoadImage last accepted unchanged,
        /// JPEG included, or an empty array.
        /// </summary>
        public byte[] EncodeToPNG() => encoded ?? new byte[0];
    }


    public sealed class Sprite : Object {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        Sprite() { texture = new Texture2D(2, 2); rect = new Rect(0, 0, 2, 2); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public sealed class Shader : Object { }

    public class Material : Object {
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        Material() { }
    }

    public static class Resources {
        internal static string Root => Path.Combine(Application.dataPath, "Resources");
        // The file whose name is the path plus any extension.
        internal static string FindFile(string dir, string path) {
            string full = Path.Combine(dir, path.Replace('\\', '/'));
            string folder = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(folder)) return null;
            return Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase))
                ?? (File.Exists(full) ? full : null);
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) {
            string f = FindFile(Root, path);
            if (f == null) return null;
            // Only TextAsset is produced, so a request for Texture2D or GameObject gives null
            // here, where Unity would load that asset.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) };
        }
    }
}
