/*
 * VR pointer menu with forward and backward move toggles and a button that opens view selection.
 * Each move button either starts motion in its direction or stops it. LateUpdate keeps the
 * buttons' hit-testing, enabled state and start or stop icons in step with the first-person
 * interaction every frame.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_VRPointerMenu : VRUIScreen {

		//===================================== Screen content ==============

		public VRUIButton buttonMoveForward;
		public VRUIButton buttonMoveBackward;
		public VRUIButton buttonOpenViewSelectMenu;

		public GameObject iconMoveForward;
		public GameObject iconMoveForwardStop;
		public GameObject iconMoveBackward;
		public GameObject iconMoveBackwardStop;

		//===================================== Init ======================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);
			buttonMoveForward.onClick += ActionMoveForward;
			buttonMoveBackward.onClick += ActionMoveBackward;
			buttonOpenViewSelectMenu.onClick += ui.engine.SetScreenViewSelect;
		}

		//===================================== Handle Input =====================================================

		private void ActionMoveForward() {
			// A target speed of 1 means full forward, so a click there stops; from 0, -1 or any
			// partial value, a click starts forward motion.
			if (ui.engine.view.addons.interactFirstPerson.moveSpeedPercentTo != 1f) {
				ui.engine.view.addons.interactFirstPerson.MoveStart(forward: true);
			} else {
				ui.engine.view.addons.interactFirstPerson.MoveStop();
			}
		}

		private void ActionMoveBackward() {
			// Mirror of forward: -1 is full backward, so a click stops motion only at -1.
			if (ui.engine.view.addons.interactFirstPerson.moveSpeedPercentTo != -1f) {
				ui.engine.view.addons.interactFirstPerson.MoveStart(forward: false);
			} else {
				ui.engine.view.addons.interactFirstPerson.MoveStop();
			}
		}

		protected override void LateUpdate() {
			base.LateUpdate();

			var interactive = ui.engine.view.addons.interactFirstPerson.isActiveAndEnabled;

			// Clearing raycastTarget on the Image stops the pointer from hitting the buttons while
			// first-person interaction is inactive.
			buttonMoveForward.GetComponent<UnityEngine.UI.Image>().raycastTarget = interactive;
			buttonMoveBackward.GetComponent<UnityEngine.UI.Image>().raycastTarget = interactive;
			buttonMoveForward.enabled = interactive;
			buttonMoveBackward.enabled = interactive;

			if (interactive) {
				var moveForwardOn = ui.engine.view.addons.interactFirstPerson.moveSpeedPercentTo == 1f;
				var moveBackwardOn = ui.engine.view.addons.interactFirstPerson.moveSpeedPercentTo == -1f;
				iconMoveForward.gameObject.SetActive(!moveForwardOn);
				iconMoveForwardStop.gameObject.SetActive(moveForwardOn);
				iconMoveBackward.gameObject.SetActive(!moveBackwardOn);
				iconMoveBackwardStop.gameObject.SetActive(moveBackwardOn);

			} else {
				// Clears the hover flag and hides all four icons, so nothing looks active while
				// movement is unavailable.
				buttonMoveForward.over.v = false;
				buttonMoveBackward.over.v = false;
				iconMoveForward.gameObject.SetActive(false);
				iconMoveForwardStop.gameObject.SetActive(false);
				iconMoveBackward.gameObject.SetActive(false);
				iconMoveBackwardStop.gameObject.SetActive(false);

			}

		}

	}

}
