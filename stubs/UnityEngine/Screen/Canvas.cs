// Stand-in for Unity's Canvas and CanvasGroup: nothing is drawn. A root canvas that is not in world
// space is laid over the whole Screen (overlay: world units are pixels; camera mode: in front of
// its camera), so that RectTransforms have real screen positions for input.
using System;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public int sortingOrder;
        private float m_ScaleFactor = 1f;

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; FitScreen(); } }

        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        // The camera that shows this canvas; null for an overlay canvas.
        internal Camera EventCamera
        {
            get
            {
                Canvas root = rootCanvas;
                if (root.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (root.renderMode == RenderMode.ScreenSpaceCamera) return root.worldCamera;
                return root.worldCamera != null ? root.worldCamera : Camera.main;
            }
        }

        private void Awake() { FitScreen(); }

        // Sizes and places a root screen-space canvas over the Screen.
        internal void FitScreen()
        {
            var rt = transform as RectTransform;
            if (rt == null || !isRootCanvas || renderMode == RenderMode.WorldSpace) return;
            Vector2 size = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
            if (rt.anchorMin != Vector2.zero) rt.anchorMin = Vector2.zero;
            if (rt.anchorMax != Vector2.zero) rt.anchorMax = Vector2.zero;
            if (rt.sizeDelta != size) rt.sizeDelta = size;
            Camera cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null)
            {
                rt.position = new Vector3(Screen.width * rt.pivot.x, Screen.height * rt.pivot.y, 0f);
                rt.rotation = Quaternion.identity;
                rt.localScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
            }
            else
            {
                Vector3 centre = cam.ViewportToWorldPoint(new Vector3(rt.pivot.x, rt.pivot.y, planeDistance));
                Vector3 corner = cam.ViewportToWorldPoint(new Vector3(rt.pivot.x, rt.pivot.y + 1f, planeDistance));
                float s = (corner - centre).magnitude / Screen.height * m_ScaleFactor;
                rt.position = centre;
                rt.rotation = cam.transform.rotation;
                rt.localScale = new Vector3(s, s, s);
            }
        }

        // Fits the root canvases to the Screen and runs the pending layout.
        public static void ForceUpdateCanvases()
        {
            foreach (var c in Object.FindObjectsOfType<Canvas>()) c.FitScreen();
            LayoutRebuilder.RebuildPending();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        // Whether the groups above a component let it be used (interactable) or hit (blocksRaycasts).
        internal static bool Allows(Transform t, bool forRaycast)
        {
            for (; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!(forRaycast ? g.blocksRaycasts : g.interactable)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }
}
