// Stand-in for the HeavyDutyInspector editor attributes: the project only imports their namespace; this marker makes it exist.
namespace HeavyDutyInspector
{
	internal static class NamespaceMarker { }
}
