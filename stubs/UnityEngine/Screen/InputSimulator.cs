// Not Unity API: how the host's typed lines and the tests set the state that Input reports. A
// change is seen by the game from the next frame on (Engine.BeforeUpdate), when the EventSystem
// stand-in also turns the mouse state into pointer events.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class InputSimulator
    {
        public static void SetMousePosition(Vector2 position) { Input.mouse = new Vector3(position.x, position.y, 0f); }
        public static void SetMouseButton(int button, bool held) { SetKey(KeyCode.Mouse0 + button, held); }
        public static void SetKey(KeyCode key, bool held) { if (held) Input.held.Add(key); else Input.held.Remove(key); }

        // A tap on the object: pointer down, up and click go to its handlers (or its parents'), as the
        // EventSystem would send them. The pointer stands at the object's centre. The builders leave most
        // objects on one default rectangle, so the raycast there only decides when a raycast target in
        // front covers more than the object's whole rectangle (a blocker): the tap lands on the blocker.
        public static void Click(GameObject target)
        {
            Vector2 at = ScreenPointOf(target);
            target = BlockerOver(target, at) ?? target;
            var p = new PointerEventData(EventSystem.current) { position = at };
            p.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = at };
            EventSystem.Press(p, target);
            EventSystem.Release(p, target);
        }

        static GameObject BlockerOver(GameObject target, Vector2 at)
        {
            Vector2[] corners = ScreenCorners(target);
            if (corners == null) return null;
            var hits = new List<RaycastResult>();
            EventSystem.Raycast(at, hits);
            foreach (var hit in hits)
            {
                Transform t = hit.gameObject.transform;
                if (t.IsChildOf(target.transform) || target.transform.IsChildOf(t)) return null;
                Vector2[] cover = ScreenCorners(hit.gameObject);
                Camera cam = hit.gameObject.GetComponentInParent<Canvas>().EventCamera;
                if (Area(cover) > Area(corners) && Array.TrueForAll(corners, c => RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, (c + at) / 2f, cam)))
                    return hit.gameObject;
            }
            return null;
        }

        static Vector2[] ScreenCorners(GameObject go)
        {
            var rt = go.transform as RectTransform;
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (rt == null || canvas == null) return null;
            var world = new Vector3[4];
            rt.GetWorldCorners(world);
            return Array.ConvertAll(world, w => RectTransformUtility.WorldToScreenPoint(canvas.EventCamera, w));
        }

        static float Area(Vector2[] c) { return Mathf.Abs((c[2].x - c[0].x) * (c[2].y - c[0].y)); }

        // Presses at from, moves to to in steps frames, releases there: one frame each, so Input and
        // the pointer events (to whatever is under the pointer) follow it frame by frame.
        public static void Drag(Vector2 from, Vector2 to, int steps)
        {
            SetMousePosition(from);
            SetMouseButton(0, true);
            Engine.Frame();
            for (int i = 1; i <= steps; i++)
            {
                SetMousePosition(from + (to - from) * ((float)i / steps));
                Engine.Frame();
            }
            SetMouseButton(0, false);
            Engine.Frame();
        }

        // A user's edit of an input field; false if it does not take input.
        public static bool Type(InputField field, string text) { return field.Type(text); }

        // The screen point of an object's centre: of its rectangle in its canvas, else through the main camera.
        public static Vector2 ScreenPointOf(GameObject go)
        {
            var rt = go.transform as RectTransform;
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (rt != null && canvas != null)
            {
                canvas.rootCanvas.FitScreen();
                Rect r = rt.rect;
                return RectTransformUtility.WorldToScreenPoint(canvas.EventCamera, rt.TransformPoint(new Vector3(r.x + r.width / 2f, r.y + r.height / 2f, 0f)));
            }
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        }

        internal static bool Hook()
        {
            Engine.BeforeUpdate += () =>
            {
                Input.BeginFrame();
                foreach (var c in Object.FindObjectsOfType<Canvas>()) c.FitScreen();
                EventSystem.ProcessMouse();
            };
            Engine.AfterLateUpdate += LayoutRebuilder.RebuildPending;
            Engine.OnReset += () =>
            {
                Input.Clear();
                Screen.w = 1080; Screen.h = 1920;
                EventSystem.Clear();
                LayoutRebuilder.Clear();
            };
            return true;
        }
    }

    public static partial class Engine
    {
        // Joins the input, screen and UI stand-ins to the frame loop when the engine is first used.
        static readonly bool uiHooked = InputSimulator.Hook();
    }
}
