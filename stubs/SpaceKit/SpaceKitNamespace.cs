// Stand-in for SpaceKit (the space scene kit): ControlSSS3 only imports its namespace; this marker makes it exist.
namespace SpaceKit
{
	internal static class SpaceKitNamespace { }
}
