/*
 * Switches Unity XR into and out of the "cardboard" device and reports the result through stored
 * callbacks. SetVREnabled finishes at once when VR is already on, the device is already loaded or
 * the device is unavailable; otherwise it requests the device load and marks a pending switch.
 * Frame must then be called every frame, and it succeeds once the device reports loaded or fails
 * after two seconds. The switching flag, start time and frame, and both callbacks are shared
 * between calls, and each call overwrites the callbacks. On Oculus both entry points log an error
 * and return without invoking any callback.
 */
using UnityEngine;
using System;
using UnityEngine.XR;
//----------------------------------------------------
// vr mode switching.
//----------------------------------------------------
namespace DrariFen.VR {
	public class VRModeSwitcher {
		public bool switching = false;
		public Action onSwitchComplete = null;
		public Action onVRNotAvailable = null;
		/// <summary>
		/// Time.time and frame count when the pending load was requested; both are -1 until the
		/// first request.
		/// </summary>
		public float switchingTime = -1;
		public int switchingFrame = -1;
		public bool forceVRUnavailable = false;
		
		public void SetVREnabled(Action _onSwitchComplete, Action _onVRNotAvailable) {
			if (VREngine.IsVRModeOculus()) {
				Debug.LogError("trying to turn on vr mode on oculus");
				return;
			}
			onSwitchComplete = _onSwitchComplete;
			onVRNotAvailable = _onVRNotAvailable;
			// When the device is unavailable, onVRNotAvailable is passed on as the completion
			// callback, so SetVRDisabled stores it in onSwitchComplete and calls it.
			if (Array.IndexOf(XRSettings.supportedDevices, "cardboard") == -1 || forceVRUnavailable) {
				Debug.Log("VRModeSwitcher -> Trying to Switch to VREnabled which is Not Available -> Going to SetVRDisabled");
				SetVRDisabled(onVRNotAvailable);
			} else if (XRSettings.enabled && !switching) {
				Debug.Log("VRModeSwitcher -> Trying to Switch to VREnabled which is already present");	
				if (XRSettings.enabled) InputTracking.disablePositionalTracking = true;
				if (onSwitchComplete != null) onSwitchComplete();
			} else if (!XRSettings.enabled && switching) {
				Debug.Log("VRModeSwitcher -> Trying to Switch to VREnabled which is already Switching");
			} else if (XRSettings.loadedDeviceName == "cardboard") {
				Debug.Log("VRModeSwitcher -> Starting to Switch to VREnabled - Device already loaded / switch immedite");	
				XRSettings.enabled = true;
				switching = false;
				if (XRSettings.enabled) InputTracking.disablePositionalTracking = true;
				if (onSwitchComplete != null) onSwitchComplete();
			} else {
				Debug.Log("VRModeSwitcher -> Starting to Switch to VREnabled - Device not loaded yet / pending switch");		
				// XR stays off while the device loads, and Frame completes the switch.
				XRSettings.enabled = false;
				switching = true;
				switchingTime = Time.time;
				switchingFrame = Time.frameCount;
				XRSettings.LoadDeviceByName("cardboard");
			}
		}
		
		public void SetVRDisabled(Action _onSwitchComplete) {
			if (VREngine.IsVRModeOculus()) {
				Debug.LogError("trying to turn off vr mode on oculus");
				return;
			}
			onSwitchComplete = _onSwitchComplete;
			XRSettings.enabled = false;
			switching = false;
			if (onSwitchComplete != null) onSwitchComplete();
		}
		
		public void Frame() {
			if (switching) {
				int frameOffset = Time.frameCount - switchingFrame;
				// Waits at least one frame after the request before checking. Example: requested
				// at time 5.0; at time 6.0 with the device not loaded nothing happens, and at time
				// 7.1 the duration of 2.1 exceeds 2, so the switch fails and onVRNotAvailable
				// runs.
				if (frameOffset >= 1) {
					float duration = Time.time - switchingTime;
					bool durationError = (duration > 2.0f);
					if (XRSettings.loadedDeviceName == "cardboard" && !forceVRUnavailable) {
						Debug.Log("VRModeSwitcher -> Successful Finalize Switch to VREnabled");
						switching = false;
						XRSettings.enabled = true;
						if (XRSettings.enabled) InputTracking.disablePositionalTracking = true;
						if (onSwitchComplete != null) onSwitchComplete();
					} else if (durationError) {
						Debug.Log("VRModeSwitcher -> Duration Error Finalize Switch to VREnabled");
						switching = false;
						XRSettings.enabled = false;
						if (onVRNotAvailable != null) onVRNotAvailable();
					}
					if (!switching) {
						Debug.Log("VRModeSwitcher -> Switch Completed :: XREnabled[" + XRSettings.enabled + "] LoadedDevice[" + XRSettings.loadedDeviceName + "]  Time[" + duration + "] Frames[" + frameOffset + "]");
					}
				}
			}
		}
	}
}
