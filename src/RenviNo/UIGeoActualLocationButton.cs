/*
 * Button for the device's own location. It shows one of four texts (find, finding, error, or the
 * found city) chosen from GeoLocationCheck's status, and listens to that status and to
 * localization. On reaching Found it copies the located city into the inherited city field, raises
 * onCityFound, and renders the "my location" title with the city name. Clicking in the Find, Error
 * or Found state asks the geo control for the automatic location; a click during Finding does
 * nothing.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class UIGeoActualLocationButton : UIGeoCityButton
{
    public TextMeshProUGUI T_Find;
    public TextMeshProUGUI T_Finding;
    public TextMeshProUGUI T_Error;

    public Type type;
    float typeTime;

    void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateCityText;
        LocalizationManager.OnLocalizeEvent += UpdateCityText;

        GeoLocationCheck.Instance.onStatusChange -= LocationStatusChanged;
        GeoLocationCheck.Instance.onStatusChange += LocationStatusChanged;
        LocationStatusChanged();
        UpdateType();
    }
    void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= UpdateCityText;
        GeoLocationCheck.Instance.onStatusChange -= LocationStatusChanged;
    }

    void LocationStatusChanged()
    {
        // Starting from the current type means a status not handled below leaves the type
        // unchanged.
        Type _type = type;
        GeoLocationCheck g = GeoLocationCheck.Instance;
        
        switch(g.status)
        {
            case GeoLocationCheck.Status.None:      _type = Type.Find; break;
            case GeoLocationCheck.Status.Finding:   _type = Type.Finding; break;
            case GeoLocationCheck.Status.Found:     _type = Type.Found; break;
            case GeoLocationCheck.Status.Error:     
                _type = Type.Error;
                // Error is shown for about one second after the type last changed, then falls back
                // to Find. For example, an error entered at 10.0s stays on screen until Time.time
                // passes 11.0s.
                if(Time.time > typeTime+1)
                {
                    _type = Type.Find;
                }
                break;
        }
        
        if(type!=_type)
        {
            type = _type;
            // Recording the time of every change is what the one-second Error check above measures
            // from.
            typeTime = Time.time;
            if(type==Type.Found)
            {
                city = new UIGeoCityButtonList.CityInfo(g.city, g.country, g.lat, g.lon);
                if(onCityFound!=null)onCityFound();
                UpdateCityText();
            }
            UpdateType();
        }
    }
       
    void UpdateType()
    {
        T_City.gameObject.SetActive(false);
        T_Find.gameObject.SetActive(false);
        T_Finding.gameObject.SetActive(false);
        T_Error.gameObject.SetActive(false);

        switch(type)
        {
            case Type.Find:     T_Find.gameObject.SetActive(true);  break;
            case Type.Finding:  T_Finding.gameObject.SetActive(true);  break;
            case Type.Error:    T_Error.gameObject.SetActive(true);  break;
            case Type.Found:    T_City.gameObject.SetActive(true); break;
        }
    }

    public override void UpdateCityText()
    {
        string topic = LocalizationManager.GetTranslation("ui/location/myLocation"); 

        string strCity = "";
        // With an empty name only the title is shown; otherwise the name goes on a second line in
        // half-transparent white.
        if(city.name!=string.Empty)strCity = city.name;
        if(strCity!="")strCity = "\n<color=#FFFFFF80>"+strCity+"</color>";

        T_City.text = topic + strCity;
    }

    protected override void ActionClick() 
    {
        // This override does not call the base, so a CityButtonAction assigned to this button is
        // not invoked by its clicks.
        switch(type)
        {
            case Type.Find:
            case Type.Error:
            case Type.Found:
                Control.A.geo.SetAuto();
            break;
        }    
    }

    void LateUpdate()
    {
        // Polling only while in Error lets the one-second fallback to Find happen without a new
        // status event.
        if(type==Type.Error)LocationStatusChanged();
    }

	public enum Type
    {
        Find,
        Finding,
        Found,
        Error
    }

    public event System.Action onCityFound;
}
