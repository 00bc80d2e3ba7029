/*
 * Base city button. It shows the city name followed by the country in half-transparent white, and
 * on a click of its required UI_Stats_Element it passes itself to CityButtonAction. Subclasses can
 * replace both the click handling and the text.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(UI_Stats_Element))]
public class UIGeoCityButton : MonoBehaviour
{
    public TextMeshProUGUI T_City;
    public delegate void CityButtonActionDelegate(UIGeoCityButton button);
    public CityButtonActionDelegate CityButtonAction = null;
    public UIGeoCityButtonList.CityInfo city;

    UI_Stats_Element _statsElement;
    public UI_Stats_Element statsElement
    {
        get
        {
            // The element is looked up once and cached; stats is then cached from this element on
            // first access.
            if(_statsElement == null)
            {
                _statsElement = GetComponent<UI_Stats_Element>();
            }
            return _statsElement;
        }
    }

    UI_Stats _stats;
	public UI_Stats stats
	{
		get
		{
			if(_stats==null && statsElement!=null)
			{
				_stats = statsElement.stats;
			}
			return _stats;
		}
	}
    
    void Awake() 
    {
        // The click is hooked in Awake, so routing exists before the first enable.
        statsElement.onClick += ActionClick;
    }

    protected virtual void ActionClick() 
    {
        if(CityButtonAction!=null)CityButtonAction(this);
    }

    public void SetCity(UIGeoCityButtonList.CityInfo _city)
    {
        city = _city;
        UpdateCityText();
    }

	public virtual void UpdateCityText()
    {
        T_City.text = city.name + " <color=#FFFFFF80>" + city.country+"</color>";
    }
}
