/*
 * Help screen for gaze-based VR interaction whose close button starts VR mode through
 * VREngine.StartModeVR instead of going back.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_HelpVRGaze : VRUIScreen {

		//================ Screen content ===================================

		public DrariFen.UI.UIButton buttonClose;

		//==================================== Init =========================================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);
			buttonClose.onClick += ui.engine.StartModeVR;
		}
	}

}
