/*
 * Holds the shared month, weekday and am/pm name tables and writes the current local date and time
 * into lists of text fields. The name arrays start with built-in English values. The first
 * subscription to OnUpdateLocalizationTexts hooks the localization manager, and from then on every
 * language change refills the arrays from translations and raises that event. Instances, and the
 * calendar and clock scripts that read the arrays, subscribe while enabled. They re-render on each
 * date update and each language switch, and unsubscribe when disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using I2.Loc;

public class DateTimeTexts : MonoBehaviour 
{
	/// <summary>
	/// Index 0 is January. Entries are overwritten in place by UpdateLocalizationTexts, so readers
	/// always index these arrays rather than keeping copies.
	/// </summary>
	public static string[] MonthNames = new string[]{"january", "february","march","april","may","june","july","august","september","october","november","december"};
	public static string[] MonthNamesShort = new string[]{ "jan", "feb","mar","apr","may","jun","jul","aug","sep","oct","nov","dec"};
	/// <summary>
	/// Index 0 is Monday, and index 6 is Sunday.
	/// </summary>
	public static string[] DayNames = new string[]{ "monday", "tuesday","wednesday","thursday","friday","saturday","sunday" };
	public static string[] DayNamesShort = new string[]{ "mo", "tu","we","th","fr","sa","su" };
	public static string[] AmPmNames = new string[]{ "am","pm" };

	/// <summary>
	/// Removing before adding keeps a handler from being registered twice when the object is
	/// re-enabled, because OnEnable may run many times.
	/// </summary>
	void OnEnable() {
		Control.A.date.OnUpdateDate -= UpdateDate; 
		Control.A.date.OnUpdateDate += UpdateDate; 

		OnUpdateLocalizationTexts -= UpdateDate;
		OnUpdateLocalizationTexts += UpdateDate;

		UpdateDate();
	}

	void OnDisable() {
		Control.A.date.OnUpdateDate -= UpdateDate; 
		OnUpdateLocalizationTexts -= UpdateDate;
	}
	
	public bool hourType12 = false;
	   
	/// <summary>
	/// The LZ flags choose zero-padded output. Year is padded to 4 digits, and the day, hour,
	/// minute and GMT offset to 2.
	/// </summary>
	public bool yearLZ = false;
	public bool dayLZ = false;
	public bool hourLZ = false;
	public bool minuteLZ = false;
	public bool gmtLZ = false;
	
	public List<TextMeshProUGUI> T_Year = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> T_Month = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> T_Day = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> T_Hour = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> T_Minute = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> T_AmPm = new List<TextMeshProUGUI>();
	public List<TextMeshProUGUI> T_GMT = new List<TextMeshProUGUI>();
	
	void UpdateDate() {
		System.DateTime now = Control.A.date.DateLocal;
		int y = now.Year;
		int d = now.Day;
		// In 12-hour mode, hours 0 and 12 both show as 12, and 13 shows as 1.
		int h = hourType12 ? (now.Hour % 12 == 0 ? 12 : now.Hour % 12) : now.Hour;
		int min = now.Minute;
		// The offset is the local wall time minus the UTC instant, in hours. For example, local
		// 14:00 against 12:00 UTC gives 2.
		float GMT = (float)(now - Control.A.date.Date.ToUniversalTime()).TotalHours;

		string strY = ( yearLZ ? y.ToString( "D4" ) : y.ToString() );
		// The month text is always the short name in upper case. MonthNames is not used here.
		string strMo = MonthNamesShort[now.Month-1].ToUpper();
		string strD = ( dayLZ ? d.ToString("D2") : d.ToString() );
		string strH = ( hourLZ ? h.ToString("D2") : h.ToString() );
		string strMin = ( minuteLZ ? min.ToString("D2") : min.ToString() );
		string strAmPm = now.Hour < 12 ? AmPmNames[0] : AmPmNames[1];
		string strGMT = string.Empty;

		// The positive section also covers zero. With padding, 2 gives "+02" and 0 gives "+00".
		// Without it, 2 gives "+2". A negative 5 gives "-5" in both modes.
		if( gmtLZ ) strGMT = GMT.ToString("+00;-##");
		else strGMT = GMT.ToString("+0;-#");   

		for (int i = 0; i < T_Year.Count; i++) T_Year[i].text = strY;
		for (int i = 0; i < T_Month.Count; i++) T_Month[i].text = strMo;
		for (int i = 0; i < T_Day.Count; i++) T_Day[i].text = strD;
		for (int i = 0; i < T_Hour.Count; i++) T_Hour[i].text = strH;
		for (int i = 0; i < T_Minute.Count; i++) T_Minute[i].text = strMin;
		for (int i = 0; i < T_AmPm.Count; i++) T_AmPm[i].text = strAmPm;
		for (int i = 0; i < T_GMT.Count; i++) T_GMT[i].text = strGMT;
	}

	static bool UpdateLocalizationTextsInitDone = false;
	static string currentLanguageCode = "en";

	/// <summary>
	/// Runs only once per process. It is triggered from the event's add accessor, so nothing
	/// touches the localization manager until the first subscriber appears.
	/// </summary>
	static void UpdateLocalizationTextsInit() {
		if( UpdateLocalizationTextsInitDone ) return;
		UpdateLocalizationTextsInitDone = true;
		
		LocalizationManager.OnLocalizeEvent += UpdateLocalizationTexts;
		// This initial refresh happens before the first handler is added in the add accessor, so
		// that subscriber is not invoked by it. Subscribers render themselves after subscribing.
		UpdateLocalizationTexts();
	}
	

	/// <summary>
	/// The custom accessor lets subscribing also start the lazy localization hookup.
	/// </summary>
	public static event System.Action OnUpdateLocalizationTexts {
		add{
			UpdateLocalizationTextsInit();
			_OnUpdateLocalizationTexts += value;
		}
		remove{
			_OnUpdateLocalizationTexts -= value;
		}
	}

	static event System.Action _OnUpdateLocalizationTexts;

	static void UpdateLocalizationTexts() {
		string lang = I2.Loc.LocalizationManager.CurrentLanguageCode;
		// Only a real language change refreshes. If the language is already "en" at first init,
		// the arrays keep their built-in lowercase names and no event is raised.
		if (currentLanguageCode == lang) return;
		currentLanguageCode = lang;
		
		for (int m = 0; m < 12; m++) {
			string full = I2.Loc.LocalizationManager.GetTranslation( "basics/monthn/array" + m );
			MonthNames[m] = full;

			string s = full;
			// Short month names are the first 3 characters of the translation, and short day names
			// use the first 2.
			if (s.Length > 3) s = s.Substring(0,3);
			MonthNamesShort[m] = s;
		}

		for (int m = 0; m < 7; m++) {
			// The translation arrays start at Sunday while DayNames starts at Monday. So m=0
			// (Monday) reads array1, and m=6 (Sunday) wraps to array0.
			int index = m + 1;
			if (index >= 7) index -= 7;
			string full =  I2.Loc.LocalizationManager.GetTranslation( "basics/dayn/array" + index );
			DayNames[m] = full;
			
			string s = full;
			if (s.Length > 2) s = s.Substring(0,2);
			DayNamesShort[m] = s;
		}

		AmPmNames[0] = I2.Loc.LocalizationManager.GetTranslation( "basics/time/am" );
		AmPmNames[1] = I2.Loc.LocalizationManager.GetTranslation( "basics/time/pm" );

		if( _OnUpdateLocalizationTexts != null ) _OnUpdateLocalizationTexts();
	}
}
