// Stand-in for Unity's Renderer, SpriteRenderer, MeshRenderer and Camera: they keep their state; nothing is drawn.
using System.Linq;

namespace UnityEngine {
    public class Renderer : Component {
        Material mat;
        // Like Unity, reading the material gives the renderer its own instance.
        public Material material { get => mat ??= new Material((Shader)null); set => mat = value; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class Camera : Behaviour {
        float aspectSet = -1f;
        // The first enabled camera tagged "MainCamera" in the scene.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect { get => aspectSet > 0 ? aspectSet : (float)pixelWidth / pixelHeight; set => aspectSet = value; }
        public float orthographicSize { get; set; } = 5f;
        public void Render() { }

        // Orthographic projection of a world point around the camera's position (no rotation).
        public Vector3 WorldToScreenPoint(Vector3 position) {
            var d = position - transform.position;
            return new Vector3((d.x / (orthographicSize * aspect) + 1f) * 0.5f * pixelWidth,
                               (d.y / orthographicSize + 1f) * 0.5f * pixelHeight, d.z);
        }
    }
}
