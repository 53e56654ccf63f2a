// Stand-in for Unity's EventSystem with its input module: each frame, before Update, the mouse
// state of Input is turned into pointer events (down, up, click, drag, drop) for the UI object under
// the pointer, found by a raycast over the RectTransforms of the canvases, top-most first, else
// by the 2D and 3D physics stand-ins through the main camera.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        public static EventSystem current { get { return s_Current != null && s_Current.isActiveAndEnabled ? s_Current : null; } set { s_Current = value; } }

        // Pixels the pointer moves before a press becomes a drag (Unity's default).
        private const float DragThreshold = 10f;

        protected override void OnEnable() { base.OnEnable(); s_Current = this; }

        private static PointerEventData pointer;

        // Every UI object under the pointer, the top-most first: later canvases by sortingOrder,
        // then later in the hierarchy (a later-loaded scene, the DontDestroyOnLoad scene last;
        // last sibling, deeper first). An object counts when it has
        // an enabled Graphic with raycastTarget, or an enabled event handler.
        internal static void Raycast(Vector2 position, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var all = new List<KeyValuePair<List<int>, RaycastResult>>();
            foreach (var canvas in Object.FindObjectsOfType<Canvas>())
            {
                if (!canvas.isActiveAndEnabled || !canvas.isRootCanvas) continue;
                canvas.FitScreen();
                Walk(canvas.transform, canvas, new List<int> { canvas.sortingOrder, SceneOrder(canvas.gameObject), canvas.transform.GetSiblingIndex() }, position, all);
            }
            all.Sort((a, b) => Compare(b.Key, a.Key));
            for (int i = 0; i < all.Count; i++)
            {
                var r = all[i].Value;
                r.index = i;
                raycastResults.Add(r);
            }
        }

        // Scenes stand in the hierarchy in load order (handles rise with each load), the DontDestroyOnLoad scene last.
        private static int SceneOrder(GameObject go)
        {
            return go.sceneHandle == Engine.dontDestroyScene ? int.MaxValue : go.sceneHandle;
        }

        private static void Walk(Transform t, Canvas canvas, List<int> order, Vector2 pos, List<KeyValuePair<List<int>, RaycastResult>> into)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var rt = t as RectTransform;
            if (rt == null) return;
            Camera cam = canvas.EventCamera;
            bool inside = RectTransformUtility.RectangleContainsScreenPoint(rt, pos, cam);
            foreach (var m in t.GetComponents<RectMask2D>())
                if (m.enabled && !inside) return;
            if (inside && IsTarget(t.gameObject) && CanvasGroup.Allows(t, true))
            {
                Vector3 world;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, pos, cam, out world);
                into.Add(new KeyValuePair<List<int>, RaycastResult>(order, new RaycastResult
                {
                    gameObject = t.gameObject, depth = order.Count, sortingOrder = canvas.sortingOrder,
                    screenPosition = pos, worldPosition = world,
                    distance = cam != null ? (world - cam.transform.position).magnitude : 0f
                }));
            }
            for (int i = 0; i < t.childCount; i++)
                Walk(t.GetChild(i), canvas, new List<int>(order) { i }, pos, into);
        }

        private static bool IsTarget(GameObject go)
        {
            foreach (var c in go.GetComponents<Component>())
            {
                var g = c as Graphic;
                if (g != null ? g.raycastTarget && g.isActiveAndEnabled : c is IEventSystemHandler && ((Behaviour)c).isActiveAndEnabled) return true;
            }
            return false;
        }

        private static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        internal static RaycastResult RaycastTop(Vector2 position)
        {
            var hits = new List<RaycastResult>();
            Raycast(position, hits);
            if (hits.Count > 0) return hits[0];
            return WorldRaycast(position);
        }

        // Without a UI hit: the world object under the point through the main camera, as the
        // physics raycasters find it: a 2D collider on the plane z = 0, else a 3D collider.
        private static RaycastResult WorldRaycast(Vector2 position)
        {
            var result = new RaycastResult { screenPosition = position };
            Camera cam = Camera.main;
            if (cam == null) return result;
            Ray ray = cam.ScreenPointToRay(position);
            Vector3 onPlane = Mathf.Abs(ray.direction.z) > 1e-6f ? ray.GetPoint(-ray.origin.z / ray.direction.z) : ray.origin;
            Collider2D c2 = Physics2D.OverlapPoint(onPlane);
            RaycastHit hit;
            if (c2 != null) { result.gameObject = c2.gameObject; result.worldPosition = onPlane; }
            else if (Physics.Raycast(ray, out hit)) { result.gameObject = hit.collider.gameObject; result.worldPosition = hit.point; result.distance = hit.distance; }
            return result;
        }

        // The input module's step, run each frame before Update from the state of Input.
        internal static void ProcessMouse()
        {
            Vector2 pos = Input.mousePosition;
            bool pressed = Input.GetMouseButtonDown(0), released = Input.GetMouseButtonUp(0);
            if (pointer == null)
            {
                if (!pressed) return;
                pointer = new PointerEventData(current) { position = pos };
            }
            pointer.delta = pos - pointer.position;
            pointer.position = pos;
            pointer.pointerCurrentRaycast = RaycastTop(pos);
            GameObject hit = pointer.pointerCurrentRaycast.gameObject;

            if (pressed) Press(pointer, hit);
            if (pointer.pointerDrag != null && Input.GetMouseButton(0) && !pressed)
            {
                if (!pointer.dragging && (pos - pointer.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold)
                {
                    ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
                    pointer.dragging = true;
                    if (pointer.pointerPress != pointer.pointerDrag)
                    {
                        ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                        pointer.eligibleForClick = false;
                        pointer.pointerPress = null;
                    }
                }
                if (pointer.dragging && pointer.IsPointerMoving())
                    ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
            }
            if (released)
            {
                Release(pointer, hit);
                pointer = null;
            }
        }

        internal static void Press(PointerEventData p, GameObject hit)
        {
            InputField.PointerPressed(hit);
            p.eligibleForClick = true;
            p.delta = Vector2.zero;
            p.dragging = false;
            p.pressPosition = p.position;
            p.pointerPressRaycast = p.pointerCurrentRaycast;
            p.rawPointerPress = hit;
            p.pointerPress = ExecuteEvents.ExecuteHierarchy(hit, p, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
            p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hit);
            if (p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.initializePotentialDrag);
        }

        internal static void Release(PointerEventData p, GameObject hit)
        {
            ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit);
            if (p.pointerPress != null && p.pointerPress == clickHandler && p.eligibleForClick)
            {
                p.clickCount++;
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
            }
            if (p.pointerDrag != null && p.dragging)
                ExecuteEvents.ExecuteHierarchy(hit, p, ExecuteEvents.dropHandler);
            if (p.pointerDrag != null && p.dragging)
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
            p.eligibleForClick = false;
            p.pointerPress = null;
            p.rawPointerPress = null;
            p.pointerDrag = null;
            p.dragging = false;
        }

        internal static void Clear() { pointer = null; s_Current = null; }
    }
}
