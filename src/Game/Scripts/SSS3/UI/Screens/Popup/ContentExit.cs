/*
 * Confirmation popup for leaving the application: yes closes the popup and then calls
 * Application.Quit, while cancel only closes it.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class ContentExitApplication : PopupContent {
		public UIButton buttonYes;
		public UIButton buttonCancel;
		void Awake() {
			buttonYes.onClick += ActionButtonYes;
			buttonCancel.onClick += ActionButtonCancel;
		}
		void ActionButtonYes() {
			actionClose();
			Application.Quit();
		}
		void ActionButtonCancel() {
			actionClose();
		}


	}
}
