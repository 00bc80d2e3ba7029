/*
 * A DSO that reports itself as a supernova remnant, by type and accessor.
 */
namespace DrariFen.DeepSpace
{
	public class SupernovaRemnant : DSO
	{
		public override DSOType dsoType { get { return DSOType.SupernovaRemnant; } }
		public override SupernovaRemnant supernovaRemnant { get { return this; } }
	}
}
