// Stand-in for the RateUs plug-in (store rating prompt): QRScan only imports its namespace and uses nothing from it; this marker makes it exist.
namespace RateUs
{
	internal static class NamespaceMarker { }
}
