// Marker: QRScan imports the namespace com.kleberswf.lib.events and uses nothing from it; this marker class only makes
// the namespace exist.
namespace com.kleberswf.lib.events
{
	internal static class NamespaceMarker { }
}
