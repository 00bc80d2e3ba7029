// Stand-in for TextMeshPro: the text components and input field keep their text and settings, and call their listeners; nothing is drawn.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, CenterGeoAligned = 544, Bottom = 1026, Midline = 4098 }

	public class TMP_FontAsset : ScriptableObject { }
	public class TMP_ColorGradient : ScriptableObject { }
	// the settings' types, with the values that are named (the defaults)
	public struct VertexGradient { }
	[System.Flags] public enum FontStyles { Normal = 0 }
	public enum FontWeight { Regular = 400 }
	public enum TextOverflowModes { Overflow = 0 }
	public enum TextureMappingOptions { Character = 0 }
	public enum TextRenderFlags { Render = 255 }
	public enum VertexSortingOrder { Normal }

	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] string m_text = "";
		public virtual string text { get => m_text; set => m_text = value ?? ""; }
		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public void SetText(string sourceText) => text = sourceText;
		/// <summary>
		/// Does nothing here; TextMeshPro loads the font asset and its material for the text.
		/// </summary>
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
		/// <summary>
		/// Only kept here; TextMeshPro lays the text out right to left when this is set.
		/// </summary>
		public bool isRightToLeftText { get; set; }

		// the project's TextMeshPro tells its right-to-left switcher (the app's persistent RTLTMProSwitcher) of each text
		// made and destroyed, through the switcher's handlers by name
		protected override void Awake() { base.Awake(); com.kleberswf.lib.core.Singleton<DrariFen.RTLTMProSwitcher>.Instance.gameObject.SendMessage("OnFieldCreate", this, SendMessageOptions.DontRequireReceiver); }
		protected override void OnDestroy() { base.OnDestroy(); DrariFen.RTLTMProSwitcher switcher = FindObjectOfType<DrariFen.RTLTMProSwitcher>(); if (switcher != null) switcher.gameObject.SendMessage("OnFieldDestroy", this, SendMessageOptions.DontRequireReceiver); }
	}

	// the extra meshes of a text (fallback fonts, sprites); nothing is drawn
	public class TMP_SubMesh : MonoBehaviour { }
	public class TMP_SubMeshUI : MaskableGraphic { }

	public class TextMeshProUGUI : TMP_Text { }
	public class TextMeshPro : TMP_Text { }

	public class TMP_InputField : TextInput
	{
		public SubmitEvent onSubmit = new SubmitEvent();
		public TMP_Text textComponent;
		protected override void Show(string value) { if (textComponent != null) textComponent.text = value; }
	}
}
