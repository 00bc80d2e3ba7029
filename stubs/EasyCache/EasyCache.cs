// Stand-in for the MK EasyCache plug-in: the project only imports its namespace; this marker makes it exist.
namespace MK.EasyCache
{
	internal static class NamespaceMarker { }
}
