// Stand-in for the Morfeo Sky Engine (namespace com.welvelia.MorfeoSkyEngine): ViewNightsky only imports its namespace; this marker makes it exist.
namespace com.welvelia.MorfeoSkyEngine
{
	internal static class MorfeoSkyEngineNamespace { }
}
