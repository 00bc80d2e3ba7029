// Marker for the namespace DrariFen.Ephimeris: Schematizer imports it and uses nothing from it.
namespace DrariFen.Ephimeris
{
	/// <summary>
	/// Deleting it makes that using directive fail to compile.
	/// </summary>
	internal class NamespaceMarker { }
}
