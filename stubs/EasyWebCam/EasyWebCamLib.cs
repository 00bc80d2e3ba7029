// Stand-in for the EasyWebCam plug-in: the project only imports its namespace.
namespace EasyWebCamLib
{
	internal static class EasyWebCam
	{
	}
}
