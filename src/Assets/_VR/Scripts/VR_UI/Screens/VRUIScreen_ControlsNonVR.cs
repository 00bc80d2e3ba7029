/*
 * Non-VR control bar whose buttons switch device orientation on, open view selection or the about
 * screen, go back, and toggle first-person movement. LateUpdate recomputes the visibility and
 * selected state of the move and orientation buttons from engine state every frame, so those
 * states follow the engine rather than the clicks.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_ControlsNonVR : VRUIScreen {

		//================ Screen content ===================================

		public DrariFen.UI.UIButton buttonOrientationManual;
		public DrariFen.UI.UIButton buttonOrientationAuto;
		public DrariFen.UI.UIButton buttonSwitchView;

		public DrariFen.UI.UIButton buttonMove;
		public DrariFen.UI.UIButton buttonLogo;
		public DrariFen.UI.UIButton buttonBack;

		//==================================== Init ===============================================================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);
			buttonOrientationManual.onClick += ActionOrientationManual;
			buttonOrientationAuto.onClick += ActionOrientationAuto;
			buttonSwitchView.onClick += ActionSwitchView;
			buttonMove.onClick += ActionMove;
			buttonLogo.onClick += ActionAbout;
			buttonBack.onClick += ActionClose;
		}

		//==================================== Handle Input ===============================================================



		//--------------------------------- Actions --------------------------------------

		private void ActionOrientationManual() {
			ui.engine.SetDeviceOrientationOnNonVRMode(false);
		}

		private void ActionOrientationAuto() {
			ui.engine.SetDeviceOrientationOnNonVRMode(true);
		}

		private void ActionSwitchView() {
			ui.engine.SetScreenViewSelect();
		}

		private void ActionAbout() {
			ui.engine.SetScreenAbout();
		}

		private void ActionMove() {
			if (!ui.engine.view.addons.interactFirstPerson.isActiveAndEnabled) return;
			// Any nonzero target speed, forward or backward, counts as moving, so a click stops
			// it; a zero target starts forward motion.
			if (ui.engine.view.addons.interactFirstPerson.moveSpeedPercentTo != 0) {
				ui.engine.view.addons.interactFirstPerson.MoveStop();
			} else {
				ui.engine.view.addons.interactFirstPerson.MoveStart(forward: true);
			}
		}

		protected override void LateUpdate() {
			base.LateUpdate();
			buttonMove.gameObject.SetActive(ui.engine.view.addons.interactFirstPerson.isActiveAndEnabled);
			if (buttonMove.isActiveAndEnabled) {
				// Highlighted only at full forward speed (1); a backward or partial target leaves
				// it unselected.
				buttonMove.sel.v = ui.engine.view.addons.interactFirstPerson.moveSpeedPercentTo == 1f;
			}
			// The manual button is always hidden. The auto button shows while device orientation
			// is off, or while the non-VR help screen is current.
			buttonOrientationManual.gameObject.SetActive(false);
			buttonOrientationAuto.gameObject.SetActive(!ui.engine.useDeviceOrientationInNonVRMode || ui.screen == ui.screenHelpNonVR);
		}



	}

}
