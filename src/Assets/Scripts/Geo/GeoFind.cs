using System;
using System.Collections;
using System.Globalization;
using com.kleberswf.lib.core;

// Finds where the user is. No location service can be had here: a find ends in Error, with only the country that the
// system's region settings name.
public class GeoFind : Singleton<GeoFind>
{
	public enum Status { None, Finding, Found, Error }

	public Status status = Status.None;
	public string countryCodeBase = "";
	public string country = "";
	public string city = "";
	public float lat;
	public float lon;

	public Action onValuesChange;

	// a find that was done stays until FindNew asks again
	public void Find()
	{
		if (status != Status.None) return;
		FindNew();
	}

	public void FindNew()
	{
		status = Status.Finding;
		StartCoroutine(Answer());
	}

	// the outcome on a later frame, as a location service answers
	IEnumerator Answer()
	{
		yield return null;
		try
		{
			// the invariant culture names no country
			RegionInfo region = new RegionInfo(CultureInfo.CurrentCulture.Name);
			countryCodeBase = region.TwoLetterISORegionName;
			country = region.EnglishName;
		}
		catch (ArgumentException)
		{
			countryCodeBase = "";
		}
		// no location service answers: the place is not found
		status = Status.Error;
		if (onValuesChange != null) onValuesChange();
	}
}
