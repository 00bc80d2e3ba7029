// Stand-in for the Aspect Ratio Controller plug-in (namespace com.soreuze.aspectratiocontroller): the app only imports
// it (ViewSettings, the cities list cell) and uses nothing from it; this marker makes the namespace exist.
namespace com.soreuze.aspectratiocontroller
{
	internal static class NamespaceMarker { }
}
