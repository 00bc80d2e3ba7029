// Stand-in for Unity's UnityEngine.UI: the graphics (Image, RawImage, Text) keep what they would show; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public virtual Material material { get; set; }
		public RectTransform rectTransform => GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>();
		public Canvas canvas => GetComponentInParent<Canvas>();
		// the texture that it shows
		public virtual Texture mainTexture => null;
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		float m_FillAmount = 1f;
		public Sprite sprite { get; set; }
		public Type type { get; set; } = Type.Simple;
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
		/// <summary>
		/// Null without a sprite here; Unity's Image gives the material's texture or a white
		/// texture instead.
		/// </summary>
		public override Texture mainTexture => sprite != null ? sprite.texture : null;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public override Texture mainTexture => texture;
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
	}
}
