// Marker: Controls imports the namespace DrariFen.ViewCameraEffects and uses nothing from it; this marker class only
// makes the namespace exist.
namespace DrariFen.ViewCameraEffects
{
	/// <summary>
	/// Deleting it makes that using directive fail to compile.
	/// </summary>
	internal static class NamespaceMarker { }
}
