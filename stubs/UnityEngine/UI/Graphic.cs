// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text, RectMask2D):
// nothing is drawn; they keep their state, take raycasts and give Text's size to the layout.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    // Without fonts, a character is taken as half the font size wide and a line as the font size high.
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private string m_Text = "";
        public int fontSize = 14;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                if (rectTransform != null) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            }
        }

        public float minWidth { get { return 0f; } }
        public float minHeight { get { return 0f; } }
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }
        public float preferredHeight { get { return m_Text.Length == 0 ? 0f : m_Text.Split('\n').Length * fontSize; } }
    }

    // Clips raycasts to its rectangle.
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour { }
}
