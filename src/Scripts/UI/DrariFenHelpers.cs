// The namespace DrariFen.Helpers: the UI scripts beside (UISliderAddon, UIScrollbarAddon, UILatLon*) import it and use nothing from it; this marker makes it exist.
namespace DrariFen.Helpers
{
	internal static class HelpersNamespace { }
}
