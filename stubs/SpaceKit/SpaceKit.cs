// Stand-in for SpaceKit: ControlSSS3 only imports its namespace and uses nothing of it; this marker makes it exist.
namespace SpaceKit
{
	internal static class NamespaceMarker { }
}
