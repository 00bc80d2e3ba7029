/*
 * Lists preset city buttons beside the own-location button and keeps their selection marks in step
 * with the geo control's latitude and longitude. CreateDefaultCityButtons moves existing buttons
 * to a pool and fills the list from defaultCities. A click on a city sends its coordinates to
 * Control.A.geo.Set, and the geo update event then reruns OnGeoChange to mark the matching button.
 * When the location button finds a city, the preset with the same coordinates or name is hidden
 * and may lend its name and country.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGeoCityButtonList : MonoBehaviour 
{
    public UIGeoActualLocationButton buttonActualLocation;
    public UIGeoCityButton buttonPrefab;
    public RectTransform buttonsParent;
    public List<UIGeoCityButton> buttons = new List<UIGeoCityButton>();
    public List<UIGeoCityButton> buttonsPool = new List<UIGeoCityButton>();

    /// <summary>
    /// Assigned to pooled buttons so a hidden button no longer carries its former city.
    /// </summary>
    public UIGeoCityButtonList.CityInfo emptyCity = new CityInfo("Blank", "Blank", 0, 0);

	/// <summary>
	/// Not serialized, so the table always comes from this initializer rather than from saved
	/// inspector data.
	/// </summary>
	[System.NonSerialized]
    public CityInfo[] defaultCities = new CityInfo[]
    {
        new CityInfo("Moscow",        "Russia",       55.752224f,	    37.615555f),        //moscow
        new CityInfo("St. Petersburg","Russia",       59.894f,	        30.264f),           //St. Petersburg
        new CityInfo("Los Angeles",   "USA",          34.052223f,	    -118.242775f),      //Los Angeles
        new CityInfo("New York",      "USA",          40.71417f, 	    -74.006386f),       //New York
        new CityInfo("Vancouver",     "Canada",       49.2505f, 	    -123.1119f),        //Vancouver
        new CityInfo("Mexico City",   "Mexico",       19.683332f, 	    -99.21667f),        //Mexico city
        new CityInfo("Bogota",        "Colombia",     4.6f,               -74.083336f),       //Bogota
        new CityInfo("Lima",          "Peru",         -12.05f,            -77.05f),           //Lima
        new CityInfo("Buenos Aires",  "Argentina",    -34.5875f,          -58.6725f),         //Buenos aires
        new CityInfo("Rio de Janeiro","Brazil",       -22.9f,             -43.233334f),       //Rio de Janeiro
        new CityInfo("London",        "UK",           51.5f, 	        -0.1166667f),       //London
        new CityInfo("Madrid",        "Spain",        40.4f, 	        -3.6833f),          //Madrid
        new CityInfo("Vienna",        "Austria",      48.2088f, 	    16.3726f),          //Vienna
        new CityInfo("Lagos",         "Nigeria",      6.4530554f,	    3.3958333f),        //Lagos
        new CityInfo("Johannesburg",  "South Africa", -26.204103f,	    28.047304f),        //Johannesburg
        new CityInfo("Cairo",         "Egypt",        30.05f,	        31.25f),            //Cairo
        new CityInfo("Istanbul",      "Turkey",       41.018612f,	    28.964722f),        //Istanbul
        new CityInfo("Nairobi",       "Kenya",        -1.2833f,	        36.8167f),          //Nairobi
        new CityInfo("Tehran",        "Iran",         35.671944f,	    51.424446f),        //Tehran
        new CityInfo("Delhi",         "India",        28.666666f,	    77.21667f),         //Delhi
        new CityInfo("Mumbai",        "India",        18.975f, 	        72.825836f),        //Mumbai
        new CityInfo("Dhaka",         "Bangladesh",   23.723055f,         90.40861f),         //Dhaka
        new CityInfo("Bangkok",       "Thailand",     13.75f, 	        100.4833f),         //Bangkok
        new CityInfo("Jakarta",       "Indonesia",    -6.174444f,         106.829445f),       //Jakarta
        new CityInfo("Manila",        "Philippines",  14.604167f,         120.98222f),        //Manila
        new CityInfo("Beijing",       "China",        39.92889f,	        116.388336f),       //Beijing
        new CityInfo("Shanghai",      "China",        31.005f,	        121.40861f),        //Shanghai
        new CityInfo("Tokyo",         "Japan",        35.685f,	        139.75139f),        //Tokyo
        new CityInfo("Sydney",        "Australia",    -33.8683f,	        151.2086f),         //Sydney
    };

	[System.Serializable]
    public struct CityInfo
    {
        public string name;
        public string country;
        public float lat;
        public float lon;

		/// <summary>
		/// CityInfo is a struct, so assignment copies it; changing one button's city fields does
		/// not affect another's.
		/// </summary>
		public CityInfo(string _name, string _country, float _lat, float _lon)
		{
			name = _name;
			country = _country;
			lat = _lat;
			lon = _lon;
        }
    }
    
    public void MasterClear() 
    {
        // Destroys both active and pooled buttons, unlike ClearCityButtons, which keeps them for
        // reuse.
        for (var i = 0; i < buttons.Count; i++) 
        {
            DestroyImmediate(buttons[i].gameObject);
        }
        for (var i = 0; i < buttonsPool.Count; i++) 
        {
            DestroyImmediate(buttonsPool[i].gameObject);
        }
        buttons.Clear ();
        buttonsPool.Clear ();
    }

	public void ClearCityButtons()
	{
		foreach(UIGeoCityButton b in buttons)
		{
            // Each button is reset to emptyCity before it is hidden and pooled.
            b.SetCity(emptyCity);
			b.gameObject.SetActive(false);
			buttonsPool.Add(b);
		}
		buttons.Clear();
	}

	public void CreateDefaultCityButtons()
	{
		// Pooling the current buttons first lets repeated calls reuse the same objects rather than
		// add new ones.
		ClearCityButtons();
        foreach(CityInfo city in defaultCities)
		{
			AddCityButton(city);
		}
	}

	void AddCityButton(CityInfo city)
	{
		UIGeoCityButton b;

		if(buttonsPool.Count>0)
		{
			b = buttonsPool[0];
			buttonsPool.RemoveAt(0);
		}
		else
		{
			// Only new instances get the click callback and transform reset here. Pooled buttons
			// keep what they were given when created or in Awake.
			b = Instantiate(buttonPrefab);
			b.CityButtonAction = CityButtonClick;
			b.transform.SetParent(buttonsParent,false);
			b.transform.localScale = Vector3.one;
			b.transform.localPosition = Vector3.zero;
			b.transform.localRotation = Quaternion.identity;
		}
		buttons.Add(b);
		b.transform.SetAsLastSibling();
		b.gameObject.SetActive(true);

		b.SetCity(city);
	}

    void CityButtonClick(UIGeoCityButton button)
    {
        Control.A.geo.Set(button.city.lat, button.city.lon);
    }

	public void Awake()
	{
		// Buttons already listed when the component wakes get the click handler here, since
		// AddCityButton wires only new instances.
		foreach(UIGeoCityButton b in buttons)
		{
			b.CityButtonAction = CityButtonClick;
		}

        buttonActualLocation.CityButtonAction = CityButtonClick;
        buttonActualLocation.onCityFound += OnCityFound;

        // If the location was already found before subscribing, the event will not fire again for
        // it, so the handler runs directly.
        if(buttonActualLocation.type==UIGeoActualLocationButton.Type.Found)OnCityFound();
    }

    void OnCityFound()
    {
        // Unsubscribing makes only the first found city after Awake hide a preset.
        buttonActualLocation.onCityFound -= OnCityFound;

        foreach(UIGeoCityButton b in buttons)
		{
            // A preset matches on exactly equal coordinates or a case-insensitive name; for
            // example, a found "moscow" hides the Moscow button. Only the first match is handled.
            if(
                (b.city.lat == buttonActualLocation.city.lat && b.city.lon == buttonActualLocation.city.lon) ||
                (b.city.name.ToLower()==buttonActualLocation.city.name.ToLower())
            )
			{
                b.gameObject.SetActive(false);
                // Blank name or country fields of the located city are filled from the matched
                // preset.
                if(buttonActualLocation.city.name==string.Empty)buttonActualLocation.city.name = b.city.name;
                if(buttonActualLocation.city.country==string.Empty)buttonActualLocation.city.country = b.city.country;
                break;
            }
		}
        // Selection is refreshed because the location button's city may have just changed.
        OnGeoChange();
    }

	void OnEnable()
	{
        Control.A.geo.onUpdateGeo -= OnGeoChange;
        Control.A.geo.onUpdateGeo += OnGeoChange;
        OnGeoChange();
    }
    void OnDisable()
	{
        Control.A.geo.onUpdateGeo -= OnGeoChange;
    }

    void OnGeoChange()
    {                
        float lat = Control.A.geo.lat;
        float lon = Control.A.geo.lon;
        
        foreach(UIGeoCityButton b in buttons)
        {
            // Uses exact float equality, so a preset is marked only when geo holds exactly its
            // coordinates, as after clicking it.
            b.stats.sel.v = b.city.lat == lat && b.city.lon == lon;
        }

        // The location button is marked only while Found and when geo equals its coordinates.
        buttonActualLocation.stats.sel.v = buttonActualLocation.type==UIGeoActualLocationButton.Type.Found && buttonActualLocation.city.lat == lat && buttonActualLocation.city.lon == lon;
        
    }
}
