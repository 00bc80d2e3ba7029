// Stand-in for the ZXing QR code library (its C# port, namespace com.google.zxing): the app only imports
// com.google.zxing.qrcode (ContentPurchasePrompt) and uses nothing from it; this marker makes the namespace exist.
namespace com.google.zxing.qrcode
{
	internal static class NamespaceMarker { }
}
