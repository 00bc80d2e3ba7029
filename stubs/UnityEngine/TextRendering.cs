// Stand-in for Unity's UnityEngine text rendering: Font and the text layout enums; nothing is drawn.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, MiddleCenter = 4 }
	public enum FontStyle { Normal }

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
