/*
 * Scroller delegate that lists cities to pick a location from. It uses a built-in default list and
 * puts the user's detected city first once GeoFind reports one. LateUpdate builds the defaults in
 * the first frame and rebuilds the list when the detected city first appears or changes. It also
 * re-marks which rows lie near the geo component's position whenever that position moves. Picking
 * a row calls CityAction through City.triggerAction, which sets the geo location.
 */
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace DrariFen.SSS3.UI.Screens.Components.Geo.CitiesList {
public class Control : MonoBehaviour, IEnhancedScrollerDelegate {
    public DrariFen.Geo geo;

    public EnhancedScroller enhancedScroller;
    public Cell cellPrefab;

    /// <summary>
    /// A single instance is reused for the detected city, and SetMyCity updates its fields in place
    /// so the list entry stays the same object.
    /// </summary>
    private Control.City myCity = new Control.City("", "", 0, 0);
    /// <summary>
    /// Stays false until a non-zero position arrives; until then GetMyCity returns null.
    /// </summary>
    private bool myCityFound;

    public class City {
        public string cityName;
        public string countryName;
        public float lat;
        public float lon;
        public bool sel;
        public System.Action<Control.City> triggerAction;

        public City(string _cityName, string _countryName, float _lat, float _lon) {
            cityName = _cityName;
            countryName = _countryName;
            lat = _lat;
            lon = _lon;
            sel = false;
        }
   }

#region DefaultListCities

    private List<Control.City> cities = new List<Control.City>();
    private List<Control.City> citiesDefault;

    private bool initDone;
    void Init() {
        if (!initDone) {
            initDone = true;
            CreateDefaultList();
        }
    }

    /// <summary>
    /// Returns true only when the detected city is new or differs in any field, which tells
    /// LateUpdate to rebuild the list. A position of exactly (0, 0) is treated as no fix and
    /// ignored.
    /// </summary>
    bool SetMyCity(string cityName, string countryName, float lat, float lon) {
        if (lat == 0 && lon == 0) {
            return false;
        }
        // Without a city name, the entry shows the localized my-location label and an empty
        // country.
        if (string.IsNullOrEmpty(cityName)) {
            cityName = I2.Loc.LocalizationManager.GetTranslation("ui/location/myLocation");
            countryName = "";
        }
        if (myCityFound && cityName == myCity.cityName && countryName == myCity.countryName && lat == myCity.lat && lon == myCity.lon) {
            return false;
        }
        myCityFound = true;
        myCity.cityName = cityName;
        myCity.countryName = countryName;
        myCity.lat = lat;
        myCity.lon = lon;

        // The null check keeps CityAction from being added again on each later change.
        if (myCity.triggerAction == null) {
            myCity.triggerAction += CityAction;
        }

        return true;
    }

    /// <summary>
    /// Rows within 0.1 degree of the current position on both axes are marked selected. For
    /// example, a position of 51.55, -0.15 selects London (51.5, -0.1166667), since the differences
    /// are 0.05 and about 0.033.
    /// </summary>
    const float MinSelDist = 0.1f;
    /// <summary>
    /// NaN never equals anything, so the comparison in LateUpdate forces a selection pass on the
    /// first frame. UpdateCitiesList resets both values to NaN for the same reason after every
    /// rebuild.
    /// </summary>
    private float selLat = float.NaN;
    private float selLon = float.NaN;
    void UpdateSelectedCity() {
        selLat = geo.lat;
        selLon = geo.lon;
        // Several rows can be selected at once when they lie close together, such as the detected
        // city and a nearby default city.
        foreach (Control.City city in cities) {
            city.sel = Mathf.Abs(city.lat - selLat) < MinSelDist && Mathf.Abs(city.lon - selLon) < MinSelDist;
        }
    }

    void LateUpdate() {
        // Captured before Init, so the first frame, while initDone is still false, always builds
        // the list.
        bool reloadList = !initDone;

        Init();

        GeoFind geoFind = com.kleberswf.lib.core.Singleton<GeoFind>.Instance;
        // Only the Found status is used; any other status leaves the current list as it is.
        if (geoFind.status == GeoFind.Status.Found) {
            if (SetMyCity(geoFind.city, geoFind.country, geoFind.lat, geoFind.lon)) {
                reloadList = true;
            }
        }

        if (reloadList) {
            UpdateCitiesList();
        }

        // Any change in the geo position, however small, triggers a new selection pass.
        if (selLat != geo.lat || selLon != geo.lon) {
            UpdateSelectedCity();
        }
    }

    void UpdateCitiesList() {
        selLat = float.NaN;
        selLon = float.NaN;

        // The detected city, if any, goes first, followed by the defaults in their fixed order.
        cities.Clear();

        if (myCityFound) {
            cities.Add(myCity);
        }

        foreach (Control.City city in citiesDefault) {
            cities.Add(city);
        }

        enhancedScroller.Delegate = this;

        enhancedScroller.ReloadData();
    }

    void CityAction(Control.City city) {
        geo.SetLocation(city.lat, city.lon, city.cityName, city.countryName, true);
    }

    public int GetNumberOfCells(EnhancedScroller scroller) {
        return cities.Count;
    }

    /// <summary>
    /// All rows share the prefab's height.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
        return cellPrefab.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// Cells come from the scroller's pool and are rebound to the row at dataIndex.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
        Control.City city = cities[dataIndex];
        Cell cell = scroller.GetCellView(cellPrefab) as Cell;

        cell.Set(city);

        return cell;
    }

    /// <summary>
    /// Built once. Each default city gets CityAction as its trigger, so a click sets the geo
    /// location to that city.
    /// </summary>
    void CreateDefaultList() {
        citiesDefault = new List<Control.City>();
        citiesDefault.Add(new Control.City("Moscow", "Russia", 55.7522222f, 37.615555f));
        citiesDefault.Add(new Control.City("St. Petersburg", "Russia", 59.894f, 30.264f));

        citiesDefault.Add(new Control.City("Los Angeles", "USA", 34.0522222f, -118.242775f));
        citiesDefault.Add(new Control.City("New York", "USA", 40.71417f, -74.006386f));
        citiesDefault.Add(new Control.City("Vancouver", "Canada", 49.2505f, -123.1119f));
        citiesDefault.Add(new Control.City("Mexico City", "Mexico", 19.683332f, -99.21667f));

        citiesDefault.Add(new Control.City("Bogota", "Colombia", 4.6f, -74.0833359f));
        citiesDefault.Add(new Control.City("Lima", "Peru", -12.05f, -77.05f));
        citiesDefault.Add(new Control.City("Buenos Aires", "Argentina", -34.5875f, -58.6725f));
        citiesDefault.Add(new Control.City("Rio de Janeiro", "Brazil", -22.9f, -43.23333f));

        citiesDefault.Add(new Control.City("London", "UK", 51.5f, -0.1166667f));
        citiesDefault.Add(new Control.City("Madrid", "Spain", 40.4f, -3.6833f));
        citiesDefault.Add(new Control.City("Vienna", "Austria", 48.2088f, 16.3726f));

        citiesDefault.Add(new Control.City("Lagos", "Nigeria", 6.4530554f, 3.3958333f));
        citiesDefault.Add(new Control.City("Johannesburg", "South Africa", -26.2041025f, 28.0473042f));
        citiesDefault.Add(new Control.City("Cairo", "Egypt", 30.05f, 31.25f));
        citiesDefault.Add(new Control.City("Istanbul", "Turkey", 41.0186119f, 28.9647217f));
        citiesDefault.Add(new Control.City("Nairobi", "Kenya", -1.2833f, 36.8167f));

        citiesDefault.Add(new Control.City("Tehran", "Iran", 35.6719437f, 51.42444514f));

        citiesDefault.Add(new Control.City("Delhi", "India", 28.666666f, 77.21667f));
        citiesDefault.Add(new Control.City("Mumbai", "India", 18.975f, 72.8258362f));
        citiesDefault.Add(new Control.City("Dhaka", "Bangladesh", 23.723055f, 90.40861f));
        citiesDefault.Add(new Control.City("Bangkok", "Thailand", 13.75f, 100.4833f));
        citiesDefault.Add(new Control.City("Jakarta", "Indonesia", -6.174444f, 106.829445f));
        citiesDefault.Add(new Control.City("Manila", "Philippines", 14.6041670f, 120.98222f));

        citiesDefault.Add(new Control.City("Beijing", "China", 39.9288864f, 116.388336f));
        citiesDefault.Add(new Control.City("Shanghai", "China", 31.005f, 121.408615f));
        citiesDefault.Add(new Control.City("Tokyo", "Japan", 35.685f, 139.751385f));
        citiesDefault.Add(new Control.City("Sydney", "Australia", -33.8683f, 151.2086f));

        foreach (Control.City city in citiesDefault) {
            city.triggerAction += CityAction;
        }
    }

#endregion

  #region API

    /// <summary>
    /// Counts the current rows, including the detected city when present; returns 0 before the
    /// first LateUpdate.
    /// </summary>
    public int GetCitiesCount() {
        return cities.Count;
    }

    public Control.City GetMyCity() {
        if (myCityFound) {
            return myCity;
        } else {
            return null;
        }
    }

  #endregion
}
}
