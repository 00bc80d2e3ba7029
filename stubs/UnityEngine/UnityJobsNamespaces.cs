// Stand-in for Unity's job system and unsafe collection utilities (Unity.Jobs, Unity.Collections.LowLevel.Unsafe):
// the code only imports these namespaces; these markers make them exist.
namespace Unity.Jobs
{
	internal static class NamespaceMarker { }
}

namespace Unity.Collections.LowLevel.Unsafe
{
	internal static class NamespaceMarker { }
}
