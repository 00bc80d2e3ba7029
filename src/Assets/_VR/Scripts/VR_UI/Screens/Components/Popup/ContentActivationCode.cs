/*
 * Holds the inspector references for an activation-code popup page: four alternative sub-panels,
 * the code input field with two private colour pairs, and the buttons of each sub-panel. Init only
 * forwards to the PopupContent base, so no click handlers are wired in this class.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentActivationCode : PopupContent {

		//================ Inspector =================================

		public GameObject subcontentInput, subcontentConnecting, subcontentResultConnectionError, subcontentResultInvalidCode;
		private GameObject subcontent;

		public TMP_InputField subcontentInput_fieldCode;
		private Color inputFieldColorPlaceholder, inputFieldColorTransition;
		private Color inputFieldColorInvalidPlaceholder, inputFieldColorInvalidTransition;
		public DrariFen.UI.UIButton subcontentInput_buttonSubmit;
		public DrariFen.UI.UIButton subcontentInput_buttonBack;
		public DrariFen.UI.UIButton subcontentInput_buttonScanQRCode;
		public DrariFen.UI.UIButton subcontentResultConnectionError_buttonTryAgain;
		public DrariFen.UI.UIButton subcontentResultConnectionError_buttonBack;
		public DrariFen.UI.UIButton subcontentResultInvalidCode_buttonOk;
		
		//================= Init =============================================================

		public override void Init(VRUIScreen_Popup _popup) {
			// The base receives the owning popup, which VRUIScreen_Popup.Init passes once to each
			// content panel.
			base.Init(_popup);
		}


	}
}
