/*
 * Drives an analog clock face from the shared local time and lets the user drag the hour and
 * minute hands to change it. Date updates and language changes rotate the hands and refresh the
 * am/pm label. Pressing a handle pauses playback and starts a drag. While dragging, Update turns
 * pointer movement around the clock center into added hours or minutes. Releasing the handle ends
 * the drag.
 */
using UnityEngine;
using TMPro;

public class UIClock : MonoBehaviour {
	public GameObject SegmentSecond;
	public GameObject ArrowMinute;
	public GameObject ArrowHour;

	public UI_Stats_Element HandleMinute;
	public UI_Stats_Element HandleHour;

	public TextMeshProUGUI T_AmPm;

	void Awake() {
		// A handle's pressed state toggles the drag: pressing starts it and releasing stops it.
		HandleMinute.stats.down.change += () => {
			if (HandleMinute.stats.down.v) DragStart( HandleMinute );
			else DragStop();
		};
		HandleHour.stats.down.change += () => {
			if (HandleHour.stats.down.v) DragStart( HandleHour );
			else DragStop();
		};
	}

	void OnEnable() {
		Control.A.date.OnUpdateDate -= OnUpdateDate; 
		Control.A.date.OnUpdateDate += OnUpdateDate; 
		
		DateTimeTexts.OnUpdateLocalizationTexts -= OnUpdateDate;
		DateTimeTexts.OnUpdateLocalizationTexts += OnUpdateDate;
		
		OnUpdateDate();
	}
	
	void OnDisable() {
		Control.A.date.OnUpdateDate -= OnUpdateDate; 
		DateTimeTexts.OnUpdateLocalizationTexts -= OnUpdateDate;
	}

	void OnUpdateDate() {
		System.DateTime d = Control.A.date.DateLocal;

		// Each hand includes the fraction from the smaller unit, so the hands move smoothly. At
		// 3:30:00 the minute is 30, giving 180°, and the hour is 3.5, giving 105°.
		float secondDegree = Mathf.Round( (float)d.Second );
		float minuteDegree = d.Minute + secondDegree / 60f;
		float hourDegree = d.Hour + minuteDegree / 60f;

		secondDegree = secondDegree % 60f;
		minuteDegree = minuteDegree % 60f;
		hourDegree = hourDegree % 12f;

		// Rotating around Vector3.back turns positive angles clockwise on screen.
		SegmentSecond.transform.localRotation = Quaternion.Euler( Vector3.back * (secondDegree / 60f * 360f) );
		ArrowMinute.transform.localRotation = Quaternion.Euler( Vector3.back * ( minuteDegree / 60f * 360f) );
		ArrowHour.transform.localRotation = Quaternion.Euler( Vector3.back * ( hourDegree / 12f * 360f) );

		T_AmPm.text = (d.Hour >= 12 ? DateTimeTexts.AmPmNames[1] : DateTimeTexts.AmPmNames[0] );
	}

	UI_Stats_Element dragHandle = null;
	Vector2 pointerPosition;
	Vector2 pointerPositionLast;
	
	void DragStart( UI_Stats_Element handle ) {
		if (Control.A.date.playType != DateControl.PlayType.Pause)
			Control.A.date.SetPlayType (DateControl.PlayType.Pause);
		if (Control.A.date.keepSameDayTime) Control.A.date.keepSameDayTime = false;
		
		// Stopping first clears the selection on any handle that is still being dragged.
		DragStop();
		pointerPositionLast = pointerPosition;
		pointerPosition = Input.mousePosition;
		dragHandle = handle;
		dragHandle.stats.sel.v = true;
	}
	
	void DragStop() {
		if (dragHandle != null) {
			dragHandle.stats.sel.v = false;
		}
		dragHandle = null;
	}
	
	void Update() {
		if( dragHandle != null ) {
			UpdateDrag();
		}
	}

	void UpdateDrag() {
		Vector2 pos = Input.mousePosition;
		
		// Moves of less than 1 pixel are ignored, which avoids tiny angle changes.
		if( Vector3.Distance( pos, pointerPosition ) < 1 ) return;
		
		pointerPositionLast = pointerPosition;
		pointerPosition = pos;
		
		// The clock's center in screen space is the pivot for measuring pointer angles.
		Vector2 camCenter = RectTransformUtility.WorldToScreenPoint( Control.A.camera.Camera_UI, transform.position );
		Vector2 drag = pointerPositionLast - camCenter;
		Vector2 drag1 = pointerPosition - camCenter;
		
		float ang0 = Mathf.Atan2(  drag.y, drag.x ) * Mathf.Rad2Deg;
		float ang1 = Mathf.Atan2(  drag1.y, drag1.x ) * Mathf.Rad2Deg;
		
		// A clockwise move lowers the atan2 angle, so the sign is flipped to count clockwise as
		// positive. The result is a fraction of a full turn.
		float ang = -(ang1 - ang0) / 360f;
		// Wrapping into [-0.5, 0.5] handles crossing the ±180° seam. Going from 170° to -170°
		// gives 340/360. That becomes -20/360, a small counterclockwise step.
		if( ang < -0.5f ) ang += 1;
		else if( ang > 0.5f ) ang -= 1;

		// A quarter turn clockwise (0.25) adds 3 hours with the hour hand or 15 minutes with the
		// minute hand.
		if( dragHandle == HandleHour ) Control.A.date.SetDate( Control.A.date.Date.AddHours( ang * 12 ) );
		else if( dragHandle == HandleMinute ) Control.A.date.SetDate( Control.A.date.Date.AddMinutes( ang * 60 ) );
	}
	
}
