/*
 * Keeps the UI control passed to Init. In every LateUpdate it sets the upgrade, restore and
 * activation-code buttons active from three flags that are all false, so all three stay hidden
 * each frame. The price text is not touched here.
 */
using DrariFen.UI;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.MainMenu
{
    public class ContentUpgrade : MonoBehaviour
    {
	    SSS3UIControl ui;

		public UIButton buttonUpgrade;
		public UIButton buttonRestorePurchase;
		public TextMeshProUGUI buttonUnlockPriceText;
		public UIButton buttonActivationCode;
        
		public void Init(SSS3UIControl _ui)
		{
			ui = _ui;
		}

        void LateUpdate()
        {
	        bool selUpgrade = false, selRestore = false, selActivation = false;

	        buttonUpgrade.gameObject.SetActive(selUpgrade);
	        buttonRestorePurchase.gameObject.SetActive(selRestore);
	        buttonActivationCode.gameObject.SetActive(selActivation);
        }
    }
}
