/*
 * Holds scene-assigned model prefabs, a path line and a default planet shader for game-wide
 * lookup; the static A is set by the first constructed instance.
 */
using UnityEngine;


// Singleton - game-wide access

namespace DrariFen
{
	public class Prefabs : MonoBehaviour
	{
		public static Prefabs A;

		public Prefabs()
		{
			if (A == null) A = this;
		}

		public ModelPlanet planet;
		public ModelStar  sun;
		public ModelEarth earth;
		public ModelVenus venus;
		public ModelSaturn saturn;
		public ModelUranus uranus;
		public ModelComet comet;
		public ModelParticle particle;
		public ModelParticle particleComet;
		
		public PathLine pathLine;

		public Shader defaultPlanetShader;
	}
}
