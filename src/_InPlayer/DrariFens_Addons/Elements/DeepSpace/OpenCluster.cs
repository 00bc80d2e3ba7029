/*
 * A DSO that reports itself as an open cluster, by type and typed accessor.
 */
namespace DrariFen.DeepSpace
{
	public class OpenCluster : DSO
	{
		public override DSOType dsoType { get { return DSOType.OpenCluster; } }
		public override OpenCluster openCluster { get { return this; } }
	}
}
