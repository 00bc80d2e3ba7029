// Stand-in for the YKUnityAddittions helper library: the project only imports its namespace.
namespace YKUnityAddittions
{
	internal static class YKUnityAddittions
	{
	}
}
