// Stand-in for Unity's UnityEngine.UI Selectable, Button, Toggle and Slider: they keep their state
// and answer the pointer events the host's input sends them.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    // Takes the press as Unity's does, so that the click that follows is its own.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        // Interactable, and no enclosing CanvasGroup forbids it.
        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allows(transform, false); }

        /// <summary>
        /// Unity makes the object the EventSystem's selection on a left press and runs its colour
        /// or sprite transition on press and release. These bodies do nothing.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    // Left to right: a press or drag on it sets the value from the pointer's place along its width.
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }
        public float normalizedValue
        {
            get { return m_MinValue == m_MaxValue ? 0f : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            // Unity also moves the fill and handle to the new value; this stub has neither.
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }

        private void FollowPointer(PointerEventData eventData)
        {
            var rt = transform as RectTransform;
            Canvas c = GetComponentInParent<Canvas>();
            Vector2 local;
            if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, c != null ? c.EventCamera : null, out local)) return;
            Rect r = rt.rect;
            if (r.width > 0f) normalizedValue = (local.x - r.x) / r.width;
        }

        /// <summary>
        /// Unity reacts only to the left button and keeps the handle's offset when the press lands
        /// on the handle. Here any button sets the value straight from the pointer.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData) { if (IsActive() && IsInteractable()) FollowPointer(eventData); }
        public virtual void OnDrag(PointerEventData eventData) { if (IsActive() && IsInteractable()) FollowPointer(eventData); }
    }
}
