/*
 * Content for a loading popup whose only button runs the cancel callback and then closes the
 * popup.
 */
using UnityEngine;
using System;

public class ControlUI_Popup_CntLoadingWithCancel : MonoBehaviour {
	public ControlUI_Popup_Button buttonCancel;

	public Action ButtonCancelAction;
	public Action ClosePopupAction;

	//-------------------------------
	void Awake () {
		buttonCancel.onClick = OnButtonCancel;
	}

	void OnButtonCancel(){
		if (ButtonCancelAction != null) {
			ButtonCancelAction ();
		}
		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
	}
}
