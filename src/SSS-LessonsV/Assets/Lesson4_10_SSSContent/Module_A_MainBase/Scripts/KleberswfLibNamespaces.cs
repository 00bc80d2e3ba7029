// Markers: ControlSSS3 imports the namespaces com.kleberswf.lib.ui and com.kleberswf.lib.plugins and uses nothing
// from them; these marker classes only make the namespaces exist.
namespace com.kleberswf.lib.ui
{
	internal static class NamespaceMarker { }
}

namespace com.kleberswf.lib.plugins
{
	internal static class NamespaceMarker { }
}
