/*
 * A DSO that reports itself as a planetary nebula, by type and accessor.
 */
namespace DrariFen.DeepSpace
{
	public class PlanetaryNebula : DSO
	{
		public override DSOType dsoType { get { return DSOType.PlanetaryNebula; } }
		public override PlanetaryNebula planetaryNebula { get { return this; } }
	}
}
