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
		Left = 513, Center = 514, Right = 516, Justified = 520, CenterGeoAligned = 544,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028,
		BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100,
		CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196,
	}

	public class TMP_FontAsset : ScriptableObject { }
	public class TMP_ColorGradient : ScriptableObject { }
	public struct VertexGradient { public Color topLeft, topRight, bottomLeft, bottomRight; }
	[System.Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
	public enum FontWeight { Thin = 100, ExtraLight = 200, Light = 300, Regular = 400, Medium = 500, SemiBold = 600, Bold = 700, Heavy = 800, Black = 900 }
	public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }
	public enum TextureMappingOptions { Character = 0, Line = 1, Paragraph = 2, MatchAspect = 3 }
	public enum TextRenderFlags { DontRender = 0, Render = 255 }
	public enum VertexSortingOrder { Normal, Reverse }

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";
		public virtual string text { get => m_text; set => m_text = value ?? ""; }
		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public void SetText(string sourceText) => text = sourceText;
		public void UpdateFontAsset() { }

		// settings that are kept (RTLTMPro copies them from one text to another)
		public float alpha { get => color.a; set { Color c = color; c.a = value; color = c; } }
		public VertexGradient colorGradient { get; set; }
		public TMP_ColorGradient colorGradientPreset { get; set; }
		public bool tintAllSprites { get; set; }
		public bool overrideColorTags { get; set; }
		public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
		public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
		public float outlineWidth { get; set; }
		public FontWeight fontWeight { get; set; } = FontWeight.Regular;
		public bool enableAutoSizing { get; set; }
		public float fontSizeMin { get; set; } = 18f;
		public float fontSizeMax { get; set; } = 72f;
		public FontStyles fontStyle { get; set; }
		public float characterSpacing { get; set; }
		public float wordSpacing { get; set; }
		public float lineSpacing { get; set; }
		public float lineSpacingAdjustment { get; set; }
		public float paragraphSpacing { get; set; }
		public float characterWidthAdjustment { get; set; }
		public bool enableWordWrapping { get; set; } = true;
		public float wordWrappingRatios { get; set; } = 0.4f;
		public TextOverflowModes overflowMode { get; set; }
		public TMP_Text linkedTextComponent { get; set; }
		public bool enableKerning { get; set; } = true;
		public bool extraPadding { get; set; }
		public bool richText { get; set; } = true;
		public bool isOverlay { get; set; }
		public bool isOrthographic { get; set; }
		public bool enableCulling { get; set; }
		public bool ignoreVisibility { get; set; }
		public TextureMappingOptions horizontalMapping { get; set; }
		public TextureMappingOptions verticalMapping { get; set; }
		public float mappingUvLineOffset { get; set; }
		public TextRenderFlags renderMode { get; set; } = TextRenderFlags.Render;
		public VertexSortingOrder geometrySortingOrder { get; set; }
		public int firstVisibleCharacter { get; set; }
		public int maxVisibleCharacters { get; set; } = 99999;
		public int maxVisibleWords { get; set; } = 99999;
		public int maxVisibleLines { get; set; } = 99999;
		public bool useMaxVisibleDescender { get; set; } = true;
		public int pageToDisplay { get; set; } = 1;
		public Vector4 margin { get; set; }
		public bool isUsingLegacyAnimationComponent { get; set; }
		public bool autoSizeTextContainer { get; set; }
		public bool isVolumetricText { get; set; }
		public bool isRightToLeftText { get; set; }
	}

	// the extra meshes of a text (fallback fonts, sprites); nothing is drawn
	public class TMP_SubMesh : MonoBehaviour { }
	public class TMP_SubMeshUI : MaskableGraphic { }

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
