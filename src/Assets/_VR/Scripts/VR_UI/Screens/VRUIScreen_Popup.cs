/*
 * Single popup screen that hosts every popup content panel. Init collects the nine panels into a
 * list and initialises each with this popup. SetType shows only the panels whose type matches and
 * copies that panel's background opacity and back-on-click flag onto the screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DrariFen.VR.UI.Screens.Components.Popup;

namespace DrariFen.VR.UI.Screens {

	public class VRUIScreen_Popup : VRUIScreen {

		//============================ Inspector =================================

		public ContentVRModeNotAvailable contentVRModeNotAvailable;
		public ContentDeviceOrientationNotAvailable contentDeviceOrientationNotAvailable;
		public ContentExitApp contentExitApp;
		public ContentDisableDeviceOrientation contentDisableDeviceOrientation;
		public ContentUpgradePrompt contentUpgradePrompt;
		public ContentActivationCode contentActivationCode;
		public ContentUpgradeSuccessful contentUpgradeSuccessful;
		public ContentDebugConsole contentDebugConsole;
		public ContentMessage contentMessage;
		private List<PopupContent> contents;

		//----------------------------------

		private PopupType type;
		public enum PopupType { None = 0, VRModeNotAvailable, DeviceOrientationNotAvailable, ExitApp, DisableDeviceOrientation, UpgradePrompt, ActivationCode, UpgradeSuccessful, DebugConsole, Message }

		//================ Init ===========================================

		public override void Init(VRUIControl _ui) {
			base.Init(_ui);

			contents = new List<PopupContent>() { 
				contentVRModeNotAvailable, 
				contentDeviceOrientationNotAvailable, 
				contentExitApp, 
				contentDisableDeviceOrientation,
				contentUpgradePrompt,
				contentActivationCode,
				contentUpgradeSuccessful,
				contentDebugConsole,
				contentMessage
			};

			// Every panel must be assigned in the inspector, because a missing one fails here.
			foreach (var item in contents) item.Init(this);

		}

		//================ Popup Type ==================================

		public void SetType(PopupType _type) {
			// A repeated call with the current type does nothing, so the background settings are
			// not reset.
			if (type == _type) return;
			type = _type;
			// These defaults stay when no panel matches: a type that no panel has hides all
			// panels, sets zero opacity and allows back on background click.
			backgroundOpacity = 0;
			enableBackOnBackgroundClick = true;
			foreach (var content in contents) {
				content.gameObject.SetActive(content.type == type);
				if (content.type == type) {
					backgroundOpacity = content.backgroundOpacity;
					enableBackOnBackgroundClick = content.enableBackOnBackgroundClick;
				}
			}
		}

	}
}
