// Stand-in for Mosframe (the UI tools library): the code only imports its namespace; this marker makes it exist.
namespace Mosframe
{
	internal static class NamespaceMarker { }
}
