/*
 * Base for popup content. It holds a type, a background opacity and a back-on-background-click
 * flag, and Init stores the owning popup for subclasses.
 */
using UnityEngine;

namespace DrariFen.VR.UI.Screens.Components.Popup {

	public class PopupContent : MonoBehaviour {

		public VRUIScreen_Popup.PopupType type;
		public float backgroundOpacity;
		public bool enableBackOnBackgroundClick;

		protected VRUIScreen_Popup popup;

		public virtual void Init(VRUIScreen_Popup _popup) {

			popup = _popup;
		}
	}
}
