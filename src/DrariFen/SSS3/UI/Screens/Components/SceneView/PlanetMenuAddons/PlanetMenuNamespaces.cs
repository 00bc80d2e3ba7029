// Markers: TitleButtonPlanet and TitleButtonMessier import DrariFen.SSS3.UI.Screens.Components.PlanetMenu, and
// DictionaryTopicsAndTextsInstancer and EncyclopediaBodyParams.Table import kleberswf.pooler; they use nothing from
// them, these marker classes only make the namespaces exist.
namespace DrariFen.SSS3.UI.Screens.Components.PlanetMenu
{
	/// <summary>
	/// Empty on purpose: it only declares the namespace so using directives elsewhere resolve.
	/// </summary>
	internal static class NamespaceMarker { }
}

namespace kleberswf.pooler
{
	internal static class NamespaceMarker { }
}
