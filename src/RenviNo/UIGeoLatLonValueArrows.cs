/*
 * Edits the geo position with six arrow controls: a hemisphere toggle, a whole-degree step and a
 * one-minute step, each for latitude and for longitude. Every change goes through
 * Control.A.geo.Set. The labels are re-read on each geo update or language change and show N/S and
 * E/W words with the degrees and minutes of the absolute values.
 */
using UnityEngine;
using I2.Loc;

public class UIGeoLatLonValueArrows : MonoBehaviour
{
    public TechUI_ValueArrow arrowLatDir;
    public TechUI_ValueArrow arrowLatDeg;
    public TechUI_ValueArrow arrowLatMin;
    public TechUI_ValueArrow arrowLonDir;
    public TechUI_ValueArrow arrowLonDeg;
    public TechUI_ValueArrow arrowLonMin;

    void Awake()
    {
        // Both arrows of a direction control do the same thing: they flip the sign.
        arrowLatDir.onLeft += ChangeLatDir;
        arrowLatDir.onRight += ChangeLatDir;
        arrowLonDir.onLeft += ChangeLonDir;
        arrowLonDir.onRight += ChangeLonDir;

        // Degree and minute steps change the magnitude within the current hemisphere. For example,
        // at latitude -10 the right arrow gives -11, one degree further south.
        arrowLatDeg.onRight += () => {AddLatToDir(1);};
        arrowLatDeg.onLeft += () => {AddLatToDir(-1);};
        arrowLonDeg.onRight += () => {AddLonToDir(1);};
        arrowLonDeg.onLeft += () => {AddLonToDir(-1);};
        
        arrowLatMin.onRight += () => {AddLatToDir(1f/60);};
        arrowLatMin.onLeft += () => {AddLatToDir(-1f/60);};
        arrowLonMin.onRight += () => {AddLonToDir(1f/60);};
        arrowLonMin.onLeft += () => {AddLonToDir(-1f/60);};
    }

    void ChangeLatDir()
    {
        Control.A.geo.Set(-Control.A.geo.lat,Control.A.geo.lon);
    }
    void ChangeLonDir()
    {
        Control.A.geo.Set(Control.A.geo.lat,-Control.A.geo.lon);
    }
    void AddLatToDir(float v)
    {
        // Keeps the sign and clamps the magnitude to 0..90, so steps stop at the equator or a
        // pole; for example, 89.5 plus 1 gives 90. Mathf.Sign of 0 is 1, so stepping up from 0
        // moves north.
        Control.A.geo.Set(Mathf.Sign(Control.A.geo.lat)*Mathf.Clamp(Mathf.Abs(Control.A.geo.lat)+v, 0, 90),Control.A.geo.lon);
    }
    void AddLonToDir(float v)
    {
        // The same rule for longitude, with the magnitude clamped to 0..180.
        Control.A.geo.Set(Control.A.geo.lat,Mathf.Sign(Control.A.geo.lon)*Mathf.Clamp(Mathf.Abs(Control.A.geo.lon)+v, 0, 180));
    }

    void OnEnable()
	{
        Control.A.geo.onUpdateGeo -= OnGeoChange;
        Control.A.geo.onUpdateGeo += OnGeoChange;
        LocalizationManager.OnLocalizeEvent -= OnGeoChange;
        LocalizationManager.OnLocalizeEvent += OnGeoChange;
        OnGeoChange();
    }
    void OnDisable()
	{
        Control.A.geo.onUpdateGeo -= OnGeoChange;
        LocalizationManager.OnLocalizeEvent -= OnGeoChange;
    }

    void OnGeoChange()
    {                
        float lat = Control.A.geo.lat;
        float lon = Control.A.geo.lon;
        
        // Zero counts as north or east.
        arrowLatDir.SetText(lat >= 0 ? LocalizationManager.GetTranslation("basics/dirs/north") : LocalizationManager.GetTranslation("basics/dirs/south"));
        arrowLonDir.SetText(lon >= 0 ? LocalizationManager.GetTranslation("basics/dirs/east") : LocalizationManager.GetTranslation("basics/dirs/west"));

        lat = Mathf.Abs(lat);
        lon = Mathf.Abs(lon);

        // Whole degrees are the floor of the absolute value. D2 pads to two digits, while
        // three-digit longitudes such as 118 print in full.
        int latD = Mathf.FloorToInt(lat);
        int lonD = Mathf.FloorToInt(lon);

        arrowLatDeg.SetText(latD.ToString("D2")+"<sup>O</sup>");
        arrowLonDeg.SetText(lonD.ToString("D2")+"<sup>O</sup>");

        // The remaining fraction times 60, rounded, gives the minutes. For example, 55.752224
        // gives 55 degrees and 0.752224*60=45.13, shown as 45'.
        int latM = Mathf.RoundToInt((lat-latD)*60);
        int lonM = Mathf.RoundToInt((lon-lonD)*60);

        arrowLatMin.SetText(latM.ToString("D2")+"'");
        arrowLonMin.SetText(lonM.ToString("D2")+"'");
    }
}
