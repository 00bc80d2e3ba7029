/*
 * Holds a debug console popup page's input field and text output; Init only hands the owning popup
 * to the PopupContent base.
 */
using UnityEngine;
using TMPro;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentDebugConsole : PopupContent {

		//================ Inspector =================================

		public TMP_InputField inputField;
		public TextMeshProUGUI fieldText;
		
		//================= Init =============================================================

		public override void Init(VRUIScreen_Popup _popup) {
			base.Init(_popup);
		}


	}
}
