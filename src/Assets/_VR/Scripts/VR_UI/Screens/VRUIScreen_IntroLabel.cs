/*
 * Label screen that switches between a tap hint and a VR-button hint by XRSettings.enabled, and
 * closes itself shortly after opening.
 */
using UnityEngine;
using TMPro;
using UnityEngine.XR;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_IntroLabel : VRUIScreen {

		//=================================== Intro Content ==============
		
		private float timeOpen;
		public TextMeshProUGUI fieldTapScreenToStart, fieldClickVRButtonToStart;

		//===================================== Update ===========================================================

		public override void TweenOpen() {
			timeOpen = Time.time;
			base.TweenOpen();
		}

		protected override void LateUpdate() {
			fieldTapScreenToStart.gameObject.SetActive(!XRSettings.enabled);
			fieldClickVRButtonToStart.gameObject.SetActive(XRSettings.enabled);
			// The count starts in TweenOpen; for example, a screen opened at 10 s closes on the
			// first frame after 14 s while it is fully opened.
			if (finalStatus == FinalStatus.Opened && Time.time > timeOpen + 4)  TweenClose();
			base.LateUpdate();
		}

	}

}
