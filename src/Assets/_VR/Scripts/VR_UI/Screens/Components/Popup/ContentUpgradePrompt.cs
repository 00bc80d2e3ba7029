/*
 * Holds an upgrade prompt popup page's purchase, restore and activation code buttons and its price
 * label; Init hides the restore button, so any code that shows it must run after Init.
 */
using UnityEngine;
using TMPro;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class ContentUpgradePrompt : PopupContent {

		//================ Inspector =================================

		public DrariFen.UI.UIButton buttonPurchase;
		public DrariFen.UI.UIButton buttonRestorePurchase;
		public DrariFen.UI.UIButton buttonActivationCode;
		public TextMeshProUGUI fieldPrice;
		
		//================= Init =============================================================

		public override void Init(VRUIScreen_Popup _popup) {
			base.Init(_popup);
			buttonRestorePurchase.gameObject.SetActive(false);
		}


	}
}
