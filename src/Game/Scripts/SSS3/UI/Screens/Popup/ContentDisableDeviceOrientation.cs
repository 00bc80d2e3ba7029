/*
 * Popup content whose yes and no buttons both only close the popup. The handlers are hooked in
 * Init, after the base has stored the close action they call.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class ContentDisableDeviceOrientation : PopupContent {
		public UIButton buttonYes;
		public UIButton buttonNo;
		public override void Init(SSS3UIScreen_Popup _popup, System.Action _actionClose) {
			base.Init(_popup, _actionClose);
			buttonYes.onClick += ActionButtonYes;
			buttonNo.onClick += ActionButtonNo;
		}
		void ActionButtonYes() {
			actionClose();
		}
		void ActionButtonNo() {
			actionClose();
		}

	}
}
