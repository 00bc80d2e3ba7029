/*
 * Connects the month arrows and the calendar grid to the shared date. Arrow clicks move the date
 * by one month. A day click sets that day and keeps the current local time of day. Every date
 * update redraws both views from the local date. Any user change first pauses time playback and
 * turns off keepSameDayTime.
 */
using UnityEngine;

public class UICalendarControl : MonoBehaviour
{
	public UIYearMonthValueArrows yearMonthArrows;
	public UICalendar calendar;

	void Awake() {
		yearMonthArrows.valueArrow.onLeft += () => {
			ClearDatePlay();
			// AddMonths clamps the day to the target month's length. For example, day 31 moved one
			// month forward into a 30-day month becomes day 30.
			Control.A.date.SetDate( Control.A.date.Date.AddMonths( -1 ) );
		};
		yearMonthArrows.valueArrow.onRight += () => {
			ClearDatePlay();
			Control.A.date.SetDate( Control.A.date.Date.AddMonths( 1 ) );
		};

		calendar.onDateClick += SetCalendarDay;
	}

	void OnEnable() {
		Control.A.date.OnUpdateDate -= OnUpdateDate; 
		Control.A.date.OnUpdateDate += OnUpdateDate; 
		
		OnUpdateDate();
	}
	
	void OnDisable() {
		Control.A.date.OnUpdateDate -= OnUpdateDate; 
	}
	
	void OnUpdateDate() {
		// Two values are built: the selected day with no time, and the first of its month for the
		// grid and the header.
		System.DateTime date = new System.DateTime( Control.A.date.DateLocal.Year, Control.A.date.DateLocal.Month, Control.A.date.DateLocal.Day );
		System.DateTime dateMonth = new System.DateTime( Control.A.date.DateLocal.Year, Control.A.date.DateLocal.Month, 1 );

		yearMonthArrows.SetDate( dateMonth );

		calendar.SetDate( dateMonth, date );
	}

	void ClearDatePlay() {
		if (Control.A.date.playType != DateControl.PlayType.Pause) Control.A.date.SetPlayType( DateControl.PlayType.Pause );
		if (Control.A.date.keepSameDayTime) Control.A.date.keepSameDayTime = false;
	}

	void SetCalendarDay( int year, int month, int day ) {
		ClearDatePlay();
		// The local hour, minute and second are kept, and the new value is marked as Utc before
		// being passed to SetDateLocal.
		Control.A.date.SetDateLocal( new System.DateTime( year, month, day, Control.A.date.DateLocal.Hour, Control.A.date.DateLocal.Minute, Control.A.date.DateLocal.Second,0, System.DateTimeKind.Utc ) );
	}
}
