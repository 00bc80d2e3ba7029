/*
 * Binds a slider and an Auto button to StarsList.LimitCount and StarsList.LimitCountAuto. Dragging
 * the slider switches auto off and sets the count, and the button switches auto on. Changes to
 * either value are mirrored into the slider, its handle text and the selection states.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OptionsUI_SliderStarsCount : MonoBehaviour {
	public UI_Stats_Element 	buttonAuto;
	public Slider 		slider;
	public UI_Stats_Element 	sliderHandle;
	public TextMeshProUGUI	T_sliderHandleText;


	/// <summary>
	/// Set while the slider is moved from code, so its onValueChanged handler does not write the
	/// value back and turn auto off.
	/// </summary>
	bool freeze;

	void Awake()
	{
		slider.minValue	= StarsList.LimitCountMin;
		slider.maxValue	= StarsList.Stars.Length;

		buttonAuto.onClick	+= OnButtonAutoClick;
		slider.onValueChanged.AddListener((float v) => {
			if(freeze) return;
			StarsList.LimitCountAuto.v	= false;
			// The float slider value is truncated to an int.
			StarsList.LimitCount.v		= (int)v;
		});
	}
	void OnEnable()
	{
		// Removing before adding keeps a single subscription if OnEnable runs again.
		StarsList.LimitCount.change	-= UpdateFromStarsLimitCount;
		StarsList.LimitCount.change	+= UpdateFromStarsLimitCount;

		StarsList.LimitCountAuto.change	-= UpdateStats;
		StarsList.LimitCountAuto.change	+= UpdateStats;

		UpdateFromStarsLimitCount();
		UpdateStats();
	}
	void OnDisable()
	{
		StarsList.LimitCount.change	-= UpdateFromStarsLimitCount;
		StarsList.LimitCountAuto.change	-= UpdateStats;
	}

	void OnButtonAutoClick()
	{
		StarsList.LimitCountAuto.v	= true;
	}
	void UpdateFromStarsLimitCount()
	{
		freeze	= true;
		slider.value	= StarsList.LimitCount.v;
		freeze	= false;
		UpdateHandleText();
	}
	void UpdateStats()
	{
		// The handle looks selected in manual mode, the Auto button in auto mode.
		sliderHandle.stats.sel.v	= !StarsList.LimitCountAuto.v;
		buttonAuto.stats.sel.v		= StarsList.LimitCountAuto.v;
	}
	void UpdateHandleText()
	{
		T_sliderHandleText.text = StarsList.LimitCount.v.ToString();
	}
}
