/*
 * Holds the observer's latitude and longitude, taken from saved PlayerPrefs values, from the
 * GeoLocationCheck singleton in Auto mode, or from Set in Manual mode. CheckChange is the single
 * place that detects a new position. It raises onUpdateGeo and saves immediately, never, or after
 * a one-second quiet period that Update completes. Awake loads the saved position if one exists
 * and otherwise starts an automatic lookup, whose result arrives through the singleton's status
 * event.
 */
using com.kleberswf.lib.core;
using System;
using UnityEngine;


public class GeoControl : MonoBehaviour
{
    public float lat;
    public float lon;

    private float lastLat;
    private float lastLon;
    /// <summary>
    /// The Time.time of the last detected change, used to delay saving.
    /// </summary>
    private float lastChange = -1;
    /// <summary>
    /// Set by changes made with EnableSave.WithDelay. Cleared by SavePlayerPrefs.
    /// </summary>
    private bool savePending;

    public Type type;

    //EVENTS
    public delegate void UpdatGeoEventHandler();
    public event UpdatGeoEventHandler onUpdateGeo;

    static string PlayerPrefsKeyLat = "GeoLocLat";
    static string PlayerPrefsKeyLon = "GeoLocLon";

    public enum Type
    {
        Auto,
        Manual
    }

    private enum EnableSave
    {
        Yes,
        No,
        WithDelay
    }

    void Awake()
    {
        SetFirst();
    }

    void OnEnable()
    {
        // Removing first prevents a double subscription when the component is enabled repeatedly.
        Singleton<GeoLocationCheck>.Instance.onStatusChange -= OnGeoLocationStatusChange;
        Singleton<GeoLocationCheck>.Instance.onStatusChange += OnGeoLocationStatusChange;
    }

    void OnDisable()
    {
        Singleton<GeoLocationCheck>.Instance.onStatusChange -= OnGeoLocationStatusChange;
    }

    public void SetFirst()
    {
        if (!LoadPlayerPrefsIfExist())
        {
            SetAuto();
        }
    }

    public bool LoadPlayerPrefsIfExist()
    {
        if (!PlayerPrefs.HasKey(PlayerPrefsKeyLat))
        {
            Debug.Log("LoadPlayerPrefs : Not Existing");
            return false;
        }
        else
        {
            // Saved coordinates mean the user chose them, so later automatic lookups are ignored.
            type = Type.Manual;
            lat = PlayerPrefs.GetFloat(PlayerPrefsKeyLat);
            lon = PlayerPrefs.GetFloat(PlayerPrefsKeyLon);
            // EnableSave.No avoids writing back the values that were just read.
            CheckChange(EnableSave.No); // doesnt send event
            return true;
        }
    }

    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteKey(PlayerPrefsKeyLat);
        PlayerPrefs.DeleteKey(PlayerPrefsKeyLon);
    }

    public void SetAuto()
    {
        type = Type.Auto;
        // The status handler will apply the result once the lookup ends.
        if (Singleton<GeoLocationCheck>.Instance.status == GeoLocationCheck.Status.Finding)
            return; // ya esta buscando

        if (Singleton<GeoLocationCheck>.Instance.status != GeoLocationCheck.Status.Found)
            Singleton<GeoLocationCheck>.Instance.Find();
        else
            OnGeoLocationStatusChange(); // set coordenadas de una localizacion ya encontrada
    }

    private void OnGeoLocationStatusChange()
    {
        // Once the user has set a position, late lookup results are discarded.
        if (type != Type.Auto)
            return; // no es auto

        GeoLocationCheck geoLocationCheck = Singleton<GeoLocationCheck>.Instance;
        if (geoLocationCheck.status == GeoLocationCheck.Status.Found)
        {
            lat = geoLocationCheck.lat;
            lon = geoLocationCheck.lon;
            CheckChange(EnableSave.Yes);
        }
    }


    public void SavePlayerPrefs()
    {
        PlayerPrefs.SetFloat(PlayerPrefsKeyLat, lat);
        PlayerPrefs.SetFloat(PlayerPrefsKeyLon, lon);
        savePending = false;
    }

    public void Set(float _lat, float _lon, bool _enableSave = true)
    {
        type = Type.Manual;
        lat = _lat;
        lon = _lon;
        CheckChange(_enableSave ? EnableSave.WithDelay : EnableSave.No);
    }

    void Update()
    {
        // Also catches lat and lon edited directly on the public fields, and saves them with
        // delay.
        CheckChange();

        // to make sure last change was saved with events after x seconds.
        if (savePending)
        {
            // Each new change moves lastChange forward, so saving waits until one second passes
            // without changes.
            if (Time.time - lastChange > 1.0f)
            {
                SavePlayerPrefs();
            }
        }
    }

    private void CheckChange(EnableSave enableSave = EnableSave.WithDelay)
    {
        // Exact float comparison. Because the last values start at 0, an initial position of
        // exactly 0,0 is not reported.
        if (lastLat != lat || lastLon != lon)
        {
            lastLat = lat;
            lastLon = lon;

            lastChange = Time.time;

            if (onUpdateGeo != null)
                onUpdateGeo();

            switch (enableSave)
            {
                case EnableSave.Yes:
                    SavePlayerPrefs();
                    break;
                case EnableSave.WithDelay:
					savePending = true;
                    break;
            }
        }
    }
}
