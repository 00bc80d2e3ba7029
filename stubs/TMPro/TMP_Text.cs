// Stand-in for TextMeshPro: the text components and input field keep their text and settings, and call their listeners; nothing is drawn.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
		Left = 513, Center = 514, Right = 516, Justified = 520,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
		BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100,
		CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196,
	}

	public class TMP_FontAsset : ScriptableObject { }

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";
		public virtual string text { get => m_text; set => m_text = value ?? ""; }
		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public void SetText(string sourceText) => text = sourceText;
	}

	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }

	public class TMP_InputField : Selectable, IPointerClickHandler
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public SubmitEvent onSubmit = new SubmitEvent();
		public TMP_Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		[SerializeField] string m_Text = "";
		public bool isFocused { get; private set; }

		public string text { get => m_Text; set => Set(value, true); }
		public void SetTextWithoutNotify(string value) => Set(value, false);
		void Set(string value, bool notify)
		{
			value ??= "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (m_Text == value) return;
			m_Text = value;
			if (textComponent != null) textComponent.text = value;
			if (notify) onValueChanged.Invoke(value);
		}

		public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
		// leaving the field ends the edit
		public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }
		// Enter in the field: submit, then leave it
		public void OnSubmit(BaseEventData eventData) { if (!isFocused) return; onSubmit.Invoke(m_Text); DeactivateInputField(); }
		public virtual void OnPointerClick(PointerEventData eventData) => ActivateInputField();
	}
}
