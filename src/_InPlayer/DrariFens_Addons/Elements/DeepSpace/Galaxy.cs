/*
 * Galaxy deep space object drawn as a plane. It has a quad that fades with the view's distance
 * from the galaxy's plane, a galaxy subtype name, and a galactic-center name used when the viewer
 * is inside. UpdateLanguage extends the base version so the center name is refreshed together with
 * the other cached names.
 */
namespace DrariFen.DeepSpace
{
	using I2.Loc;
	using UnityEngine;
	using UnityEngine.Serialization;

	public class Galaxy : DSO
	{
		public enum GalaxyType
		{
			Spiral,
			BarredSpiral,
			Lenticular,
			Elliptical,
			DwarfElliptical,
			Starburst,
			Irregular,
			DwarfIrregular
		}
		[SerializeField] GalaxyType _galaxyType = GalaxyType.BarredSpiral;

		public Transform quad;

		private MDist _visibleRadius;
		public override Shape shape { get { return Shape.Plane; } }
		public override MDist visibleRadius
		{
			get
			{
				// Computed on first access as 1.42 times the radius in the same space and then
				// kept; for example, a radius size of 10 gives 14.2.
				if (_visibleRadius == null)
				{
					_visibleRadius = new MDist(radius.size * 1.42f, radius.space);
				}
				return _visibleRadius;
			}
		}

		public override DSOType dsoType { get { return DSOType.Galaxy; } }
		public override Galaxy galaxy { get { return this; } }
		public virtual GalaxyType galaxyType { get { return _galaxyType; } set { _galaxyType = value; } }

		public const string localizedPathGalacticCenter = "objects/types/dso/galacticCenter";
		string localizedNameGalacticCenter;
		public override string GetLocalizedAdvTypePath() { 	
			switch (_galaxyType)
			{
				case GalaxyType.Spiral: return "objects/types/dso/spiralGalaxy";
				case GalaxyType.BarredSpiral: return "objects/types/dso/barredSpiralGalaxy";
				case GalaxyType.Lenticular: return "objects/types/dso/lenticularGalaxy";
				case GalaxyType.Elliptical: return "objects/types/dso/ellipticalGalaxy";
				case GalaxyType.DwarfElliptical: return "objects/types/dso/dwarfEllipticalGalaxy";
				case GalaxyType.Starburst: return "objects/types/dso/starburstGalaxy";
				case GalaxyType.Irregular: return "objects/types/dso/irregularGalaxy";
				case GalaxyType.DwarfIrregular: return "objects/types/dso/dwarfIrregularGalaxy";
			}
			return "";
		}

		protected override void FinalizeView_Transform()
		{
			base.FinalizeView_Transform();

			if (quad == null) return;

			float angleRate = -Vector3.Dot(viewPlane.normal, Vector3.forward);
			// distB is the view plane's distance from the origin as a fraction of the galaxy
			// radius, taken without its sign.
			float distA = viewPlane.GetDistanceToPoint(Vector3.zero);
			float distB = distA / radius.GetSize(viewPlaneSpace);
		
			angleRate = Mathf.Abs(angleRate);
			distB = Mathf.Abs(distB);

			// When the view is within 0.3% of the radius of edge-on, the quad is hidden.
			if (distB < 0.003f) {
				quad.gameObject.SetActive(false);
				return;
			}
			// Alpha ramps linearly between 0.003 and 0.02 and is 1 beyond that; for example, distB
			// 0.0115 gives (0.0115 - 0.003) / 0.017 = 0.5.
			float alphaRateDist = (distB < 0.003f) ? 0f : (distB < 0.02) ? (distB - 0.003f) / (0.020f - 0.003f) : 1f;
			float alphaRateAngle = (angleRate < 0.1f) ? 0f : (angleRate < 0.2f) ? (angleRate - 0.1f) / (0.2f - 0.1f) : 1f;

			alphaRateAngle = 1f;
			float alpha = alphaRateDist * alphaRateAngle;
		
			if (alpha == 0f) {
				quad.gameObject.SetActive(false);
				return;
			}
			else {
				quad.gameObject.SetActive(true);
				Renderer quadRenderer = quad.GetComponent<Renderer>();
						
				// Only the alpha of the material's _TintColor changes, and its RGB is kept.
				Color newColor = quadRenderer.material.GetColor("_TintColor");
				newColor.a = alpha;
				quadRenderer.material.SetColor("_TintColor", newColor);
			}
		}

		protected override void FinalizeView_Layer()
		{
			gameObject.layer = viewGroup.layer;
			// The quad follows the galaxy onto the view group's layer.
			if(quad != null) quad.transform.gameObject.layer = viewGroup.layer;
		}

		public string GetLocalizedNameGalacticCenter()
		{
			if (localizedLang != LocalizationManager.CurrentLanguageCode) UpdateLanguage();
			return localizedNameGalacticCenter;
		}
		protected override void UpdateLanguage()
		{
			base.UpdateLanguage();
			
			localizedNameGalacticCenter = LocalizationManager.GetTranslation(localizedPathGalacticCenter);
		}
	}
}
