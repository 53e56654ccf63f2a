// Stand-in for Unity's UnityEngine.UI.ScrollRect: the content's place inside the viewport as a
// normalized position (0 = left/bottom, 1 = right/top), moved by code or by pointer drags and kept
// inside the viewport (clamped movement, no inertia).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's ScrollRect also scrolls on the mouse wheel and raises onValueChanged when the
    /// position moves; this stub does neither.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;

        private Vector2 dragStartContent, dragStartPointer;

        private RectTransform View { get { return viewport != null ? viewport : (RectTransform)transform; } }

        // The content's rectangle in the viewport's local space.
        private Rect ContentInView()
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector3 a = View.InverseTransformPoint(corners[0]), b = View.InverseTransformPoint(corners[2]);
            return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        private float Get(int axis)
        {
            if (content == null) return 0f;
            Rect c = ContentInView(), v = View.rect;
            float cMin = axis == 0 ? c.x : c.y, vMin = axis == 0 ? v.x : v.y;
            float room = axis == 0 ? c.width - v.width : c.height - v.height;
            if (room <= 0f) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / room;
        }

        private void Set(int axis, float value)
        {
            if (content == null) return;
            Rect c = ContentInView(), v = View.rect;
            float cMin = axis == 0 ? c.x : c.y, vMin = axis == 0 ? v.x : v.y;
            float room = axis == 0 ? c.width - v.width : c.height - v.height;
            float shift = (vMin - value * room) - cMin;
            if (Mathf.Abs(shift) < 1e-4f) return;
            Vector3 inView = axis == 0 ? new Vector3(shift, 0f, 0f) : new Vector3(0f, shift, 0f);
            Vector3 world = View.TransformPoint(inView) - View.TransformPoint(Vector3.zero);
            Vector3 local = content.parent != null ? content.parent.InverseTransformPoint(world + content.parent.position) : world;
            content.anchoredPosition += new Vector2(local.x, local.y);
        }

        public float verticalNormalizedPosition { get { return Get(1); } set { Set(1, value); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(Get(0), Get(1)); }
            set { Set(0, value.x); Set(1, value.y); }
        }

        private Vector2 PointerInView(PointerEventData eventData)
        {
            Canvas c = GetComponentInParent<Canvas>();
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(View, eventData.position, c != null ? c.EventCamera : null, out local);
            return local;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            dragStartContent = content.anchoredPosition;
            dragStartPointer = PointerInView(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            Vector2 d = PointerInView(eventData) - dragStartPointer;
            Vector2 start = dragStartContent;
            content.anchoredPosition = new Vector2(horizontal ? start.x + d.x : start.x, vertical ? start.y + d.y : start.y);
            if (horizontal) Set(0, Mathf.Clamp01(Get(0)));
            if (vertical) Set(1, Mathf.Clamp01(Get(1)));
        }
    }
}
