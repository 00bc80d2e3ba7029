/*
 * Keeps a simulated UTC date and its local-time counterpart, advances it each frame according to
 * the play mode, and notifies listeners when it changes. SetDate is the hub that most changes go
 * through. It converts the input to UTC, recomputes DateLocal from the GMT mode, and refreshes
 * JDate and raises events only when the date has moved at least one second since the last
 * broadcast. Update drives SetDate from playType, and with keepSameDayTime it holds the time of
 * day fixed so only the calendar day steps. Date itself is not serialized and round-trips through
 * serializeTicks.
 */
using System;
using UnityEngine;

public class DateControl : MonoBehaviour, ISerializationCallbackReceiver
{
    //DateTime del es UTC (inicializado con UtcNow)
    [NonSerialized]
    public System.DateTime Date = DateTime.UtcNow;
    [NonSerialized]
    public System.DateTime DateLocal;

    [NonSerialized]
    private DateTime DateOnKeepSameDayTime;

	public static DateTime EpochStart = DateTime.SpecifyKind(new DateTime (1970, 1, 1, 0, 0, 0), DateTimeKind.Utc);

	//The date that lastly executed an Update
	[NonSerialized]
	private DateTime DateLastUpdate;

    public double JDate;  //due double float's limitations, starts counting from 2000-01-01 12:00
    public GMTType gmtType = GMTType.Auto;
    public PlayType playType = PlayType.Actual;
	/// <summary>
	/// Offset in hours, used only in Manual mode, and it may be fractional, e.g. 5.5.
	/// </summary>
	public float gmtManualOffset;
	/// <summary>
	/// Simulated seconds per real second while playing. A negative value runs time backwards.
	/// </summary>
	public float playSpeed;

    public bool keepSameDayTime;

	[SerializeField] [HideInInspector] private long serializeTicks;

    #region EVENTS

    public delegate void UpdateDateEventHandler();

    public event UpdateDateEventHandler OnUpdateDateFirst;
    public event UpdateDateEventHandler OnUpdateDate;
    public event UpdateDateEventHandler OnUpdatePlayType;
    public event UpdateDateEventHandler OnUpdatePlaySpeed;
    public event UpdateDateEventHandler OnUpdateKeepSameDayTime;
    public event UpdateDateEventHandler OnUpdateGMTType;

    #endregion


    #region PLAY/PAUSE

    public void Pause()
	{
		SetPlayType(PlayType.Pause);
	}

	public void KeepActual()
	{
		SetPlayType(PlayType.Actual);
	}

	public void Play(float seconds) //negative is backwards!
	{
		// A zero speed means Pause. Listeners get OnUpdatePlayType before OnUpdatePlaySpeed, and
		// the speed event fires only when the value actually changes.
		SetPlayType(seconds != 0 ? PlayType.Play : PlayType.Pause);
		if (playSpeed == seconds)
			return;
		playSpeed = seconds;
		if (OnUpdatePlaySpeed != null)
			OnUpdatePlaySpeed();
	}

    public void SetKeepSameDayTime(bool _keepSameDayTime)
    {
        if (keepSameDayTime == _keepSameDayTime)
            return;
        keepSameDayTime = _keepSameDayTime;
        // Snapshots the current time of day so Update can keep it while the day advances.
        if (keepSameDayTime)
            this.DateOnKeepSameDayTime = this.Date;

        if (OnUpdateKeepSameDayTime != null)
            OnUpdateKeepSameDayTime();
    }
    #endregion

    public void SetPlayType(PlayType _playType)
    {
        if (playType == _playType)
            return;
        playType = _playType;
        if (OnUpdatePlayType != null)
            OnUpdatePlayType();
        // Jumps to the wall clock at once instead of waiting for the next Update.
        if (playType == PlayType.Actual)
            SetDateNow();
    }


	/// <summary>
	/// In Auto mode this uses the system time zone. In Manual mode it adds the offset, e.g. 12:00
	/// UTC with 5.5 gives 17:30, and DateLocal keeps the Utc kind.
	/// </summary>
	private void UpdateDateLocal()
	{
		if (gmtType == GMTType.Auto)
			DateLocal = Date.ToLocalTime();
		else if (gmtType == GMTType.Manual)
			DateLocal = Date.AddHours(gmtManualOffset);
	}


	public float GetGMTOffset()
	{
		float gmt = 0;
		// In Auto mode the offset is taken at Date itself, so daylight saving at that date is
		// included.
		if (gmtType == GMTType.Auto)
			gmt = (float)System.TimeZone.CurrentTimeZone.GetUtcOffset(Date).TotalHours;
		else if (gmtType == GMTType.Manual)
			gmt = gmtManualOffset;
		return gmt;
	}

	// no date update by gmt change due user manual change is not in universal time.
	public void SetGMTManual(float gmtOffset)
	{
		gmtType = GMTType.Manual;
		gmtManualOffset = gmtOffset;
		UpdateDateLocal();
		if (OnUpdateGMTType != null)
			OnUpdateGMTType();
		SendDateUpdates();
	}

	/// <summary>
	/// Freezes the offset that is currently in effect, so switching from Auto to Manual leaves
	/// DateLocal unchanged.
	/// </summary>
	public void SetGMTManual()
	{
		SetGMTManual(GetGMTOffset());
	}


	public void SetGMTAuto()
	{
		gmtType = GMTType.Auto;
		UpdateDateLocal();
		if (OnUpdateGMTType != null)
			OnUpdateGMTType();
		SendDateUpdates();
	}

	
	public void SetDateNow()
	{
		SetDate (DateTime.UtcNow);
	}

    /// <summary>
    /// UTC time
    /// </summary>
    /// <param name="date"></param>
	public void SetDate(DateTime date)
	{
		// An Unspecified kind is treated as local time by ToUniversalTime.
		Date = date.ToUniversalTime();
		UpdateDateLocal();

        // Steps under a second change Date and DateLocal silently. DateLastUpdate moves only on
        // broadcast, so these steps accumulate, e.g. at playSpeed 10 and 60 fps a broadcast
        // happens about every 6 frames.
        if (Mathf.Abs((float)((Date - DateLastUpdate).TotalSeconds)) >= 1.0f)
		{
			JDate = (Date - EpochStart).TotalDays - Kepler.J2K_DAYS;
			DateLastUpdate = Date;
			SendDateUpdates();
		}
	}

	// to manage the date as gmt locally.
	public void SetDateLocal(DateTime date)
	{
		// In Manual mode the offset is undone, e.g. 17:30 with offset 5.5 becomes 12:00 UTC.
		if (gmtType == GMTType.Auto)
			SetDate(DateTime.SpecifyKind(date, DateTimeKind.Local));
		else if (gmtType == GMTType.Manual)
			SetDate(DateTime.SpecifyKind(date, DateTimeKind.Utc).AddHours(-gmtManualOffset));		
	}

	/// <summary>
	/// OnUpdateDateFirst always runs before OnUpdateDate, so listeners that others depend on can
	/// subscribe to the first one.
	/// </summary>
	private void SendDateUpdates()
	{
		if (OnUpdateDateFirst != null)
			OnUpdateDateFirst();
		if (OnUpdateDate != null)
			OnUpdateDate();
	}

    public void SetJDate(double _JDate)
    {
        SetDate(CalcDateFromJDDate(_JDate));
    }

    /// <summary>
    /// This and CalcDateFromJDDate are exact inverses around EpochStart shifted by Kepler.J2K_DAYS.
    /// They are static so callers need no instance.
    /// </summary>
    public static double CalcJDDateFromDate(DateTime date)
    {
        return (date - EpochStart).TotalDays - Kepler.J2K_DAYS;
    }

    public static double JDNow()
    {
        return CalcJDDateFromDate(DateTime.UtcNow);
    }


	public static DateTime CalcDateFromJDDate(double jd)
	{
		return EpochStart.AddDays(jd + Kepler.J2K_DAYS);
	}

	void Update()
	{
		switch (playType)
		{
			case PlayType.Play:
				// E.g. playSpeed 3600 with a deltaTime of 0.02 advances the date 72 seconds.
				DateTime dateNew = Date.AddSeconds(playSpeed * Time.deltaTime);

                if (!keepSameDayTime)
                {
                    SetDate(dateNew);
                }
                else
                {
                    // Overwrites the hour, minute, second and millisecond of dateNew with the
                    // stored ones, which keeps dateNew's calendar day but uses the held time of
                    // day.
                    DateTime dateNewSameDayTime = dateNew;
                    dateNewSameDayTime = dateNewSameDayTime.AddMilliseconds(DateOnKeepSameDayTime.Millisecond - dateNewSameDayTime.Millisecond);
                    dateNewSameDayTime = dateNewSameDayTime.AddSeconds(DateOnKeepSameDayTime.Second - dateNewSameDayTime.Second);
                    dateNewSameDayTime = dateNewSameDayTime.AddMinutes(DateOnKeepSameDayTime.Minute - dateNewSameDayTime.Minute);
                    dateNewSameDayTime = dateNewSameDayTime.AddHours(DateOnKeepSameDayTime.Hour - dateNewSameDayTime.Hour);

                    //Ajusta a media noche.
                    float diffSeconds = (float)(dateNewSameDayTime - dateNew).TotalSeconds;
                    // Picks the nearest day. E.g. held 23:00 and dateNew 01:00 gives +22h on
                    // dateNew's day, so one day is subtracted, which lands 2h earlier.
                    const float half_day_seconds = 3600.0f * 24 / 2;
                    if (diffSeconds <= -half_day_seconds)
                        dateNewSameDayTime = dateNewSameDayTime.AddDays(1);
                    else if (diffSeconds > half_day_seconds)
                        dateNewSameDayTime = dateNewSameDayTime.AddDays(-1);

                    // A jump happens only when the nearest held time falls on another day.
                    // Otherwise Date keeps running silently toward that point without events.
                    if (Mathf.Abs((float)(DateOnKeepSameDayTime - dateNewSameDayTime).TotalSeconds) > 1.0f)
                    {
                        DateOnKeepSameDayTime = dateNewSameDayTime;
                        SetDate(dateNewSameDayTime);
                    }
                    else
                    {
                        Date = dateNew;
                        UpdateDateLocal();
                    }
                }
				return;
			// Actual follows the wall clock every frame. Pause and OneTime leave the date
			// untouched.
			case PlayType.Actual:
                SetDateNow();
				return;
		}
	}

	// These two methods are for allowing Date properties to survive serialisation, whether that is by itself or with a prefab.
	// More information: https://docs.unity3d.com/ScriptReference/ISerializationCallbackReceiver.html
	public void OnBeforeSerialize ()
	{
		serializeTicks = Date.Ticks;
	}

	public void OnAfterDeserialize ()
	{
		// Going through SetDate also refreshes DateLocal and JDate and raises events for any
		// subscribers.
		SetDate(new DateTime(serializeTicks, DateTimeKind.Utc));
	}

    #region ENUMS

    public enum GMTType
	{
		Manual,
		Auto
	}
		
	public enum PlayType
	{
		Pause,
		Play,
		Actual,
		OneTime
	}

    #endregion
}
