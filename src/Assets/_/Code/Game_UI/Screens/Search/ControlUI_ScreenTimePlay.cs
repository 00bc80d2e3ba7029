/*
 * Play-control screen whose buttons call play, pause, keep-actual and same-day-time on the global
 * date controller. While enabled, it listens to that controller's change events and mirrors the
 * play type and same-day-time flag in the buttons' selected state. Closing, by button or by an
 * empty double click, only raises onButtonClose.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControlUI_ScreenTimePlay : MonoBehaviour {
	public UI_Stats_Element ButtonPlay, ButtonPause, ButtonActual, ButtonSameDateTime, ButtonClose;
	public TechUI_HideOnTime PlaySpeedTopics;
	public Action onButtonClose;
	float DefaultSpeed = 3600;
	
// init ----------------------------------------------------------------
	void Awake () 
	{
		ButtonClose.onClick += Close;
		ButtonPlay.onClick += ActionButtonPlay;
		ButtonPause.onClick += ActionButtonPause;
		ButtonActual.onClick += ActionButtonActual;
		ButtonSameDateTime.onClick += ActionSameDayTime;
	}
	void OnEnable ()
	{
		// Removing before adding keeps a single subscription even if OnEnable runs more than once.
		Control.A.date.OnUpdatePlayType -= UpdatePlayType;
		Control.A.date.OnUpdatePlayType += UpdatePlayType;
		Control.A.date.OnUpdateKeepSameDayTime -= UpdateKeepSameDayTime;
		Control.A.date.OnUpdateKeepSameDayTime += UpdateKeepSameDayTime;
		
		Control.A.sel.onEmptyDoubleClick -= Close;
		Control.A.sel.onEmptyDoubleClick += Close;
		
		UpdatePlayType();
	}
	void OnDisable ()
	{
		Control.A.date.OnUpdatePlayType -= UpdatePlayType;
		Control.A.date.OnUpdateKeepSameDayTime -= UpdateKeepSameDayTime;
		
		Control.A.sel.onEmptyDoubleClick -= Close;
		
		// After unsubscribing, the buttons are refreshed once more from the current values.
		UpdatePlayType();
		UpdateKeepSameDayTime();
	}

// actions ----------------------------------------------------------------
	void Close()
	{
		if(onButtonClose != null)
			onButtonClose();
	}
	void ActionButtonPlay()
	{
		// Resumes at the last speed, or at DefaultSpeed when that speed is 0.
		Control.A.date.Play(Control.A.date.playSpeed != 0 ? Control.A.date.playSpeed : DefaultSpeed);
	}
	void ActionButtonPause()
	{
		Control.A.date.Pause();
	}
	void ActionButtonActual()
	{
		Control.A.date.KeepActual();
	}
	void ActionSameDayTime()
	{
		// Toggles by sending the opposite of the button's current selected state.
		Control.A.date.SetKeepSameDayTime(!ButtonSameDateTime.stats.sel.v);
	}

// update ----------------------------------------------------------------
	void UpdatePlayType()
	{
		PlaySpeedTopics.Show(false);
		// The speed topics get autoHide set unless the date is playing.
		PlaySpeedTopics.autoHide = Control.A.date.playType != DateControl.PlayType.Play;
		
		ButtonPlay.stats.sel.v = Control.A.date.playType == DateControl.PlayType.Play;
		ButtonPause.stats.sel.v = Control.A.date.playType == DateControl.PlayType.Pause;
		ButtonActual.stats.sel.v = Control.A.date.playType == DateControl.PlayType.Actual;
	}
	void UpdateKeepSameDayTime()
	{
		ButtonSameDateTime.stats.sel.v = Control.A.date.keepSameDayTime;
	}
}
