/*
 * Popup page with one confirm button that runs a callback supplied through SetButtonAction; each
 * call replaces the stored callback, and a click with none stored does nothing.
 */
using System;
using UnityEngine;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentVRModeNotAvailable : PopupContent {


		//================ Inspector =================================

		public DrariFen.UI.UIButton buttonConfirm;

		private Action onConfirm;

		//========================= Init =============================

		private void Awake() {
			buttonConfirm.onClick += ConfirmAction;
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
