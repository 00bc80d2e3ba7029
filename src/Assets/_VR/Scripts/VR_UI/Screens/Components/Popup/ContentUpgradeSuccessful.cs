/*
 * Holds the OK button for an upgrade success popup page; Init only passes the owning popup to the
 * PopupContent base.
 */
using UnityEngine;
using TMPro;

namespace DrariFen.VR.UI.Screens.Components.Popup {
	public class ContentUpgradeSuccessful : PopupContent {

		//================ Inspector =================================

		public DrariFen.UI.UIButton buttonOk;
		
		//================= Init =============================================================

		public override void Init(VRUIScreen_Popup _popup) {
			base.Init(_popup);
		}



	}
}
