/*
 * Lets arrow buttons step the shared date by one hour or one minute, and shows the local hour and
 * minute as two zero-padded 24-hour digits. Each step pauses playback and turns off
 * keepSameDayTime before setting the date. The date-update event redraws the text.
 */
using UnityEngine;

public class UIHourMinValueArrows : MonoBehaviour
{
	public TechUI_ValueArrow arrowHour;
	public TechUI_ValueArrow arrowMinute;
	
	void Awake() {
		arrowHour.onLeft += () => {
			// Adding time to the full date carries over into the day. One hour past 23:00 rolls
			// into the next day.
			SetDate( Control.A.date.Date.AddHours( -1f ) );
		};
		arrowHour.onRight += () => {
			SetDate( Control.A.date.Date.AddHours( +1f ) );
		};
		arrowMinute.onLeft += () => {
			SetDate( Control.A.date.Date.AddMinutes( -1f ) );
		};
		arrowMinute.onRight += () => {
			SetDate( Control.A.date.Date.AddMinutes( +1f ) );
		};
	}
	
	void OnEnable() {
		Control.A.date.OnUpdateDate -= UpdateDate; 
		Control.A.date.OnUpdateDate += UpdateDate;
		
		UpdateDate();
	}
	
	void OnDisable() {
		Control.A.date.OnUpdateDate -= UpdateDate; 
	}
	
	void UpdateDate() {
		arrowHour.SetText( Control.A.date.DateLocal.Hour.ToString("D2") );
		arrowMinute.SetText( Control.A.date.DateLocal.Minute.ToString("D2") );
	}

	void SetDate(System.DateTime date) {
		if (Control.A.date.playType != DateControl.PlayType.Pause)
			Control.A.date.SetPlayType (DateControl.PlayType.Pause);
		if (Control.A.date.keepSameDayTime) Control.A.date.keepSameDayTime = false;

		Control.A.date.SetDate( date );
	}

}
