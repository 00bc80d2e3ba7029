using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.VR.UI.Screens {

	/// <summary>
	/// Screen for User Select Mode:
	/// 	Non-VR Mode or VR Mode
	/// </summary>

	public class VRUIScreen_SelectMode : VRUIScreen {

		//================ Screen content ===================================

		//Buttons
		public DrariFen.UI.UIButton buttonVRMode;
		public DrariFen.UI.UIButton buttonNonVRMode;
		public DrariFen.UI.UIButton buttonAboutApp_BeforeUpgrade;
		public DrariFen.UI.UIButton buttonAboutApp_AfterUpgrade;
		public DrariFen.UI.UIButton buttonUpgrade;
		public DrariFen.UI.UIButton buttonRunDebugConsole;

		//Texts and images
		public TextMeshProUGUI fieldUpgraded;
		public Sprite spriteLogoPrileVioVR, spriteLogoPlanetOrbiterVR;
		public Image imageLogo;
		
		//==================================== Init ===============================================================

		public override void Init(VRUIControl _ui) {
			// Only the base screen setup runs. No button handlers are bound in this class.
			base.Init(_ui);

		}



	}

}
