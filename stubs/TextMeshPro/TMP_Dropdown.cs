// Stand-in for TextMesh Pro's dropdown: its option list, the chosen value and the change event.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData() { }

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public TMP_Text captionText;

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool notify)
        {
            input = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);
            if (m_Value == input) return;
            m_Value = input;
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = options.Count > 0 && m_Value < options.Count ? options[m_Value].text : "";
        }

        /// <summary>
        /// Unlike TextMesh Pro, neither this nor AddOptions calls RefreshShownValue, so the caption
        /// keeps its old text until a different value is set or RefreshShownValue is called.
        /// </summary>
        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> optionList)
        {
            foreach (var option in optionList) options.Add(new OptionData(option));
        }
    }
}
