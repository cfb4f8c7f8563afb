// Stand-in for the Unity UI package's UnityEngine.UI.InputField: no keyboard; the text setter follows Unity's rules
// (characterLimit, contentType validation, onValueChanged on change) and ending an edit fires onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, ISubmitHandler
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

		public enum InputType
		{
			Standard = 0,
			AutoCorrect = 1,
			Password = 2
		}

		public enum CharacterValidation
		{
			None = 0,
			Integer = 1,
			Decimal = 2,
			Alphanumeric = 3,
			Name = 4,
			EmailAddress = 5
		}

		public enum LineType
		{
			SingleLine = 0,
			MultiLineSubmit = 1,
			MultiLineNewline = 2
		}

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		string m_Text = "";
		int m_CharacterLimit;
		ContentType m_ContentType;
		bool m_AllowInput;
		SubmitEvent m_OnEndEdit = new SubmitEvent();
		OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		Text m_TextComponent;
		Graphic m_Placeholder;

		public string text { get { return m_Text; } set { SetText(value, true); } }
		public void SetTextWithoutNotify(string input) { SetText(input, false); }

		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public LineType lineType { get; set; }
		public InputType inputType { get; set; }
		public CharacterValidation characterValidation { get; set; }
		public char asteriskChar { get; set; } = '*';
		public bool readOnly { get; set; }
		public bool isFocused { get { return m_AllowInput; } }
		public bool multiLine { get { return lineType != LineType.SingleLine; } }
		public int caretPosition { get; set; }
		public OnValidateInput onValidateInput { get; set; }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }

		public ContentType contentType
		{
			get { return m_ContentType; }
			set
			{
				m_ContentType = value;
				switch (value)
				{
					case ContentType.Standard: inputType = InputType.Standard; characterValidation = CharacterValidation.None; break;
					case ContentType.Autocorrected: inputType = InputType.AutoCorrect; characterValidation = CharacterValidation.None; break;
					case ContentType.IntegerNumber: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Integer; break;
					case ContentType.DecimalNumber: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Decimal; break;
					case ContentType.Alphanumeric: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Alphanumeric; break;
					case ContentType.Name: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.Name; break;
					case ContentType.EmailAddress: lineType = LineType.SingleLine; inputType = InputType.Standard; characterValidation = CharacterValidation.EmailAddress; break;
					case ContentType.Password: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.None; break;
					case ContentType.Pin: lineType = LineType.SingleLine; inputType = InputType.Password; characterValidation = CharacterValidation.Integer; break;
				}
			}
		}

		void SetText(string value, bool sendCallback)
		{
			if (text == value)
				return;
			if (value == null)
				value = "";
			value = value.Replace("\0", string.Empty);
			if (lineType == LineType.SingleLine)
				value = value.Replace("\n", "").Replace("\t", "");
			if (onValidateInput != null || characterValidation != CharacterValidation.None)
			{
				m_Text = "";
				OnValidateInput validatorMethod = onValidateInput ?? Validate;
				int charactersToCheck = characterLimit > 0 ? Math.Min(characterLimit, value.Length) : value.Length;
				for (int i = 0; i < charactersToCheck; ++i)
				{
					char c = validatorMethod(m_Text, m_Text.Length, value[i]);
					if (c != 0)
						m_Text += c;
				}
			}
			else
			{
				m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
			}
			caretPosition = m_Text.Length;
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
			UpdateLabel();
		}

		protected char Validate(string text, int pos, char ch)
		{
			if (characterValidation == CharacterValidation.None || !enabled)
				return ch;
			if (characterValidation == CharacterValidation.Integer || characterValidation == CharacterValidation.Decimal)
			{
				bool cursorBeforeDash = pos == 0 && text.Length > 0 && text[0] == '-';
				if (!cursorBeforeDash)
				{
					if (ch >= '0' && ch <= '9') return ch;
					if (ch == '-' && pos == 0) return ch;
					if (ch == '.' && characterValidation == CharacterValidation.Decimal && !text.Contains(".")) return ch;
				}
				return (char)0;
			}
			if (characterValidation == CharacterValidation.Alphanumeric)
			{
				if (ch >= 'A' && ch <= 'Z') return ch;
				if (ch >= 'a' && ch <= 'z') return ch;
				if (ch >= '0' && ch <= '9') return ch;
				return (char)0;
			}
			return ch;
		}

		void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		// Focus: with no keyboard the field is focused at once when active and interactable.
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_AllowInput = true;
		}

		// Ending the edit fires onEndEdit with the text, as Unity does when a focused field loses focus.
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public void ForceLabelUpdate() { UpdateLabel(); }
		public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
		public void MoveTextStart(bool shift) { caretPosition = 0; }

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

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (!isFocused)
				ActivateInputField();
		}

		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
