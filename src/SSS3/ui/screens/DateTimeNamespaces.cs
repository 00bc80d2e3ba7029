// Markers: SSS3UIScreen_DateTime imports the namespaces DrariFen.Localization.Base and DrariFen.UI.TimeSchedule and
// uses nothing from them; these marker classes only make the namespaces exist.
namespace DrariFen.Localization.Base
{
	internal static class NamespaceMarker { }
}

namespace DrariFen.UI.TimeSchedule
{
	internal static class NamespaceMarker { }
}
