// Marker for the namespace DrariFen.Planets: FixedPositionTopics and ElementTopicsGeneric import it and use nothing from it.
namespace DrariFen.Planets
{
	internal class NamespaceMarker { }
}
