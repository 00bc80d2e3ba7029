// Stand-in for QuickEditor (the editor tools library): the code only imports its namespace; this marker makes it exist.
namespace QuickEditor
{
	internal static class NamespaceMarker { }
}
