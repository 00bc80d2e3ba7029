/*
 * Handles the two choices of the post-purchase quality popup. Both turn off automatic texture
 * quality, select the maximum type and close the popup. The first also calls SetQuality(2) after
 * closing.
 */
using UnityEngine;
using System;

public class ControlUI_Popup_CntAfterQualityPurchase : MonoBehaviour {
	public ControlUI_Popup_Button buttonSetBoth;
	public ControlUI_Popup_Button buttonSetMaps;

	public Action ClosePopupAction;

	//-------------------------------
	void Awake () {
		// Assignment replaces any handler the buttons had, so these are the only actions they run.
		buttonSetBoth.onClick = OnButtonSetBoth;
		buttonSetMaps.onClick = OnButtonSetMaps;
	}

	void OnButtonSetBoth(){
		com.kleberswf.lib.core.Singleton<TextureQuality>.Instance.auto.v = false;
		com.kleberswf.lib.core.Singleton<TextureQuality>.Instance.type.v = TextureQuality.Type.Max;
		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
		ControlSSS3.A.SetQuality (2);
	}

	void OnButtonSetMaps(){
		com.kleberswf.lib.core.Singleton<TextureQuality>.Instance.auto.v = false;
		com.kleberswf.lib.core.Singleton<TextureQuality>.Instance.type.v = TextureQuality.Type.Max;
		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
	}

	void OnButtonSetNone(){
		if (ClosePopupAction != null) {
			ClosePopupAction ();
		}
	}
}
