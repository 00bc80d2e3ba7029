/*
 * Turns presses on a left and a right button into onLeft and onRight calls, repeating them while a
 * button is held. A press registers Up on that button's down value, so the release fires one last
 * call and ends the hold, while Update fires the repeats in between.
 */
using System;
using TMPro;
using UnityEngine;

public class TechUI_ValueArrow : MonoBehaviour {
	public float autoIncrementSpeed = 0.2f;
	float timeToAutoIncrementStart = 0.5f;
	float lastTime = -1;
	bool autoIncrementStarted;
    public UI_Stats_Element ButtonLeft;
    public UI_Stats_Element ButtonRight;
    public TextMeshProUGUI T_Value;

    public event Action onLeft;
    public event Action onRight;
    UI_Stats_Element buttonDown;
    void Awake() {
        ButtonLeft.stats.down.change += () => { if(ButtonLeft.stats.down.v) { DownStart(ButtonLeft); } };
        ButtonRight.stats.down.change += () => { if(ButtonRight.stats.down.v) { DownStart(ButtonRight); } };
    }
	public void SetText(string text) {
		T_Value.text = text;
	}
	private void TriggerDownButton() {
		if(buttonDown == ButtonLeft) {
			if(onLeft != null) { onLeft(); }
		} else if(buttonDown == ButtonRight) {
			if(onRight != null) { onRight(); }
		}
	}
	private void DownStart(UI_Stats_Element _buttonDown) {
		DownStop();
		lastTime = Time.time;
		autoIncrementStarted = false;
		buttonDown = _buttonDown;
		buttonDown.stats.sel.v = true;
		// Up is added while this same change event is being raised, and the current raise does not
		// call it, so Up first runs on release.
		buttonDown.stats.down.change += Up;
	}
    void Up() {
		TriggerDownButton();
		DownStop();
    }
	private void DownStop() {
		if(buttonDown != null) {
			buttonDown.stats.down.change -= Up;
			buttonDown.stats.sel.v = false;
		}
		buttonDown = null;
	}
	void Update() {
		if(buttonDown != null && autoIncrementSpeed > 0) {
			UpdateButtonDown();
		}
	}

	private void UpdateButtonDown() {
		if(!autoIncrementStarted) {
			// With the 0.5 second delay and an autoIncrementSpeed of 0.2, a one-second hold fires
			// at about 0.5, 0.7 and 0.9 seconds, plus once on release.
			if(Time.time >= lastTime + timeToAutoIncrementStart) {
				lastTime = Time.time;
				autoIncrementStarted = true;
				TriggerDownButton();
			}
		} else
		{
			if(Time.time >= lastTime + autoIncrementSpeed) {
				lastTime = Time.time;
				TriggerDownButton();
			}
		}
	}
}
