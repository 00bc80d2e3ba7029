/*
 * Message popup content with an OK button. SetMessage shows the text and hides OK when the message
 * is not closeable. SetMessageWithActionOnClose always shows OK and stores a callback that
 * ActionButtonOk runs after closing the popup.
 */
using UnityEngine;
using TMPro;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class ContentMessage : PopupContent {
		public TextMeshProUGUI field;
		public UIButton buttonOk;
		[System.NonSerialized]
		public bool closeable = true;
		System.Action actionOnClose = null;
		void Awake() {
			buttonOk.onClick += ActionButtonOk;
		}
		public void SetMessage(string _message, bool _closeable) {
			field.text = _message;
			closeable = _closeable;
			// A plain message drops any callback left by an earlier SetMessageWithActionOnClose.
			actionOnClose = null;
			buttonOk.gameObject.SetActive(closeable);
		}
		public void SetMessageWithActionOnClose(string _message, System.Action _action) {
			field.text = _message;
			closeable = false;
			actionOnClose = _action;
			buttonOk.gameObject.SetActive(true);
		}
		public void ActionButtonOk() {
			// The callback is taken and cleared before closing, so it runs at most once, even if
			// it shows another message on this popup.
			System.Action actionOnCloseTmp = actionOnClose;
			actionOnClose = null;
			actionClose();
			if (actionOnCloseTmp != null) actionOnCloseTmp();
		}

	}
}
