/*
 * Globular cluster deep space object whose typed accessor returns itself.
 */
namespace DrariFen.DeepSpace
{
	public class GlobularCluster : DSO
	{
		public override DSOType dsoType { get { return DSOType.GlobularCluster; } }
		public override GlobularCluster globularCluster { get { return this; } }
	}
}
