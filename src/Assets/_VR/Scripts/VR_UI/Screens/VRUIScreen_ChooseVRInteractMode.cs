/*
 * Screen where the user picks how VR buttons are triggered. Each button sets the static
 * VRUIButton.interactType and then moves to the help screen for that mode. Because the field is
 * static, the choice applies to every VRUIButton at once.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_ChooseVRInteractMode : VRUIScreen {

		//================ Screen content ===================================

		public DrariFen.UI.UIButton buttonVRInteractClick;
		public DrariFen.UI.UIButton buttonVRInteractGaze;

		//==================================== Init ===============================================================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);
			buttonVRInteractClick.onClick += ActionVRInteractClick;
			buttonVRInteractGaze.onClick += ActionVRInteractGaze;
		}

		//==================================== Handle Input ===============================================================

		

		//--------------------------------- Actions --------------------------------------

		private void ActionVRInteractClick() {
			// The mode is set before SetScreen, so it is already in place when the help screen is
			// shown.
			VRUIButton.interactType = VRUIButton.InteractType.Click;
			ui.SetScreen(ui.screenHelpVRClick);
		}

		private void ActionVRInteractGaze() {
			VRUIButton.interactType = VRUIButton.InteractType.Gaze;
			ui.SetScreen(ui.screenHelpVRGaze);
		}
		
	}

}
