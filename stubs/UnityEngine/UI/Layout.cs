// Stand-in for Unity's UI layout (UnityEngine.UI layout interfaces, LayoutUtility, LayoutRebuilder,
// the horizontal, vertical and grid layout groups; RectOffset and TextAnchor): a layout pass runs
// at the end of a frame, or on Canvas.ForceUpdateCanvases, for the parts marked for rebuild or
// whose groups gained, lost or resized children, as Unity's dirty marking does.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutSelfController : ILayoutController { }

    public static class LayoutUtility
    {
        // The largest preferred size of the enabled layout elements, never below their minimum.
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            float v = 0f;
            if (rect == null) return v;
            foreach (var e in rect.GetComponents<ILayoutElement>())
            {
                var b = e as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                float min = axis == 0 ? e.minWidth : e.minHeight;
                v = Mathf.Max(v, Mathf.Max(min, axis == 0 ? e.preferredWidth : e.preferredHeight));
            }
            return v;
        }
    }

    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> pending = new List<RectTransform>();

        // The layout root is the top of the chain of layout groups above the rect.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            RectTransform root = rect;
            for (var p = rect.parent as RectTransform; p != null && HasGroup(p); p = p.parent as RectTransform) root = p;
            if (!pending.Contains(root)) pending.Add(root);
        }

        private static bool HasGroup(RectTransform t)
        {
            foreach (var g in t.GetComponents<LayoutGroup>()) if (g.isActiveAndEnabled) return true;
            return false;
        }

        /// <summary>
        /// Unity first has every layout element calculate its inputs, children before parents,
        /// before it sets any layout. There is no calculate step here, because preferred sizes are
        /// read when they are asked for, so only the horizontal and vertical set passes run.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            Pass(layoutRoot, true);
            Pass(layoutRoot, false);
        }

        // Parents before children; on one object the self controllers before the groups.
        private static void Pass(Transform t, bool horizontal)
        {
            if (t == null || !t.gameObject.activeInHierarchy) return;
            var controllers = new List<ILayoutController>(t.GetComponents<ILayoutController>());
            controllers.Sort((a, b) => (b is ILayoutSelfController).CompareTo(a is ILayoutSelfController));
            foreach (var c in controllers)
            {
                if (!((Behaviour)c).isActiveAndEnabled) continue;
                if (horizontal) c.SetLayoutHorizontal(); else c.SetLayoutVertical();
            }
            for (int i = 0; i < t.childCount; i++) Pass(t.GetChild(i), horizontal);
        }

        internal static void RebuildPending()
        {
            foreach (var g in Object.FindObjectsOfType<LayoutGroup>())
                if (g.isActiveAndEnabled && g.ChildrenChanged()) MarkLayoutForRebuild((RectTransform)g.transform);
            var roots = pending.ToArray();
            pending.Clear();
            foreach (var r in roots) if (r != null) ForceRebuildLayoutImmediate(r);
        }

        internal static void Clear() { pending.Clear(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutController
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment = TextAnchor.UpperLeft;
        private string lastChildren;

        protected RectTransform rectTransform { get { return (RectTransform)transform; } }

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    var c = transform.GetChild(i) as RectTransform;
                    if (c != null && c.gameObject.activeInHierarchy) list.Add(c);
                }
                return list;
            }
        }

        internal bool ChildrenChanged()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var c in rectChildren) sb.Append(c.GetInstanceID()).Append(':').Append(c.sizeDelta.x).Append(',').Append(c.sizeDelta.y).Append(';');
            string now = sb.ToString();
            bool changed = now != lastChildren;
            lastChildren = now;
            return changed;
        }

        public float minWidth { get { return 0f; } }
        public float minHeight { get { return 0f; } }
        public abstract float preferredWidth { get; }
        public abstract float preferredHeight { get; }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        // Share of the free room left before the children: 0, 0.5 or 1 for start, middle, end.
        protected float AlignmentOnAxis(int axis)
        {
            int a = (int)childAlignment;
            return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
        }

        // Puts a child at pos (from the left, or from the top) with the given size; anchors top-left.
        protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
        {
            child.anchorMin = new Vector2(0f, 1f);
            child.anchorMax = new Vector2(0f, 1f);
            child.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
            Vector2 p = child.anchoredPosition;
            if (axis == 0) p.x = pos + size * child.pivot.x;
            else p.y = -pos - size * (1f - child.pivot.y);
            child.anchoredPosition = p;
        }

        protected static float Size(RectTransform child, int axis) { return axis == 0 ? child.rect.width : child.rect.height; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
        public bool childControlWidth, childControlHeight;

        protected abstract bool IsVertical { get; }

        private float ChildSize(RectTransform c, int axis)
        {
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            return control ? LayoutUtility.GetPreferredSize(c, axis) : Size(c, axis);
        }

        private float Total(int axis)
        {
            var kids = rectChildren;
            float pad = axis == 0 ? padding.horizontal : padding.vertical, sum = 0f;
            bool along = (axis == 1) == IsVertical;
            foreach (var c in kids) sum = along ? sum + ChildSize(c, axis) : Mathf.Max(sum, ChildSize(c, axis));
            if (along && kids.Count > 1) sum += spacing * (kids.Count - 1);
            return pad + sum;
        }

        public override float preferredWidth { get { return Total(0); } }
        public override float preferredHeight { get { return Total(1); } }
        public override void SetLayoutHorizontal() { Arrange(0); }
        public override void SetLayoutVertical() { Arrange(1); }

        private void Arrange(int axis)
        {
            var kids = rectChildren;
            Rect r = rectTransform.rect;
            float room = (axis == 0 ? r.width - padding.horizontal : r.height - padding.vertical);
            float start = axis == 0 ? padding.left : padding.top;
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            bool expand = axis == 0 ? childForceExpandWidth : childForceExpandHeight;
            if ((axis == 1) == IsVertical)
            {
                float used = Total(axis) - (axis == 0 ? padding.horizontal : padding.vertical);
                // Unity spreads the free room by flexible size even when it does not control the
                // child's size, and it shrinks controlled children toward their minimum when room
                // is short. Here extra room goes only to controlled, force-expanded children, and
                // children never shrink. For example, a room of 300 with 200 used among 2 children
                // gives each child 50 more.
                float extra = control && expand && kids.Count > 0 ? (room - used) / kids.Count : 0f;
                float pos = start + (extra == 0f ? (room - used) * AlignmentOnAxis(axis) : 0f);
                foreach (var c in kids)
                {
                    float size = ChildSize(c, axis) + Mathf.Max(0f, extra);
                    SetChildAlongAxis(c, axis, pos, size);
                    pos += size + spacing;
                }
            }
            else
            {
                foreach (var c in kids)
                {
                    float size = control && expand ? room : ChildSize(c, axis);
                    SetChildAlongAxis(c, axis, start + (room - size) * AlignmentOnAxis(axis), size);
                }
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool IsVertical { get { return false; } } }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool IsVertical { get { return true; } } }

    // Cells of one size, left to right and top to bottom.
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
        public Constraint constraint = Constraint.Flexible;
        public int constraintCount = 2;

        private int Columns(int count)
        {
            if (constraint == Constraint.FixedColumnCount) return Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Mathf.Max(1, (count + constraintCount - 1) / Mathf.Max(1, constraintCount));
            float width = rectTransform.rect.width - padding.horizontal + spacing.x;
            return Mathf.Max(1, (int)System.Math.Floor(width / (cellSize.x + spacing.x)));
        }

        /// <summary>
        /// For a Flexible grid, Unity gives the preferred width as ceil(sqrt(n)) columns. Here it
        /// uses the column count that fits the current width.
        /// </summary>
        private float Extent(int axis)
        {
            int n = rectChildren.Count;
            int cols = Mathf.Min(Columns(n), Mathf.Max(1, n)), rows = n == 0 ? 0 : (n + cols - 1) / cols;
            int cells = axis == 0 ? cols : rows;
            float cell = axis == 0 ? cellSize.x : cellSize.y, gap = axis == 0 ? spacing.x : spacing.y;
            return (axis == 0 ? padding.horizontal : padding.vertical) + cells * cell + Mathf.Max(0, cells - 1) * gap;
        }

        public override float preferredWidth { get { return Extent(0); } }
        public override float preferredHeight { get { return Extent(1); } }
        public override void SetLayoutHorizontal() { Arrange(0); }
        public override void SetLayoutVertical() { Arrange(1); }

        private void Arrange(int axis)
        {
            var kids = rectChildren;
            int cols = Columns(kids.Count);
            Rect r = rectTransform.rect;
            float room = axis == 0 ? r.width - padding.horizontal : r.height - padding.vertical;
            float offset = (room - (Extent(axis) - (axis == 0 ? padding.horizontal : padding.vertical))) * AlignmentOnAxis(axis);
            for (int i = 0; i < kids.Count; i++)
            {
                int cell = axis == 0 ? i % cols : i / cols;
                float pos = (axis == 0 ? padding.left : padding.top) + offset + cell * (axis == 0 ? cellSize.x + spacing.x : cellSize.y + spacing.y);
                SetChildAlongAxis(kids[i], axis, pos, axis == 0 ? cellSize.x : cellSize.y);
            }
        }
    }
}
