/*
 * Keeps the played date and moves it forward. Every setter ends in SetDate, which converts to UTC,
 * applies validateDate, then recomputes dateLocal and jd before raising the date events. The play
 * type, speed and keep-same-day-time setters return early when the value is unchanged; the GMT
 * setters always raise their event and resend the date. The changed flag collects every update
 * until GetAndResetChanged clears it. The serialize methods round-trip the state as six
 * '|'-separated fields.
 */
using System;
using UnityEngine;

namespace DrariFen {
	// The time that the engine plays: UTC date, local date by GMT offset, and jd, the days from 2000 Jan 0.0 UT
	// (1999-12-31 00:00) that the orbits' elements count. The engine moves it each frame through Frame().
	public class Date : MonoBehaviour {
		public enum PlayType { Pause, Play, Actual, Stop }
		public enum GMTType { Manual, Auto }

		[NonSerialized] public DateTime date = DateTime.UtcNow;
		[NonSerialized] public DateTime dateLocal;
		[NonSerialized] public double jd;

		public PlayType playType = PlayType.Actual;
		public float playSpeed;
		public bool keepSameDayTime;
		public GMTType gmtType = GMTType.Auto;
		public float gmtManualOffset;

		// a date that this refuses is not set
		public Func<DateTime, bool> validateDate;

		public event Action OnUpdateDateFirst;
		public event Action OnUpdateDate;
		public event Action OnUpdatePlayType;
		public event Action OnUpdatePlaySpeed;
		public event Action OnUpdateKeepSameDayTime;
		public event Action OnUpdateGMTType;

		/// <summary>
		/// The time of day pinned when keeping the same day time; secondsOnKeepSameDayTime holds
		/// played seconds not yet used up by a whole-day jump.
		/// </summary>
		private DateTime dateOnKeepSameDayTime;
		private double secondsOnKeepSameDayTime;
		private bool changed;

		// the same jd as the older edition's DateControl
		public static double CalcJDDateFromDate(DateTime date) {
			return DateControl.CalcJDDateFromDate(date);
		}

		public static DateTime CalcDateFromJDDate(double jd) {
			return DateControl.CalcDateFromJDDate(jd);
		}

		public static double JDNow() {
			return DateControl.JDNow();
		}

		public bool GetAndResetChanged() {
			bool wasChanged = changed;
			changed = false;
			return wasChanged;
		}

		public void Pause() {
			SetPlayType(PlayType.Pause);
		}

		public void KeepActual() {
			SetPlayType(PlayType.Actual);
		}

		// seconds of the date a second of play; negative plays backwards
		public void Play(float seconds) {
			// Play(0) pauses. The play type changes before playSpeed, so OnUpdatePlayType
			// listeners still see the old speed.
			SetPlayType(seconds != 0 ? PlayType.Play : PlayType.Pause);
			if (playSpeed == seconds) return;
			playSpeed = seconds;
			changed = true;
			if (OnUpdatePlaySpeed != null) OnUpdatePlaySpeed();
		}

		public void SetPlayType(PlayType _playType) {
			if (playType == _playType) return;
			playType = _playType;
			changed = true;
			if (OnUpdatePlayType != null) OnUpdatePlayType();
			if (playType == PlayType.Actual) SetDateNow();
		}

		public void SetKeepSameDayTime(bool _keepSameDayTime) {
			if (keepSameDayTime == _keepSameDayTime) return;
			keepSameDayTime = _keepSameDayTime;
			if (keepSameDayTime) dateOnKeepSameDayTime = date;
			if (OnUpdateKeepSameDayTime != null) OnUpdateKeepSameDayTime();
		}

		public float GetGMTOffset() {
			if (gmtType == GMTType.Manual) return gmtManualOffset;
			// The offset is taken at the played date, so daylight saving follows that date, not
			// today.
			return (float)TimeZoneInfo.Local.GetUtcOffset(date).TotalHours;
		}

		public void SetGMTManual(float gmtOffset) {
			gmtType = GMTType.Manual;
			gmtManualOffset = gmtOffset;
			UpdateDateLocal();
			if (OnUpdateGMTType != null) OnUpdateGMTType();
			SendDateUpdates();
		}

		public void SetGMTManual() {
			SetGMTManual(GetGMTOffset());
		}

		public void SetGMTAuto() {
			gmtType = GMTType.Auto;
			UpdateDateLocal();
			if (OnUpdateGMTType != null) OnUpdateGMTType();
			SendDateUpdates();
		}

		public void SetDateNow() {
			SetDate(DateTime.UtcNow);
		}

		// UTC time; a date that validateDate refuses is not set, and play stops
		public void SetDate(DateTime _date) {
			// A DateTime of Unspecified kind is treated as local by ToUniversalTime.
			DateTime utc = _date.ToUniversalTime();
			if (validateDate != null && !validateDate(utc)) {
				// Pausing keeps Frame from retrying the refused date every frame.
				if (playType == PlayType.Play) SetPlayType(PlayType.Pause);
				return;
			}
			date = utc;
			UpdateDateLocal();
			jd = CalcJDDateFromDate(date);
			SendDateUpdates();
		}

		// the date as the user's local time, by the GMT offset in use
		public void SetDateLocal(DateTime _dateLocal) {
			if (gmtType == GMTType.Auto) SetDate(DateTime.SpecifyKind(_dateLocal, DateTimeKind.Local));
			else SetDate(DateTime.SpecifyKind(_dateLocal, DateTimeKind.Utc).AddHours(-gmtManualOffset));
		}

		public void SetJDate(double _jd) {
			SetDate(CalcDateFromJDDate(_jd));
		}

		public void Frame() {
			switch (playType) {
				case PlayType.Play:
					// For example, playSpeed 3600 with deltaTime 0.02 moves the date 72 seconds.
					DateTime dateNew = date.AddSeconds(playSpeed * Time.deltaTime);
					if (keepSameDayTime) {
						// the same time of day on the next (or previous) day
						secondsOnKeepSameDayTime += playSpeed * Time.deltaTime;
						dateNew = date.AddSeconds(secondsOnKeepSameDayTime);
						DateTime sameDayTime = dateNew.Date + dateOnKeepSameDayTime.TimeOfDay;
						double diffHours = (sameDayTime - dateNew).TotalHours;
						// Picks the pinned time on the day nearest dateNew. With 08:00 pinned and
						// speed 3600, dateNew reaches 20:00 after 12 played hours, diff is -12,
						// and the jump goes to 08:00 the next day.
						if (diffHours <= -12) sameDayTime = sameDayTime.AddDays(1);
						else if (diffHours > 12) sameDayTime = sameDayTime.AddDays(-1);
						// The nearest pinned time is still the current date: the seconds keep
						// accumulating and the date stays.
						if (sameDayTime == date) return;
						// Carries the overshoot, here -12 hours, so the next jump comes after
						// another 24 played hours.
						secondsOnKeepSameDayTime = (dateNew - sameDayTime).TotalSeconds;
						dateNew = sameDayTime;
					}
					SetDate(dateNew);
					return;
				case PlayType.Actual:
					SetDateNow();
					return;
			}
		}

		public string SerializeString() {
			// Fields: UTC ticks, play type, speed, keep flag, GMT type, manual offset; floats use
			// the invariant culture.
			return date.Ticks + "|" + (int)playType + "|" + playSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" +
				(keepSameDayTime ? "1" : "0") + "|" + (int)gmtType + "|" + gmtManualOffset.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public void DeserializeString(string from) {
			string[] parts = string.IsNullOrEmpty(from) ? new string[0] : from.Split('|');
			long ticks;
			float speed, offset;
			if (parts.Length != 6 || !long.TryParse(parts[0], out ticks) ||
				!float.TryParse(parts[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out speed) ||
				!float.TryParse(parts[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out offset)) {
				// Malformed input changes nothing.
				Debug.LogError("Date DeserializeString Error : [" + from + "]");
				return;
			}
			SetKeepSameDayTime(parts[3] == "1");
			// GMT is restored before the date, so SetDate computes dateLocal with the saved
			// offset.
			if (parts[4] == ((int)GMTType.Manual).ToString()) SetGMTManual(offset); else SetGMTAuto();
			// Set without an event, so Play's comparison does not fire.
			playSpeed = speed;
			SetPlayType((PlayType)int.Parse(parts[1]));
			SetDate(new DateTime(ticks, DateTimeKind.Utc));
			// Re-pins the time of day to the restored date; SetKeepSameDayTime pinned the previous
			// one, or nothing if the flag was unchanged.
			if (keepSameDayTime) dateOnKeepSameDayTime = date;
		}

		private void UpdateDateLocal() {
			dateLocal = gmtType == GMTType.Auto ? date.ToLocalTime() : date.AddHours(gmtManualOffset);
		}

		private void SendDateUpdates() {
			changed = true;
			// OnUpdateDateFirst listeners run before OnUpdateDate ones.
			if (OnUpdateDateFirst != null) OnUpdateDateFirst();
			if (OnUpdateDate != null) OnUpdateDate();
		}
	}
}
