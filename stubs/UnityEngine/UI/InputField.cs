// Stand-in for UnityEngine.UI.InputField (Unity engine): an editable text; content type, validation and character limit applied, onValueChanged/onEndEdit fired, focus kept as state.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler
	{
		public enum ContentType
		{
			Standard,
			Autocorrected,
			IntegerNumber,
			DecimalNumber,
			Alphanumeric,
			Name,
			EmailAddress,
			Password,
			Pin,
			Custom
		}

		public enum InputType
		{
			Standard,
			AutoCorrect,
			Password
		}

		public enum CharacterValidation
		{
			None,
			Integer,
			Decimal,
			Alphanumeric,
			Name,
			EmailAddress
		}

		public enum LineType
		{
			SingleLine,
			MultiLineSubmit,
			MultiLineNewline
		}

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private const string kEmailSpecialCharacters = "!#$%&'*+-/=?^_`{|}~";

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] private ContentType m_ContentType = ContentType.Standard;
		[SerializeField] private InputType m_InputType = InputType.Standard;
		[SerializeField] private char m_AsteriskChar = '*';
		[SerializeField] private LineType m_LineType = LineType.SingleLine;
		[SerializeField] private CharacterValidation m_CharacterValidation = CharacterValidation.None;
		[SerializeField] private int m_CharacterLimit;
		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] private bool m_ReadOnly;
		[SerializeField] protected string m_Text = string.Empty;

		[NonSerialized] private OnValidateInput m_OnValidateInput;
		[NonSerialized] private bool m_AllowInput;
		[NonSerialized] private bool m_WasCanceled;
		[NonSerialized] private int m_CaretPosition;

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		public bool isFocused
		{
			get { return m_AllowInput; }
		}

		public bool wasCanceled
		{
			get { return m_WasCanceled; }
		}

		public Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; UpdateLabel(); }
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set { m_Placeholder = value; UpdateLabel(); }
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

		public OnValidateInput onValidateInput
		{
			get { return m_OnValidateInput; }
			set { m_OnValidateInput = value; }
		}

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
					text = m_Text.Substring(0, m_CharacterLimit);
			}
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			set
			{
				m_ContentType = value;
				EnforceContentType();
			}
		}

		public LineType lineType
		{
			get { return m_LineType; }
			set { m_LineType = value; SetToCustomIfContentTypeIsNot(ContentType.Standard, ContentType.Autocorrected); }
		}

		public InputType inputType
		{
			get { return m_InputType; }
			set { m_InputType = value; SetToCustom(); }
		}

		public CharacterValidation characterValidation
		{
			get { return m_CharacterValidation; }
			set { m_CharacterValidation = value; SetToCustom(); }
		}

		public bool readOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		public bool multiLine
		{
			get { return m_LineType == LineType.MultiLineNewline || m_LineType == LineType.MultiLineSubmit; }
		}

		public char asteriskChar
		{
			get { return m_AsteriskChar; }
			set { m_AsteriskChar = value; UpdateLabel(); }
		}

		public int caretPosition
		{
			get { return m_CaretPosition; }
			set { m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
		}

		private void SetText(string value, bool sendCallback)
		{
			if (text == value)
				return;
			if (value == null)
				value = "";
			value = value.Replace("\0", string.Empty);
			if (m_LineType == LineType.SingleLine)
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
			m_CaretPosition = m_Text.Length;
			if (sendCallback)
				m_OnValueChanged.Invoke(m_Text);
			UpdateLabel();
		}

		// One typed character, as a keyboard sends it to a focused field.
		internal void Append(char input)
		{
			if (m_ReadOnly || !m_AllowInput)
				return;
			if (input == 0)
				return;
			if (m_LineType == LineType.SingleLine && (input == '\n' || input == '\r' || input == '\t'))
				return;
			if (onValidateInput != null)
				input = onValidateInput(m_Text, m_CaretPosition, input);
			else if (characterValidation != CharacterValidation.None)
				input = Validate(m_Text, m_CaretPosition, input);
			if (input == 0)
				return;
			if (characterLimit > 0 && m_Text.Length >= characterLimit)
				return;
			m_Text = m_Text.Insert(m_CaretPosition, input.ToString());
			m_CaretPosition++;
			m_OnValueChanged.Invoke(m_Text);
			UpdateLabel();
		}

		// The Unity validation rules of each CharacterValidation.
		protected char Validate(string text, int pos, char ch)
		{
			if (characterValidation == CharacterValidation.None || !enabled)
				return ch;

			if (characterValidation == CharacterValidation.Integer || characterValidation == CharacterValidation.Decimal)
			{
				bool cursorBeforeDash = pos == 0 && text.Length > 0 && text[0] == '-';
				bool dashInSelection = text.Length > 0 && text[0] == '-' && pos == 0;
				bool selectionAtStart = pos == 0;
				if (!cursorBeforeDash || dashInSelection)
				{
					if (ch >= '0' && ch <= '9')
						return ch;
					if (ch == '-' && (selectionAtStart || dashInSelection) && !text.Contains("-"))
						return ch;
					if ((ch == '.' || ch == ',') && characterValidation == CharacterValidation.Decimal && text.IndexOfAny(new[] { '.', ',' }) == -1)
						return ch;
				}
			}
			else if (characterValidation == CharacterValidation.Alphanumeric)
			{
				if (ch >= 'A' && ch <= 'Z') return ch;
				if (ch >= 'a' && ch <= 'z') return ch;
				if (ch >= '0' && ch <= '9') return ch;
			}
			else if (characterValidation == CharacterValidation.Name)
			{
				if (char.IsLetter(ch))
				{
					// First letter of a word is upper case, the rest lower case.
					if (char.IsLower(ch) && (pos == 0 || text[pos - 1] == ' '))
						return char.ToUpper(ch);
					if (char.IsUpper(ch) && pos > 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'')
						return char.ToLower(ch);
					return ch;
				}
				if (ch == '\'')
				{
					if (!text.Contains("'") && !(pos > 0 && (text[pos - 1] == ' ' || text[pos - 1] == '\'')))
						return ch;
				}
				else if (ch == ' ')
				{
					if (pos != 0 && text[pos - 1] != ' ' && text[pos - 1] != '\'')
						return ch;
				}
			}
			else if (characterValidation == CharacterValidation.EmailAddress)
			{
				if (ch >= 'A' && ch <= 'Z') return ch;
				if (ch >= 'a' && ch <= 'z') return ch;
				if (ch >= '0' && ch <= '9') return ch;
				if (ch == '@' && text.IndexOf('@') == -1) return ch;
				if (kEmailSpecialCharacters.IndexOf(ch) != -1) return ch;
				if (ch == '.')
				{
					char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';
					char nextChar = text.Length > 0 ? text[Mathf.Clamp(pos + 1, 0, text.Length - 1)] : '\n';
					if (lastChar != '.' && nextChar != '.')
						return ch;
				}
			}
			return (char)0;
		}

		private void EnforceContentType()
		{
			switch (contentType)
			{
				case ContentType.Standard:
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.None;
					break;
				case ContentType.Autocorrected:
					m_InputType = InputType.AutoCorrect;
					m_CharacterValidation = CharacterValidation.None;
					break;
				case ContentType.IntegerNumber:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Integer;
					break;
				case ContentType.DecimalNumber:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Decimal;
					break;
				case ContentType.Alphanumeric:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Alphanumeric;
					break;
				case ContentType.Name:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.Name;
					break;
				case ContentType.EmailAddress:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Standard;
					m_CharacterValidation = CharacterValidation.EmailAddress;
					break;
				case ContentType.Password:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Password;
					m_CharacterValidation = CharacterValidation.None;
					break;
				case ContentType.Pin:
					m_LineType = LineType.SingleLine;
					m_InputType = InputType.Password;
					m_CharacterValidation = CharacterValidation.Integer;
					break;
			}
			UpdateLabel();
		}

		private void SetToCustomIfContentTypeIsNot(params ContentType[] allowedContentTypes)
		{
			if (contentType == ContentType.Custom)
				return;
			foreach (ContentType allowed in allowedContentTypes)
			{
				if (contentType == allowed)
					return;
			}
			contentType = ContentType.Custom;
		}

		private void SetToCustom()
		{
			if (contentType == ContentType.Custom)
				return;
			contentType = ContentType.Custom;
		}

		// The label shows the text (asterisks for a password); the placeholder shows while the text is empty.
		protected void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				string shown = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
				m_TextComponent.text = shown;
			}
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (m_AllowInput)
				return;
			m_AllowInput = true;
			m_WasCanceled = false;
			m_CaretPosition = m_Text.Length;
			UpdateLabel();
		}

		// Losing focus ends the edit: onEndEdit fires with the text.
		public void DeactivateInputField()
		{
			if (!m_AllowInput)
				return;
			m_AllowInput = false;
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			m_CaretPosition = 0;
			SendOnSubmit();
		}

		protected void SendOnSubmit()
		{
			m_OnEndEdit.Invoke(m_Text);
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
			if (eventData.button != PointerEventData.InputButton.Left)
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

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Text == null)
				m_Text = string.Empty;
			UpdateLabel();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}
}
