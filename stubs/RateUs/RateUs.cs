// Stand-in for the RateUs plug-in (store rating prompt): QRScan only imports its namespace and uses nothing from it.
namespace RateUs
{
	internal static class NamespaceMarker { }
}
