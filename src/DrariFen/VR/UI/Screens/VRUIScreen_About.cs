/*
 * About screen that shows the content for whichever ProjectSwitcher project is active and
 * initialises only that one; for any other project value, both are hidden and neither is
 * initialised.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_About : VRUIScreen {

		//================== SSS Content ===========================

		public VRUIScreen_About_PrileVioVR contentPrileVioVR;

		//================== PO Content ===========================

		public VRUIScreen_About_PlanetOrbiterVR contentPlanetOrbiterVR;

		//================== Init ========================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);
			contentPrileVioVR.gameObject.SetActive(com.kleberswf.lib.core.Singleton<ProjectSwitcher>.Instance.project == ProjectSwitcher.Project.VR);
			contentPlanetOrbiterVR.gameObject.SetActive(com.kleberswf.lib.core.Singleton<ProjectSwitcher>.Instance.project == ProjectSwitcher.Project.VROrbiter);
			// Only the shown content gets Init, so only its button handlers are bound.
			switch (com.kleberswf.lib.core.Singleton<ProjectSwitcher>.Instance.project) {
				case ProjectSwitcher.Project.VR:
					contentPrileVioVR.Init(ui);
					break;
				case ProjectSwitcher.Project.VROrbiter:
					contentPlanetOrbiterVR.Init(ui);
					break;
			}
		}

	}
}
