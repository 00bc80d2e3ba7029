/*
 * Popup page with a confirm button that runs a caller-supplied callback and a close button bound
 * to the owning popup's ActionClose.
 */
using System;
using UnityEngine;
using TMPro;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentDisableDeviceOrientation : PopupContent {


		//================ Inspector =================================

		public DrariFen.UI.UIButton buttonConfirm;
		public DrariFen.UI.UIButton buttonClose;

		private Action onConfirm;

		//========================= Init =============================

		private void Awake() {
			buttonConfirm.onClick += ConfirmAction;
			// The popup field from PopupContent is read when Awake runs, so it must already hold
			// the owning popup by then, or binding ActionClose fails.
			buttonClose.onClick += popup.ActionClose;
		}

		public void SetButtonAction(Action _onConfirm) {
			onConfirm = _onConfirm;
		}

		//========================= Handle Input =============================

		private void ConfirmAction() {
			if (onConfirm != null) onConfirm();
		}

	}
}
