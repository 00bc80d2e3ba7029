// Stand-in for Unity's UnityEngine text rendering: Font and the text layout enums; nothing is drawn.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}
}
