/*
 * Wraps a click element as a button with a settable label and one replaceable click handler.
 */
using UnityEngine;
using System;
using TMPro;

[RequireComponent (typeof(UI_Stats_Element))]
public class ControlUI_Popup_Button : MonoBehaviour {
	private UI_Stats_Element _statsElement;
	public TextMeshProUGUI _text;

	/// <summary>
	/// Looked up lazily on first use; RequireComponent ensures the component exists on this object.
	/// </summary>
	public UI_Stats_Element statsElement{
		get{
			if (_statsElement == null) {
				_statsElement = GetComponent<UI_Stats_Element> ();
			}
			return _statsElement;
		}
	}
	public TextMeshProUGUI text{
		get{
			if (_text == null) {
				// Falls back to the first TextMeshProUGUI on this object or its children when none
				// was assigned.
				_text = GetComponentInChildren<TextMeshProUGUI> ();
			}
			return _text;
		}
	}

	public Action onClick;

	//-------------------------------------------
	void Awake () {
		// Subscribes once; ButtonAction reads onClick at click time, so later Set calls change the
		// handler without resubscribing.
		statsElement.onClick += ButtonAction;
	}

	void ButtonAction(){
		if (onClick != null) {
			onClick ();
		}
	}

	public void Set(string _text, Action _onClick){
		text.text = _text;
		onClick = _onClick;
	}
}
