// Stand-in for the HeavyDutyInspector editor attributes: the project only imports their namespace.
namespace HeavyDutyInspector
{
	internal static class HeavyDutyInspectorMarker
	{
	}
}
