// Stand-in for Unity's Selectable and Button: a click (OnPointerClick, or onClick.Invoke by a driver) raises onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Selectable : UIBehaviour {
        [SerializeField] bool m_Interactable = true;
        Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        // Unset, it is the Graphic beside the selectable, as Unity picks it when the component is added.
        public Graphic targetGraphic { get => m_TargetGraphic ??= GetComponent<Graphic>(); set => m_TargetGraphic = value; }
        public Image image { get => targetGraphic as Image; set => m_TargetGraphic = value; }
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }
}
