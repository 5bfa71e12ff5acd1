// Stands in for UnityEngine.UI.InputField: the text (cut to the character limit), shown in its Text, and its events.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        // 0 means no limit.
        [SerializeField] private int m_CharacterLimit = 0;
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        // The label shows the text, as Unity's does.
        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_TextComponent != null)
                m_TextComponent.text = m_Text;
        }

        /// <summary>Setting a different text raises onValueChanged, as typing does.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                    v = v.Substring(0, m_CharacterLimit);
                if (m_Text == v)
                    return;
                m_Text = v;
                if (m_TextComponent != null)
                    m_TextComponent.text = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }
}
