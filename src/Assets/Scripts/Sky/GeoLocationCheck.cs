using System;
using UnityEngine;
using com.kleberswf.lib.core;
using DrariFen;

// Finds the user's position (lat, lon) through the device's location service. The service is started for the
// finding only; a refused or failed service, or none that answers within timeout seconds, ends in Error.
// No place names are looked up: city and country stay empty.
public class GeoLocationCheck : Singleton<GeoLocationCheck>
{
	public enum Status { None, Finding, Found, Error }

	public Status status = Status.None;
	public string city = "";
	public string country = "";
	public float lat;
	public float lon;
	public float timeout = 20f;

	public event Action onStatusChange;

	float findStart;

	public void Find()
	{
		if (status == Status.Finding) return;
		findStart = Time.realtimeSinceStartup;
		SetStatus(Status.Finding);
		MobileInputEnabler.Instance.location.Enable(true, this);
		Check();
	}

	void Update()
	{
		if (status == Status.Finding) Check();
	}

	void Check()
	{
		switch (Input.location.status)
		{
			case LocationServiceStatus.Running:
				lat = Input.location.lastData.latitude;
				lon = Input.location.lastData.longitude;
				End(Status.Found);
				break;
			case LocationServiceStatus.Failed:
				End(Status.Error);
				break;
			default:
				if (Time.realtimeSinceStartup - findStart > timeout) End(Status.Error);
				break;
		}
	}

	void End(Status _status)
	{
		MobileInputEnabler.Instance.location.Enable(false, this);
		SetStatus(_status);
	}

	void SetStatus(Status _status)
	{
		status = _status;
		if (onStatusChange != null) onStatusChange();
	}
}
