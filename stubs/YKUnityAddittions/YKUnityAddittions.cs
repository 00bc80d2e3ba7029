// Stand-in for the YKUnityAddittions helper library: the project only imports its namespace; this marker makes it exist.
namespace YKUnityAddittions
{
	internal static class NamespaceMarker { }
}
