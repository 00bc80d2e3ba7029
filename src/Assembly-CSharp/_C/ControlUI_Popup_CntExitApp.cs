/*
 * Exit confirmation content: Cancel only closes the popup, while Yes closes it and then asks the
 * application to quit.
 */
using UnityEngine;
using System;

public class ControlUI_Popup_CntExitApp : MonoBehaviour {
	public ControlUI_Popup_Button buttonYes;
	public ControlUI_Popup_Button buttonCancel;

	public Action ClosePopupAction;

	//-------------------------------
	void Awake () {
		buttonYes.onClick = OnButtonYes;
		buttonCancel.onClick = OnButtonCancel;
	}

	void OnButtonYes(){
		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
		Application.Quit ();
	}

	void OnButtonCancel(){
		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
	}
}
