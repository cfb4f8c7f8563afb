// Stand-in for the Unity UI package's UnityEngine.UI.InputField: no keyboard; the text setter follows Unity's rules
// (characterLimit, contentType validation, onValueChanged on change) and ending a focused edit fires onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
	{
		public enum ContentType
		{
			Standard = 0,
			Autocorrected = 1,
			IntegerNumber = 2,
			DecimalNumber = 3,
			Alphanumeric = 4,
			Name = 5,
			EmailAddress = 6,
			Password = 7,
			Pin = 8,
			Custom = 9
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";
		int m_CharacterLimit;
		bool m_AllowInput;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		Text m_TextComponent;

		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public ContentType contentType { get; set; }
		public bool isFocused { get { return m_AllowInput; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }

		/// <summary>
		/// Unity takes this from lineType, which defaults to single line, so a Standard field there
		/// drops newlines too; here Standard, Autocorrected and Custom fields always keep newlines
		/// and tabs.
		/// </summary>
		bool singleLine { get { return contentType != ContentType.Standard && contentType != ContentType.Autocorrected && contentType != ContentType.Custom; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				if (m_Text == value)
					return;
				if (value == null)
					value = "";
				value = value.Replace("\0", string.Empty);
				if (singleLine)
					value = value.Replace("\n", "").Replace("\t", "");
				int charactersToCheck = characterLimit > 0 ? Math.Min(characterLimit, value.Length) : value.Length;
				m_Text = "";
				for (int i = 0; i < charactersToCheck; ++i)
				{
					char c = Validate(m_Text, m_Text.Length, value[i]);
					if (c != 0)
						m_Text += c;
				}
				m_OnValueChanged.Invoke(m_Text);
				UpdateLabel();
			}
		}

		// Unity's character validation for the number and alphanumeric content types.
		char Validate(string text, int pos, char ch)
		{
			switch (contentType)
			{
				case ContentType.IntegerNumber:
				case ContentType.DecimalNumber:
				case ContentType.Pin:
					if (pos == 0 && text.Length > 0 && text[0] == '-')
						return (char)0;
					if (ch >= '0' && ch <= '9') return ch;
					if (ch == '-' && pos == 0) return ch;
					if (ch == '.' && contentType == ContentType.DecimalNumber && !text.Contains(".")) return ch;
					return (char)0;
				case ContentType.Alphanumeric:
					if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
					return (char)0;
				// Name and EmailAddress let every character through in this stub, whereas Unity
				// filters both of these content types as well.
				default:
					return ch;
			}
		}

		void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
		}

		// Focus: with no keyboard the field is focused at once when active and interactable.
		public void ActivateInputField()
		{
			// Unity also returns early here when textComponent or its font is null; this stub
			// focuses a field that has no text component.
			if (!IsActive() || !IsInteractable())
				return;
			m_AllowInput = true;
		}

		// Ending the edit of a focused field fires onEndEdit with the text, as Unity does when it loses focus.
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			if (IsInteractable())
				m_OnEndEdit.Invoke(m_Text);
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
				return;
			ActivateInputField();
		}

		/// <summary>
		/// These drag handlers do nothing; in Unity a drag selects text.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
