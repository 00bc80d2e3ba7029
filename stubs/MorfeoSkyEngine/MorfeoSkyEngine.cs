// Stand-in for the Morfeo sky engine (com.welvelia.MorfeoSkyEngine): ViewNightsky only imports its namespace and uses
// nothing of it; this marker makes it exist.
namespace com.welvelia.MorfeoSkyEngine
{
	internal static class NamespaceMarker { }
}
