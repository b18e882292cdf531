// Stand-in for the Unity engine (UnityEngine.UI.InputField): written from the callers in src/, not Unity's code.
// Single-line field. Selecting it (click, Select()) focuses it; while focused and selected it takes
// Input.inputString each frame at the caret ('\b' deletes before the caret, '\n'/'\r' ends the edit).
// Deselecting ends the edit (onEndEdit). The caret starts at the end of the text.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class InputField : Selectable, IUpdateSelectedHandler
	{
		/// <summary>
		/// Only two content types exist in this stub. Unity's InputField.ContentType also has
		/// Autocorrected, IntegerNumber, Alphanumeric, Name, EmailAddress, Password, Pin and
		/// Custom.
		/// </summary>
		public enum ContentType { Standard, DecimalNumber }

		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] Text m_TextComponent;
		[SerializeField] Graphic m_Placeholder;
		[SerializeField] ContentType m_ContentType = ContentType.Standard;
		[SerializeField] bool m_ReadOnly;
		[SerializeField] bool m_CustomCaretColor;
		[SerializeField] Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
		[SerializeField] string m_Text = "";
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		bool m_Focused;
		int m_Caret;

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
		public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
		public bool customCaretColor { get { return m_CustomCaretColor; } set { m_CustomCaretColor = value; } }
		public Color caretColor { get { return m_CustomCaretColor ? m_CaretColor : (m_TextComponent != null ? m_TextComponent.color : m_CaretColor); } set { m_CaretColor = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public bool isFocused { get { return m_Focused; } }

		public string text { get { return m_Text; } set { SetText(value, true); } }
		public void SetTextWithoutNotify(string input) { SetText(input, false); }

		void SetText(string value, bool sendCallback)
		{
			// As in Unity, text that is set passes the same content type check as typed keys.
			string before = m_Text;
			m_Text = "";
			m_Caret = 0;
			foreach (char c in value ?? "")
				if (m_ContentType == ContentType.Standard || Accepts(c)) { m_Text += c; m_Caret++; }
			if (m_Text == before) return;
			UpdateLabel();
			if (sendCallback) m_OnValueChanged.Invoke(m_Text);
		}

		void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = m_Text;
			if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
		}

		protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
		protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			if (!m_Focused) m_Caret = m_Text.Length;
			m_Focused = true;
		}

		public void DeactivateInputField()
		{
			if (!m_Focused) return;
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			// The pointer position is ignored, so the caret stays where it was or moves to the
			// end. Unity's field places the caret at the character under the click.
			if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
		}

		bool Accepts(char c)
		{
			if (char.IsControl(c)) return false;
			bool lead = m_Caret == 0 && !m_Text.StartsWith("-");
			switch (m_ContentType)
			{
				case ContentType.DecimalNumber: return char.IsDigit(c) || (c == '-' && lead) || (c == '.' && m_Text.IndexOf('.') < 0);
				default: return true;
			}
		}

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
			if (!m_Focused) return;
			string typed = Input.inputString;
			if (string.IsNullOrEmpty(typed)) return;
			string before = m_Text;
			foreach (char c in typed)
			{
				// Only typed characters, backspace and Enter are handled. Arrow keys, Delete,
				// selection and copy/paste, which Unity's field supports, have no effect in this
				// stub.
				if (c == '\n' || c == '\r') { Commit(before); DeactivateInputField(); return; }
				if (m_ReadOnly) continue;
				m_Caret = Mathf.Clamp(m_Caret, 0, m_Text.Length);
				if (c == '\b') { if (m_Caret > 0) { m_Text = m_Text.Remove(m_Caret - 1, 1); m_Caret--; } }
				else if (Accepts(c)) { m_Text = m_Text.Insert(m_Caret, c.ToString()); m_Caret++; }
			}
			Commit(before);
		}

		void Commit(string before)
		{
			if (m_Text == before) return;
			UpdateLabel();
			m_OnValueChanged.Invoke(m_Text);
		}
	}
}
