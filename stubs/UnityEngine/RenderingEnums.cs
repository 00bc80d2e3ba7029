// Stand-in for Unity's UnityEngine.Rendering: the enums that Unity keeps in this namespace (probe usage, texture dimension).
namespace UnityEngine.Rendering
{
	/// <summary>
	/// Unity defines more members in both enums.
	/// </summary>
	public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1 }
	public enum TextureDimension { Tex2D = 2, Cube = 4 }
}
