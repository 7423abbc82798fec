// Stand-in for Unity's UIBehaviour, Graphic, MaskableGraphic, Text, Image and Canvas: UI state only, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems {
    // The engine finds these messages by name on the most-derived type, so subclasses override them.
    public abstract class UIBehaviour : MonoBehaviour {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic {
        [SerializeField] string m_Text = "";
        // Like Unity, null is stored as the empty string.
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic {
        [SerializeField] Sprite m_Sprite;
        float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        // The sprite's pixel size at the canvas' 100 reference pixels per unit.
        public override void SetNativeSize() {
            var rt = rectTransform;
            if (m_Sprite == null || rt == null) return;
            float scale = 100f / m_Sprite.pixelsPerUnit;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(m_Sprite.rect.width * scale, m_Sprite.rect.height * scale);
        }
    }
}

namespace UnityEngine {
    public sealed class Canvas : Behaviour {
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }
}
