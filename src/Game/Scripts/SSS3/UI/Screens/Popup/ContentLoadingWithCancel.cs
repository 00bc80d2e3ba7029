/*
 * Loading popup content exposing a cancel button that callers such as the language list wire up
 * and unhook.
 */
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class ContentLoadingWithCancel : PopupContent {
		public UIButton buttonCancel;
	}
}
