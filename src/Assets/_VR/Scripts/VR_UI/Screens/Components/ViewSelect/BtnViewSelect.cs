/*
 * Decides once, in Awake, how a view selection button looks. It shows the locked group when the
 * app condition fails, the not-loaded group when any listed bundle is unavailable, and otherwise
 * the unlocked group. It also enables the UIButton only in that unlocked case. Later unlock or
 * bundle changes are not picked up here.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens.Components.ViewSelect {
	public class BtnViewSelect : MonoBehaviour {

		//==================== Inspector =================================

		public bool isCommercial = true, isAvailableOnAlpha = true;
		public SolarBundleExternal[] isAvailableWithBundles;
		public GameObject[] contentLocked, contentUnlocked, contentNotLoaded;

		//=================================================================

		public void Awake() {

			//Is locked

			var isUnlocked = !isCommercial || com.kleberswf.lib.core.Singleton<UnlockMobileVR>.Instance.status.unlocked;
			var isAlphaUnlocked = !isCommercial || com.kleberswf.lib.core.Singleton<UnlockMobileVR>.Instance.status.alphaVersion;
			// Example: a commercial button that is not unlocked but has the alpha flag set gives
			// true when isAvailableOnAlpha is set, and false when it is not.
			var isUnlockedAppCondition = (isUnlocked ? true : (isAvailableOnAlpha ? isAlphaUnlocked : false));

			//Is not loaded

			var isNotLoaded = false;
			if (isAvailableWithBundles != null) {
				foreach (var bundle in isAvailableWithBundles) {
					if (!bundle.IsAvailable()) {
						isNotLoaded = true;
						break;
					}
				}
			}

			//locked content

			if (contentLocked != null) {
				foreach (var gameObject in contentLocked) {
					gameObject.SetActive(!isUnlockedAppCondition);
				}
			}

			//unlocked content

			if (contentUnlocked != null) {
				foreach (var gameObject in contentUnlocked) {
					gameObject.SetActive(isUnlockedAppCondition && !isNotLoaded);
				}
			}

			//not loaded content

			if (contentNotLoaded != null) {
				foreach (var gameObject in contentNotLoaded) {
					gameObject.SetActive(isUnlockedAppCondition && isNotLoaded);
				}
			}

			//Disable button

			var button = GetComponent<DrariFen.UI.UIButton>();
			// Clickable only in the same case that shows contentUnlocked.
			if (button != null) button.enabled = !isNotLoaded && isUnlockedAppCondition;

		}

		

	}
}
