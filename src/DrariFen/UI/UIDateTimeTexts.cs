/*
 * Writes parts of a date (year, month name, day, hour, minute, am/pm, GMT offset) into lists of
 * TextMeshPro fields, taking the time from a Date object or from the system clock. The month,
 * weekday and am/pm name arrays are static and shared, including with UIClock. They are refilled
 * from I2 localization whenever its current language code changes. Each LateUpdate redraws the
 * fields only when the language or the date value has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;

namespace DrariFen.UI{
	public class UIDateTimeTexts:MonoBehaviour
	{
		public DateSource dateSource=DateSource.DateClass;
		public Date date;
		public bool hourType12;
		public bool yearLZ;
		public bool dayLZ;
		public bool hourLZ;
		public bool minuteLZ;
		public bool gmtLZ;
		public bool gmtIncludingType;
		public bool monthShort=true;
		public List<TextMeshProUGUI> T_Year=new List<TextMeshProUGUI>();
		public List<TextMeshProUGUI> T_Month=new List<TextMeshProUGUI>();
		public List<TextMeshProUGUI> T_Day=new List<TextMeshProUGUI>();
		public List<TextMeshProUGUI> T_Hour=new List<TextMeshProUGUI>();
		public List<TextMeshProUGUI> T_Minute=new List<TextMeshProUGUI>();
		public List<TextMeshProUGUI> T_AmPm=new List<TextMeshProUGUI>();
		public List<TextMeshProUGUI> T_GMT=new List<TextMeshProUGUI>();
		DateTime _date;
		/// <summary>
		/// English names used until UpdateLanguage first runs. They are replaced in place, so every
		/// reader sees the translations.
		/// </summary>
		public static string[] monthNames=new string[]{"january","february","march","april","may","june","july","august","september","october","november","december"};
		public static string[] monthNamesShort=new string[]{"jan","feb","mar","apr","may","jun","jul","aug","sep","oct","nov","dec"};
		public static string[] dayNames=new string[]{"monday","tuesday","wednesday","thursday","friday","saturday","sunday"};
		public static string[] dayNamesShort=new string[]{"mo","tu","we","th","fr","sa","su"};
		public static string[] apNames=new string[]{"am","pm"};
        /// <summary>
        /// This instance's copy of the language it last drew, so each instance redraws once after
        /// the shared code changes.
        /// </summary>
        string _languageCode="en";
		public static string languageCode="en";

		void LateUpdate(){
			UpdateLanguage();
			bool update=false;
			if(_languageCode!=languageCode){
				update=true;
				_languageCode=languageCode;
			}
			switch(dateSource){
				case DateSource.DateClass:
					_date=_date.ToLocalTime();
					if(_date!=date.dateLocal){
						_date=date.dateLocal;
						update=true;
					}
					break;
				case DateSource.CurrentLocal:
					_date=_date.ToLocalTime();
					// DateTime equality compares ticks, so the current-time sources redraw on
					// nearly every frame.
					if(_date!=DateTime.Now){
						_date=DateTime.Now;
						update=true;
					}
					break;
				case DateSource.CurrentUTC:
					_date=_date.ToUniversalTime();
					if(_date!=DateTime.UtcNow){
						_date=DateTime.UtcNow;
						update=true;
					}
					break;
			}
			if(!update){ return; }

			if(T_Year.Count>0){
				ApplyText((yearLZ?_date.Year.ToString("D4"):_date.Year.ToString()), T_Year);
			}
			if(T_Month.Count>0){
				// Month is 1-based, so March gives index 2.
				ApplyText((monthShort?monthNamesShort[_date.Month-1].ToUpper():monthNames[_date.Month-1].ToUpper()), T_Month);
			}
			if(T_Day.Count>0){
				ApplyText((dayLZ?_date.Day.ToString("D2"):_date.Day.ToString()), T_Day);
			}
			if(T_Hour.Count>0){
				// In 12-hour mode, 0 and 12 show as 12 and 13 shows as 1. In 24-hour mode the hour
				// is shown as it is.
				int h=hourType12?(_date.Hour%12==0?12:_date.Hour%12):_date.Hour;
				ApplyText((hourLZ?h.ToString("D2"):h.ToString()), T_Hour);
			}
			if(T_Minute.Count>0){
				ApplyText((minuteLZ?_date.Minute.ToString("D2"):_date.Minute.ToString()), T_Minute);
			}
			if(T_AmPm.Count>0){
				ApplyText(_date.Hour<12?apNames[0]:apNames[1], T_AmPm);
			}
			if(T_GMT.Count>0){
				DateTime dateUTC=_date.ToUniversalTime();
				// Offset in hours between the local and UTC forms of the date.
				float gmt=(float)(_date.ToLocalTime()-dateUTC).TotalHours;
				// With the leading zero, 2 becomes "+02" and -5 becomes "-5"; without it, 2
				// becomes "+2".
				string gmtText=gmtLZ?gmt.ToString("+00;-##"):gmt.ToString("+0;-#");
				// The label reads date.gmtType even when the time comes from the system clock, so
				// date must be assigned for this option.
				if(gmtIncludingType&&date.gmtType==Date.GMTType.Manual){ gmtText="GMT: MANUAL ("+gmtText+")"; }
				else{
					if(gmtIncludingType&&date.gmtType==Date.GMTType.Auto){ gmtText="GMT: AUTO ("+gmtText+")"; }
				}
				ApplyText(gmtText, T_GMT);
			}
		}

		/// <summary>
		/// Called every frame but returns at once unless I2's language differs from the stored
		/// code.
		/// </summary>
		static void UpdateLanguage()
		{
			if(languageCode==I2.Loc.LocalizationManager.CurrentLanguageCode){ return; }
			languageCode=I2.Loc.LocalizationManager.CurrentLanguageCode;

			for(int i=0;i<12;i++){
				string text=I2.Loc.LocalizationManager.GetTranslation("basics/monthn/array"+i);
				monthNames[i]=text;
				// The short name is the first three characters of the translation, or the whole
				// text if it is shorter.
				if(text.Length>3){ text=text.Substring(0, 3); }
				monthNamesShort[i]=text;
			}
			
			for(int i=0;i<7;i++){
				// The arrays start on Monday while the translation keys are read shifted by one,
				// so index 0 reads key 1 and index 6 wraps to key 0.
				int i2=i+1;if(i2>=7){ i2-=7; }
				string text=I2.Loc.LocalizationManager.GetTranslation("basics/dayn/array"+i2);
				dayNames[i]=text;
				if(text.Length>2){ text=text.Substring(0, 2); }
				dayNamesShort[i]=text;
			}

            apNames[0] = I2.Loc.LocalizationManager.GetTranslation("basics/time/am");
            apNames[1] = I2.Loc.LocalizationManager.GetTranslation("basics/time/pm");
		}

		static void ApplyText(string text, List<TextMeshProUGUI> fields){
			foreach (TextMeshProUGUI field in fields){
				field.text=text;
			}
		}

		public enum DateSource{ CurrentLocal, CurrentUTC, DateClass }
	}
}
