// Stand-in for the Newtonsoft.Json copy that I2 Localization ships under I2.ThirdParty: the IAP lists only import
// its Linq namespace and use nothing from it; this marker makes the namespace exist.
namespace I2.ThirdParty.Newtonsoft.Json.Linq
{
	internal static class NamespaceMarker { }
}
