// Stand-in for Unity's UnityEngine.UI.InputField: no keyboard; a click focuses it, and the host's
// `type` line (InputSimulator.Type) enters a whole text and ends the edit as Return would.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private Text m_TextComponent;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool m_Focused;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; Show(); } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }
        public bool isFocused { get { return m_Focused; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                // Unity also filters the text by its content type and strips line breaks from a
                // single-line field. This stub only cuts it to the character limit.
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                Show();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        private void Show() { if (m_TextComponent != null) m_TextComponent.text = m_Text; }

        private static InputField s_Focused;

        /// <summary>
        /// Unity only marks the field to take focus at its next update. Here focus comes at once,
        /// and it moves from any field that had it.
        /// </summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (s_Focused != null && s_Focused != this) s_Focused.DeactivateInputField();
            m_Focused = true;
            s_Focused = this;
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            if (s_Focused == this) s_Focused = null;
            m_OnEndEdit.Invoke(m_Text);
        }

        // A press anywhere else ends the edit, as the EventSystem's change of selection does.
        internal static void PointerPressed(GameObject pressed)
        {
            if (s_Focused != null && (pressed == null || !pressed.transform.IsChildOf(s_Focused.transform)))
                s_Focused.DeactivateInputField();
        }

        // A user's edit (InputSimulator.Type): focus, the new text, then the end of the edit.
        internal bool Type(string newText)
        {
            ActivateInputField();
            if (!m_Focused) return false;
            text = newText;
            DeactivateInputField();
            return true;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }

        protected override void OnDisable() { base.OnDisable(); m_Focused = false; if (s_Focused == this) s_Focused = null; }
    }
}
