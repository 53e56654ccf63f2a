// Stand-in for Unity's RectTransform: a Transform whose local position and rectangle follow from
// its anchors, pivot, sizeDelta and anchoredPosition inside the parent's rectangle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        private Vector2 ParentSize
        {
            get
            {
                var p = parent as RectTransform;
                if (p == null) return Vector2.zero;
                Rect r = p.rect;
                return new Vector2(r.width, r.height);
            }
        }

        // Where anchoredPosition is measured from, in the parent's local space.
        private Vector2 AnchorReference { get { return ReferenceIn(parent as RectTransform); } }

        private Vector2 ReferenceIn(RectTransform p)
        {
            if (p == null) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.x + Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x) * r.width,
                               r.y + Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y) * r.height);
        }

        // SetParent(parent, false) keeps the anchored position, as in Unity.
        internal override void OnParentChangedKeepingLocal(Transform oldParent)
        {
            Vector2 shift = AnchorReference - ReferenceIn(oldParent as RectTransform);
            localPosition += new Vector3(shift.x, shift.y, 0f);
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; Vector2 a = AnchorReference; return new Vector2(lp.x - a.x, lp.y - a.y); }
            set { Vector2 a = AnchorReference; localPosition = new Vector3(a.x + value.x, a.y + value.y, localPosition.z); }
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Change(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Change(() => m_AnchorMax = value); } }
        public Vector2 pivot { get { return m_Pivot; } set { Change(() => m_Pivot = value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Change(() => m_SizeDelta = value); } }

        // Sets the size along an axis, the anchors staying where they are.
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            if (i == 0) sd.x = size - (m_AnchorMax.x - m_AnchorMin.x) * ps.x;
            else sd.y = size - (m_AnchorMax.y - m_AnchorMin.y) * ps.y;
            sizeDelta = sd;
        }

        // Corners in world space: bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }

        // A change of this rectangle keeps this and every RectTransform below it at its
        // anchoredPosition, as Unity does, so children follow their anchors.
        private void Change(Action change)
        {
            var below = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, below);
            change();
            foreach (var kv in below) kv.Key.anchoredPosition = kv.Value;
        }

        private static void Collect(RectTransform t, List<KeyValuePair<RectTransform, Vector2>> into)
        {
            into.Add(new KeyValuePair<RectTransform, Vector2>(t, t.anchoredPosition));
            for (int i = 0; i < t.childCount; i++)
            {
                var c = t.GetChild(i) as RectTransform;
                if (c != null) Collect(c, into);
            }
        }
    }
}
