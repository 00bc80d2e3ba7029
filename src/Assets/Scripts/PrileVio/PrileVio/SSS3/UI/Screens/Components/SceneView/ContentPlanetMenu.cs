using DrariFen.UI;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenuAddons
{
	// The main page of the planet menu: the buttons to visit the target, switch between its orbit and its system,
	// open its encyclopedia or structure, switch Venus' texture, and go to the solar system or the night sky.
	public class ContentPlanetMenu : MonoBehaviour
	{
		public UIButton buttonVisit;
		public UIButton buttonPlanetOrbit;
		public UIButton buttonPlanetSystem;
		public UIButton buttonNearStars;

		public GameObject holderSwitchTexture;
		public UIButton buttonSwitchTextureOrbit;
		public UIButton buttonSwitchTextureSurface;

		public UIButton buttonEncyclopedia;
		public UIButton buttonStructure;

		public UIButton buttonSolarSystem;
		public GameObject holderButtonNightsky;
		public UIButton buttonNightsky;

		public UIButton buttonSwitchPlanet;
		public UIButton buttonSwitchStar;
	}
}
