// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): holds the normalized scroll position, keeps its scrollbars in step, fires onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        private Vector2 m_Normalized = new Vector2(0f, 1f);
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set { m_HorizontalScrollbar?.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition); m_HorizontalScrollbar = value; if (value != null) { value.SetValueWithoutNotify(m_Normalized.x); value.onValueChanged.AddListener(SetHorizontalNormalizedPosition); } }
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { m_VerticalScrollbar?.onValueChanged.RemoveListener(SetVerticalNormalizedPosition); m_VerticalScrollbar = value; if (value != null) { value.SetValueWithoutNotify(m_Normalized.y); value.onValueChanged.AddListener(SetVerticalNormalizedPosition); } }
        }

        public Vector2 normalizedPosition { get => m_Normalized; set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); } }

        private void SetHorizontalNormalizedPosition(float value) => SetNormalizedPosition(value, 0);
        private void SetVerticalNormalizedPosition(float value) => SetNormalizedPosition(value, 1);

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (movementType != MovementType.Unrestricted) value = Mathf.Clamp01(value);
            if ((axis == 0 ? m_Normalized.x : m_Normalized.y) == value) return;
            m_Normalized = axis == 0 ? new Vector2(value, m_Normalized.y) : new Vector2(m_Normalized.x, value);
            (axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar)?.SetValueWithoutNotify(value);
            m_OnValueChanged.Invoke(m_Normalized);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }
}
