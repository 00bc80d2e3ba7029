/*
 * Help screen for non-VR mode whose close button returns to the non-VR controls screen. Because
 * ActionClose is overridden, every ActionClose call on this screen goes there instead of to
 * VRUIControl.SetScreenBack.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_HelpNonVR : VRUIScreen {

		//================ Screen content ===================================

		public DrariFen.UI.UIButton buttonClose;

		//==================================== Init ===============================================================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);
			buttonClose.onClick += ActionClose;
		}

		//==================================== Handle Input ===============================================================

		//-------------------------- Actions

		public override void ActionClose() {
			ui.SetScreen(ui.screenControlsNonVR);
		}

	}

}
