/*
 * Popup page asking to leave the app: the exit button calls Application.Quit and the cancel button
 * closes the owning popup.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentExitApp : PopupContent {


		//================ Inspector =================================

		public DrariFen.UI.UIButton buttonExit;
		public DrariFen.UI.UIButton buttonCancel;

		private void Awake() {
			buttonExit.onClick += ExitAction;
			buttonCancel.onClick += popup.ActionClose;
		}

		private void ExitAction() {
			Application.Quit();
			
		}

	}
}
