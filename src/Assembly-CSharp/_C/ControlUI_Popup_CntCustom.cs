/*
 * Builds free-form popup content: a text line plus buttons placed in a horizontal or a vertical
 * group. Buttons are recycled between shows: ClearButtons moves every active button into
 * buttonsPool, and AddButton takes from that pool before instantiating the prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class ControlUI_Popup_CntCustom : MonoBehaviour {
	public TextMeshProUGUI text;
	public ControlUI_Popup_Button buttonPrefab;
	public HorizontalLayoutGroup buttonsHGroup;
	public VerticalLayoutGroup buttonsVGroup;

	public List<ControlUI_Popup_Button> buttonsPool = new List<ControlUI_Popup_Button>();
	public List<ControlUI_Popup_Button> buttons = new List<ControlUI_Popup_Button>();

	public List<Action> buttonActions = new List<Action>();

	//-------------------------------
	void OnDisable(){
		Clear ();
	}

	public void Clear(){
		text.text = "";
		ClearButtons ();
	}

	public void ClearButtons(){
		buttonsHGroup.gameObject.SetActive (false);
		buttonsVGroup.gameObject.SetActive (false);

		// Handlers are nulled so a recycled button cannot fire the previous popup's action;
		// clearing two shown buttons leaves buttons empty and adds two entries to buttonsPool.
		for (int i = 0; i < buttons.Count; i++) {
			buttons [i].gameObject.SetActive (false);
			buttons [i].onClick = null;
			buttonsPool.Add (buttons [i]);
		}
		buttons.Clear ();
	}

	ControlUI_Popup_Button AddButton(){
		ControlUI_Popup_Button b = null;
		if (buttonsPool.Count > 0) {
			// Reuses the oldest pooled button; it may still be parented to the other group, which
			// AddButtonH or AddButtonV corrects.
			b = buttonsPool [0];
			buttonsPool.RemoveAt (0);
		} else {
			b = Instantiate(buttonPrefab);
			if(b == null){
				b = Instantiate(buttonPrefab);
			}
		}
		b.gameObject.SetActive (true);
		buttons.Add (b);
		return b;
	}

	public ControlUI_Popup_Button AddButtonH(){
		buttonsHGroup.gameObject.SetActive (true);
		ControlUI_Popup_Button b = AddButton ();
		// With worldPositionStays false the button keeps its local values, so the layout group
		// places it like a freshly created child.
		b.transform.SetParent (buttonsHGroup.transform, false);
		return b;
	}

	public ControlUI_Popup_Button AddButtonV(){
		buttonsVGroup.gameObject.SetActive (true);
		ControlUI_Popup_Button b = AddButton ();
		b.transform.SetParent (buttonsVGroup.transform, false);
		return b;
	}
}
