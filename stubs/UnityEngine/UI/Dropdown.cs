// Stand-in for Unity's UnityEngine.UI.Dropdown: its options, the chosen value and the caption that
// shows it. A click opens the list as a child "Dropdown List" of buttons "Item N: text" below it;
// a click on one chooses it and closes the list.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
                m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options)
        {
            foreach (var s in options) m_Options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }

        private GameObject m_List;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) Show();
        }

        /// <summary>
        /// Unity builds the list by cloning its template and puts a blocker behind it, so that a
        /// click elsewhere closes it. This stub makes bare buttons and no blocker, so the list
        /// stays open until an item is chosen or Hide is called.
        /// </summary>
        public void Show()
        {
            if (m_List != null) return;
            Rect r = ((RectTransform)transform).rect;
            m_List = new GameObject("Dropdown List", typeof(RectTransform));
            m_List.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + m_Options[i].text, typeof(RectTransform));
                var rt = (RectTransform)item.transform;
                rt.SetParent(m_List.transform, false);
                rt.sizeDelta = new Vector2(r.width, r.height);
                rt.anchoredPosition = new Vector2(0f, -(i + 1) * r.height);
                item.AddComponent<Image>();
                int index = i;
                item.AddComponent<Button>().onClick.AddListener(() => { value = index; Hide(); });
                var label = new GameObject("Item Label", typeof(RectTransform));
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = m_Options[i].text;
            }
        }

        /// <summary>
        /// Unity fades the list out and destroys it after a short delay; here it goes at once.
        /// </summary>
        public void Hide()
        {
            if (m_List == null) return;
            m_List.SetActive(false);
            Destroy(m_List);
            m_List = null;
        }
    }
}
