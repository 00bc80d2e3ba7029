/*
 * Popup content with Retry and Close buttons, wired once in Awake to callbacks that
 * SetButtonActions supplies later. A click with no callback set does nothing.
 */
using DrariFen.UI;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentVRModeSettingError : PopupContent {
		public UIButton buttonRetry;
		public UIButton buttonClose;

		private System.Action onRetry;
		private System.Action onClose;

		private void Awake() {

			buttonRetry.onClick += RetryAction;
			buttonClose.onClick += CloseAction;
		}

		public void SetButtonActions(System.Action _onRetry, System.Action _onClose) {

			// Replaces any earlier callbacks, and passing null disables that button's action.
			onRetry = _onRetry;
			onClose = _onClose;
		}

		private void RetryAction() {

			if (onRetry != null) onRetry();
		}

		private void CloseAction() {

			if (onClose != null) onClose();
		}
	}
}
