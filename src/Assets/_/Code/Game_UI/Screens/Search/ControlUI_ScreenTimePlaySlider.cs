/*
 * Links a Scrollbar both ways to the date play speed. The centre of the bar means stopped, and the
 * two ends mean full reverse and full forward, with a power curve that gives finer control near
 * zero. ValueFromSlider turns bar moves into a Play call, and ValueFromDate turns speed or
 * play-type changes into a bar position. Each setter detaches the opposite handler while it
 * writes, so the two don't feed back into each other.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(Scrollbar))]
public class ControlUI_ScreenTimePlaySlider : MonoBehaviour {
	public Scrollbar slider;
	[NonSerialized] public float playSpeedMin;
	[NonSerialized] public float playSpeedMax;
	[NonSerialized] public float playSpeedPow;

	public ControlUI_ScreenTimePlaySlider()
	{
		ResetPlaySpeedMax();
	}
	public void ResetPlaySpeedMax()
	{
		// Default upper bound and curve exponent; playSpeedMin keeps its default of 0.
		playSpeedMax = 31556924f;
		playSpeedPow = 5;
	}
	public void SetPlaySpeedRange(float _playSpeedMin, float _playSpeedMax, float _playSpeedPow = 5)
	{
		if(playSpeedMin == _playSpeedMin && playSpeedMax == _playSpeedMax && playSpeedPow == _playSpeedPow)
			return;
		playSpeedMin = _playSpeedMin;
		playSpeedMax = _playSpeedMax;
		playSpeedPow = _playSpeedPow;
		
		var playSpeedAbs = Control.A.date.playSpeed;
		float signSpeed = playSpeedAbs < 0 ? -1 : 1;
		float playSpeed = Mathf.Abs(playSpeedAbs);
		
		bool getDate = Control.A.date.playType == DateControl.PlayType.Play;
		// If the date is playing and the current speed falls outside the new range, the speed is
		// clamped with its sign kept. Otherwise only the bar is repositioned.
		if(getDate && playSpeed < playSpeedMin)
		{
			Control.A.date.Play(playSpeedMin * signSpeed);
		}
		else if(getDate && playSpeed > playSpeedMax)
		{
			Control.A.date.Play(playSpeedMax * signSpeed);
		}
		else
		{
			ValueFromDate();
		}
	}

// Init
	//
	void Awake()
	{
		slider.onValueChanged.AddListener(ValueFromSlider);
	}	
	void OnEnable()
	{
		Control.A.date.OnUpdatePlaySpeed -= ValueFromDate;
		Control.A.date.OnUpdatePlaySpeed += ValueFromDate;
		Control.A.date.OnUpdatePlayType -= ValueFromDate;
		Control.A.date.OnUpdatePlayType += ValueFromDate;
		ValueFromDate();

	}
	void OnDisable ()
	{
		Control.A.date.OnUpdatePlaySpeed -= ValueFromDate;
		Control.A.date.OnUpdatePlayType -= ValueFromDate;
	}
	void ValueFromSlider(float sliderPercent)
	{
		var speedPercent = SliderPercentToSpeedPercent(sliderPercent);
		var speedPercentMin = 0.05f;

		
		// Dead zone: bar values between 0.475 and 0.525 snap to the centre and stop time.
		if(Mathf.Abs(speedPercent) < speedPercentMin)
		{
			SetValueSlider(SpeedPercentToSliderPercent(0));
			SetValueDate(0);
			return;
		}

		// Example with playSpeedPow 5: bar 0.75 gives speedPercent 0.5, and 0.5^5 = 0.03125, so
		// speed is 0.03125 × playSpeedMax.
		var speed = playSpeedMax * Mathf.Pow(Mathf.Abs(speedPercent), playSpeedPow) * (speedPercent < 0 ? -1 : 1);
		// Speeds whose magnitude is below playSpeedMin also snap to 0.
		if(Mathf.Abs(speed) < playSpeedMin)
		{
			SetValueSlider(SpeedPercentToSliderPercent(0));
			SetValueDate(0);
			return;
		}
		
		SetValueDate(speed);
	}
	void ValueFromDate()
	{		
		// Any play type other than Play shows as 0, the centre of the bar.
		var speed = Control.A.date.playType == DateControl.PlayType.Play ? Control.A.date.playSpeed : 0;		
		// Inverse of the curve: |speed|/playSpeedMax is clamped to 0..1 and raised to
		// 1/playSpeedPow, so any speed above the max pins the bar to an end.
		var speedPercent = Mathf.Pow(Mathf.Clamp01(Mathf.Abs(speed) / playSpeedMax), 1/playSpeedPow) * (speed < 0 ? -1 : 1);
		var sliderPercent = SpeedPercentToSliderPercent(speedPercent);
		
		SetValueSlider(sliderPercent);
	}
	void SetValueDate(float val)
	{
		// Detached so the speed change made here does not move the bar the user is dragging.
		Control.A.date.OnUpdatePlaySpeed -= ValueFromDate;
		Control.A.date.Play(val);
		Control.A.date.OnUpdatePlaySpeed += ValueFromDate;
	}
	void SetValueSlider(float val)
	{
		// Detached so writing the value does not re-enter ValueFromSlider.
		slider.onValueChanged.RemoveListener(ValueFromSlider);
		slider.value = val;
		slider.onValueChanged.AddListener(ValueFromSlider);
	}
	
// Utils
	float SliderPercentToSpeedPercent(float sliderPercent)
	{
		// Maps 0..1 to -1..1; 0.5 becomes 0.
		return (sliderPercent * 2) - 1;
	}
	float SpeedPercentToSliderPercent(float speedPercent)
	{
		return (speedPercent / 2) + 0.5f;
	}
}
