/*
 * Yes/no popup content: each button runs its own optional callback first and then closes the popup
 * through ClosePopupAction.
 */
using UnityEngine;
using System;

public class ControlUI_Popup_CntDisableDeviceOrientation : MonoBehaviour {
	public ControlUI_Popup_Button buttonYes;
	public ControlUI_Popup_Button buttonNo;

	public Action onButtonYes;
	public Action onButtonNo;
	public Action ClosePopupAction;

	//-------------------------------
	void Awake () {
		buttonYes.onClick = OnButtonYes;
		buttonNo.onClick = OnButtonNo;
	}

	void OnButtonYes(){
		if (onButtonYes != null) {
			onButtonYes ();
		}

		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
	}

	void OnButtonNo(){
		if (onButtonNo != null) {
			onButtonNo ();
		}

		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
	}
}
