// Stand-in for the EasyWebCam plug-in: the project only imports its namespace; this marker makes it exist.
namespace EasyWebCamLib
{
	internal static class NamespaceMarker { }
}
