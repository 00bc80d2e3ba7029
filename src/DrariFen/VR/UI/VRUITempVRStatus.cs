/*
 * Debug status panel. Two buttons toggle engine flags that force VR mode or device orientation to
 * be reported unavailable. LateUpdate reflects those flags as button selection and writes XR and
 * sensor support text every frame.
 */
using UnityEngine;
using TMPro;
using UnityEngine.XR;

namespace DrariFen.VR.UI {

	public class VRUITempVRStatus : MonoBehaviour {

		//-------------- Inspector -----------------------------

		public DrariFen.UI.UIButton buttonForceVRModeUnavailable;
		public DrariFen.UI.UIButton buttonForceDeviceOrientationUnavailable;
		public TextMeshProUGUI fieldStatus;

		//-----------------------------------------------

		public VREngine engine;

		//====================== Init =======================================================================

		public void Init(VREngine _engine) {
			engine = _engine;
			buttonForceVRModeUnavailable.onClick += SwitchForceVRUnavailable;
			buttonForceDeviceOrientationUnavailable.onClick += SwitchForceDeviceOrientationUnavailable;
		}

		private void SwitchForceVRUnavailable() {
			engine.vrSwitcher.forceVRUnavailable = !engine.vrSwitcher.forceVRUnavailable;
		}

		private void SwitchForceDeviceOrientationUnavailable() {
			engine.forceDeviceOrientationUnavailable = !engine.forceDeviceOrientationUnavailable;
			// Forcing orientation unavailable also switches non-VR device orientation off;
			// clearing the flag does not switch it back on.
			if (engine.forceDeviceOrientationUnavailable) engine.SetDeviceOrientationOnNonVRMode(false);
		}


		//====================== Update =======================================================================

		public void LateUpdate() {
			UpdateText();
		}

		private void UpdateText() {
			// engine is null until Init or the inspector sets it, and until then nothing is
			// updated.
			if (engine == null) return;
			buttonForceVRModeUnavailable.sel.v = engine.vrSwitcher.forceVRUnavailable;
			buttonForceDeviceOrientationUnavailable.sel.v = engine.forceDeviceOrientationUnavailable;
			string loadedDevices = "";
			// Joins device names with |, with no separator before the first, so names A and B give
			// A|B.
			foreach (string item in XRSettings.supportedDevices) loadedDevices += (!string.IsNullOrEmpty(loadedDevices) ? "|" : "") + item;
			fieldStatus.text =
				"XR Enabled: " + XRSettings.enabled + "\n" +
				"XR Supported Devices: " + loadedDevices + "\n" +
				"XR Loaded Device: " + XRSettings.loadedDeviceName + "\n" +
				"Supports: " +
					"Gyro[" + SystemInfo.supportsGyroscope + "] " +
					"Accelerometer[" + SystemInfo.supportsAccelerometer + "]";

		}



	}

}
