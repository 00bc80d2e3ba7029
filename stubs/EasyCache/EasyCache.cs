// Stand-in for the MK EasyCache plug-in: the project only imports its namespace.
namespace MK.EasyCache
{
	internal static class EasyCache
	{
	}
}
