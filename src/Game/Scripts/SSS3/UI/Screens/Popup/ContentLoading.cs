/*
 * Popup content with no behavior of its own beyond what it inherits from PopupContent.
 */
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class ContentLoading : PopupContent {

	}
}
