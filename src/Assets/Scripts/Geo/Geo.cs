/*
 * Holds the observer location, either followed from the GeoFind singleton (Auto) or set by hand
 * (Manual), together with a Pending or Ready status. In Auto mode CheckLocationAuto copies
 * GeoFind's coordinates and place names, asking it to search when it has none, and it runs
 * whenever GeoFind reports a change. Setting a location by hand switches to Manual, and a saved
 * location is reloaded through that same path, so startup with saved keys begins in Manual mode.
 * Change events fire only after all fields are updated, and only for what actually changed.
 */
using UnityEngine;
using com.kleberswf.lib.core;

namespace DrariFen {
public class Geo : MonoBehaviour {

	public const string PlayerPrefsKeyLat = "GeoLocLat";
	public const string PlayerPrefsKeyLon = "GeoLocLon";
	public const string PlayerPrefsKeyCity = "GeoLocCity";
	public const string PlayerPrefsKeyCountry = "GeoLocCountry";

	public System.Action onLocation;
	public System.Action onUpdateType;
	public System.Action onStatus;

	public enum Status { Pending, Ready }
	public enum UpdateType { Auto, Manual }

	public Status status {
		get { return _status; }}
	Status _status;

	public UpdateType updateType {
		get { return _updateType; }}
	UpdateType _updateType = UpdateType.Auto;

	public float lat {
		get { return _lat; }}
	float _lat;

	public float lon {
		get { return _lon; }}
	float _lon;

	public string city {
		get { return _city; }}
	string _city = string.Empty;

	public string country {
		get { return _country; }}
	string _country = string.Empty;



	bool initDone = false;

	public void InitLocation() {
		if(initDone) { return; }
		initDone = true;
		// Runs once; later calls return early, so the GeoFind handler is never added twice.
		Singleton<GeoFind>.Instance.onValuesChange += CheckLocationAuto;
		LoadLastOrSetAuto();
	}

	public void LoadLastOrSetAuto() {
		if(!LoadSavedLocation()) { SetUpdateTypeAuto(); }
	}

	public void CheckLocationAuto() {

		// In Manual mode GeoFind updates are ignored.
		if(_updateType != UpdateType.Auto) { return; }

		GeoFind geoFind = Singleton<GeoFind>.Instance;
		// A coordinate of exactly 0 counts as not found, so a point on the equator or prime
		// meridian is treated like NaN.
		bool valuesReady = !float.IsNaN(geoFind.lat) && geoFind.lat != 0f && !float.IsNaN(geoFind.lon) && geoFind.lon != 0f;

		if(!valuesReady) {
			switch(geoFind.status) {
				case GeoFind.Status.None:
				case GeoFind.Status.Error: {
					if(_status != Status.Pending) {
						_status = Status.Pending;
						if(onStatus != null) { onStatus(); }
					}
					// An idle or failed finder is asked to search again; the result comes back
					// through onValuesChange.
					geoFind.Find();
				} return;
				case GeoFind.Status.Finding: {
					if(_status != Status.Pending) {
						_status = Status.Pending;
						if(onStatus != null) { onStatus(); }
					}
				} return;
			}
		}

		bool statusChanged = false;
		if(_status != Status.Ready) {
			_status = Status.Ready;
			statusChanged = true;
		}

		bool locationChanged = false;
		if(valuesReady) {
			if(_lat != geoFind.lat || _lon != geoFind.lon || _city != geoFind.city || _country != geoFind.country) {
				_lat = geoFind.lat;
				_lon = geoFind.lon;
				_city = geoFind.city;
				_country = geoFind.country;
				locationChanged = true;
			}
		}

		// onStatus is raised before onLocation, so status listeners already see the new
		// coordinates.
		if(statusChanged && onStatus != null) { onStatus(); }
		if(locationChanged && onLocation != null) { onLocation(); }
	}

	public void SetLocation(float lat, float lon, string city, string country, bool autoSave) {
		bool updateTypeChanged = false;
		bool statusChanged = false;
		bool locationChanged = false;

		// Any call, including LoadSavedLocation, leaves the mode as Manual.
		if(_updateType != UpdateType.Manual) {
			_updateType = UpdateType.Manual;
			updateTypeChanged = true;
		}

		if(_status != Status.Ready) {
			_status = Status.Ready;
			statusChanged = true;
		}

		if(_lat != lat || _lon != lon || _city != city || _country != country) {
			_lat = lat;
			_lon = lon;
			_city = city;
			_country = country;
			locationChanged = true;
		}

		if(statusChanged && onStatus != null) { onStatus(); }
		if(locationChanged && onLocation != null) { onLocation(); }
		if(updateTypeChanged && onUpdateType != null) { onUpdateType(); }

		if(autoSave) { SaveLocation(); }
	}

	public void SetLocation(float lat, float lon, bool autoSave = false) {
		SetLocation(lat, lon, string.Empty, string.Empty, autoSave);
	}

	public void SetUpdateTypeAuto() {
		// Already Auto: nothing to clear, just re-check so the status and location refresh.
		if(_updateType == UpdateType.Auto) {
			CheckLocationAuto();
			return;
		}

		_updateType = UpdateType.Auto;

		// Dropping the saved keys makes the next LoadLastOrSetAuto start in Auto instead of
		// restoring the old manual point.
		ClearSavedLocation();

		// Outside play mode the finder is not queried; only the mode changes.
		if(Application.isPlaying) {
			CheckLocationAuto();
		}

		if(onUpdateType != null) { onUpdateType(); }
	}

	public void SaveLocation() {
		PlayerPrefs.SetFloat(PlayerPrefsKeyLat, _lat);
		PlayerPrefs.SetFloat(PlayerPrefsKeyLon, _lon);
		PlayerPrefs.SetString(PlayerPrefsKeyCity, _city);
		PlayerPrefs.SetString(PlayerPrefsKeyCountry, _country);
	}

	public bool LoadSavedLocation() {
		// Latitude and longitude are both required; city and country fall back to empty strings.
		if(!PlayerPrefs.HasKey(PlayerPrefsKeyLat) || !PlayerPrefs.HasKey(PlayerPrefsKeyLon)) { return false; }

		float lat = PlayerPrefs.GetFloat(PlayerPrefsKeyLat);
		float lon = PlayerPrefs.GetFloat(PlayerPrefsKeyLon);
		string city = PlayerPrefs.HasKey(PlayerPrefsKeyCity) ? PlayerPrefs.GetString(PlayerPrefsKeyCity) : string.Empty;
		string country = PlayerPrefs.HasKey(PlayerPrefsKeyCountry) ? PlayerPrefs.GetString(PlayerPrefsKeyCountry) : string.Empty;
		// autoSave is false because the values came from PlayerPrefs to begin with.
		SetLocation(lat, lon, city, country, false);
		return true;
	}

	public void ClearSavedLocation() {
		PlayerPrefs.DeleteKey(PlayerPrefsKeyLat);
		PlayerPrefs.DeleteKey(PlayerPrefsKeyLon);
		PlayerPrefs.DeleteKey(PlayerPrefsKeyCity);
		PlayerPrefs.DeleteKey(PlayerPrefsKeyCountry);
	}

	/// <summary>
	/// Resets fields directly, so none of the three events fires and listeners keep their old view
	/// until the next update.
	/// </summary>
	public void ClearAndResetDefaults() {
		ClearSavedLocation();
		_lat = 0f;
		_lon = 0f;
		_city = string.Empty;
		_country = string.Empty;
		_updateType = UpdateType.Auto;
		_status = Status.Pending;
	}
}
}
