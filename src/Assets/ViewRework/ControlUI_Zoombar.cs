/*
 * Keeps a 0 to 1 zoom value in step with a slider, a topic list and two end buttons. A value
 * change moves the slider unless the user is holding it, and it always refreshes the topic
 * highlight. The freeze flag stops the slider's own change callback from writing the value back
 * while code moves the slider. Each button raises its external event when one is subscribed, and
 * otherwise snaps the value to 0 or 1. Tween updates are clamped so they don't fight the user.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControlUI_Zoombar : MonoBehaviour {
	public ControlUI_Zoombar_Slider sliderControl;
	public UI_Stats_Element         button0;
	public UI_Stats_Element         button1;

	public ControlUI_Zoombar_TopicList topics;

	public ActionValue<float> value = new ActionValue<float>(0);
	bool freeze;

	public event System.Action onClickButton0;
	public event System.Action onClickButton1;

	void Awake () {
		sliderControl.slider.onValueChanged.AddListener(OnValueChangeFromSlider);
		sliderControl.drag.change += OnDragChange;

		value.change += OnValueChangeFromValue;
		value.change += OnValueChange;

		button0.onClick += OnClickButton0;
		button1.onClick += OnClickButton1;
	}

	/// <summary>
	/// Clamps the value into the range between the current and final tween zoom, whichever way the
	/// tween runs. For example, with zoomAct 0.8 and zoomFinal 0.2, a value of 0.5 stays and 0.9
	/// becomes 0.8.
	/// </summary>
	public void SetValueFromZoomTween (float zoomAct, float zoomFinal) {
		//Ignore tween's movement when mouse is over (and since tween direction is opposite we can check greater or smaller than)
		if (zoomFinal == zoomAct) {
			value.v = zoomAct;
		} else {
			float inc = zoomFinal - zoomAct;
			if (inc < 0) { //zoom smaller
				if (value.v < zoomFinal) {
					value.v = zoomFinal;
				} else if (value.v > zoomAct){
					value.v = zoomAct;
				}
			} else if (inc > 0){ //zoom bigger
				if (value.v > zoomFinal) {
					value.v = zoomFinal;
				} else if (value.v < zoomAct) {
					value.v = zoomAct;
				}
			}
		}
	}

	void OnValueChangeFromValue () {
		// While the user holds the slider it is not moved under the pointer; OnDragChange resyncs
		// it on release.
		if (sliderControl.drag.v) { return; }

		// Setting slider.value fires onValueChanged at once, so freeze keeps
		// OnValueChangeFromSlider from echoing the value back.
		freeze = true;
		sliderControl.slider.value = value.v;
		freeze = false;
	}
	void OnValueChangeFromSlider (float v) {
		if (freeze) { return; }

		value.v = sliderControl.slider.value;
	}
	void OnValueChange () {
		topics.UpdateValue(this);
	}

	void OnDragChange () {
		if (!sliderControl.drag.v) {
			OnValueChangeFromValue();
		}
	}

	void OnClickButton0 () {
		if (onClickButton0 != null) { onClickButton0(); return; }
		value.v = 0;
	}
	void OnClickButton1 () {
		if (onClickButton1 != null) { onClickButton1(); return; }
		value.v = 1;
	}
}
