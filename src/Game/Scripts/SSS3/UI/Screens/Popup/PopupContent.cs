/*
 * Base for popup contents. Init stores the owning popup and the callback that subclasses call to
 * close it, and both stay null until Init runs.
 */
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class PopupContent : MonoBehaviour {
		protected SSS3UIScreen_Popup popup;
		protected System.Action actionClose;
		public virtual void Init(SSS3UIScreen_Popup _popup, System.Action _actionClose) {
			popup = _popup;
			actionClose = _actionClose;
		}
	}
}
