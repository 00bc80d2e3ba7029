/*
 * Sets up one project's about panel content. Init wires three buttons to VREngine store and
 * homepage actions and makes them visible. It shows the link block only when VREngine holds a
 * non-empty store link. Each call adds the handlers again, so Init is meant to run once.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_About_PrileVioVR : MonoBehaviour {

		//================== Inspector ====================================

		public DrariFen.UI.UIButton buttonRateUs;
		public DrariFen.UI.UIButton buttonSSSOnStores;
		public DrariFen.UI.UIButton buttonSolarHomepage;
		public RectTransform contentLinkSolarVR;
		public RectTransform contentGetItOnGooglePlay;
		public RectTransform contentGetItOnITunes;

		//================== Init ========================

		public void Init(VRUIControl ui) {

			//Button actions

			buttonRateUs.onClick += ui.engine.OpenStoreSolarVR;
			buttonSSSOnStores.onClick += ui.engine.OpenStorePrileVio;
			buttonSolarHomepage.onClick += ui.engine.OpenSolarHomepage;

			//Button content

			buttonRateUs.gameObject.SetActive(true);
			buttonSSSOnStores.gameObject.SetActive(true);
			buttonSolarHomepage.gameObject.SetActive(true);

			//Link

			contentLinkSolarVR.gameObject.SetActive(!string.IsNullOrEmpty(VREngine.Link_SolarVR_Store));
		}

	}
}
