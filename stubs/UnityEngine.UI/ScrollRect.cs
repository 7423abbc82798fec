// Stand-in for Unity's ScrollRect: dragging moves the content and sets velocity, which then decays as Unity's inertia does; no bounds or layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        /// <summary>
        /// Fixed at Unity's default; there is no decelerationRate or inertia property, so inertia
        /// is always on.
        /// </summary>
        const float decelerationRate = 0.135f;
        Vector2 m_Velocity, m_PrevPosition;
        bool m_Dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public void StopMovement() => m_Velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData) {
            if (!IsActive()) return;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData) {
            if (!m_Dragging || m_Content == null) return;
            var d = eventData.delta;
            m_Content.anchoredPosition += new Vector2(m_Horizontal ? d.x : 0f, m_Vertical ? d.y : 0f);
        }

        public virtual void OnEndDrag(PointerEventData eventData) => m_Dragging = false;

        protected virtual void LateUpdate() {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            var pos = m_Content.anchoredPosition;
            if (m_Dragging && dt > 0) {
                m_Velocity = Vector2.Lerp(m_Velocity, (pos - m_PrevPosition) / dt, dt * 10);
            } else if (m_Velocity != Vector2.zero) {
                m_Velocity *= Mathf.Pow(decelerationRate, dt);
                if (m_Velocity.magnitude < 1) m_Velocity = Vector2.zero;
                pos += m_Velocity * dt;
                m_Content.anchoredPosition = pos;
            }
            m_PrevPosition = pos;
        }
    }
}
