/*
 * Loading label screen that adds nothing to VRUIScreen behaviour.
 */
using UnityEngine;
using TMPro;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_LoadingLabel : VRUIScreen {

		

	}

}
