/*
 * Popup page showing a text message with an optional OK button; SetMessage decides whether OK
 * appears, while SetMessageWithActionOnClose always shows it and stores a one-shot callback.
 */
using System;
using UnityEngine;
using TMPro;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentMessage : PopupContent {

		//================ Inspector =================================

		public TextMeshProUGUI field;
		public DrariFen.UI.UIButton buttonOk;
		[NonSerialized] public bool closeable = true;
		private Action actionOnClose;
		
		//================= Init =============================================================

		public override void Init(VRUIScreen_Popup _popup) {
			base.Init(_popup);
			buttonOk.onClick += ActionButtonOk;
		}

		public void SetMessage(string _message, bool _closeable) {
			field.text = _message;
			closeable = _closeable;
			actionOnClose = null;
			buttonOk.gameObject.SetActive(closeable);
		}

		public void SetMessageWithActionOnClose(string _message, Action _action) {
			field.text = _message;
			closeable = false;
			actionOnClose = _action;
			buttonOk.gameObject.SetActive(true);
		}

		public void ActionButtonOk() {
			// The callback is taken and cleared before closing, so it runs at most once per
			// SetMessageWithActionOnClose call, and it runs only after ActionClose.
			var lActionOnClose = actionOnClose; 
			actionOnClose = null;
			popup.ActionClose();
			if (lActionOnClose != null) lActionOnClose();
		}

	}
}
