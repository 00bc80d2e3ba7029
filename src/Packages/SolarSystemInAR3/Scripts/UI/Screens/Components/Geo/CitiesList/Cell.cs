/*
 * Scroller cell that shows one city's name and country and passes button clicks to that city's
 * triggerAction. Each frame it copies the city's sel flag to the button's highlight. Set must be
 * called before the cell updates, because LateUpdate reads city without a null check.
 */
using System;
using com.soreuze.aspectratiocontroller;
using static DrariFen.SSS3.UI.Screens.Components.Geo.CitiesList.Control;
using EnhancedUI.EnhancedScroller;
using DrariFen.SSS3.UI.Screens;
using DrariFen.UI;
using TMPro;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Geo.CitiesList
{
    [RequireComponent(typeof(UIButton))]
    public class Cell : EnhancedScrollerCellView
    {
        public TextMeshProUGUI fieldCity;
        public TextMeshProUGUI fieldCountry;

        [NonSerialized]
        public City city;
        private UIButton button;

	    void Awake()
	    {
		    if (button == null)
		        button = GetComponent<UIButton>();
		    button.onClick += OnClick;
	    }

	    public void Set(City _city)
	    {
		    city = _city;

		    fieldCity.text = city.cityName;
		    fieldCountry.text = city.countryName;

		    // Names the object after the city; OnDisable renames it to EmptyCell.
		    name = "Cell_" + city.cityName + "_" + city.countryName;
	    }

	    void OnDisable()
	    {
		    gameObject.name = "EmptyCell";
	    }

	    void OnClick()
	    {
		    if (city != null && city.triggerAction != null)
			    city.triggerAction(city);
	    }

	    void LateUpdate()
	    {
		    if (button == null)
			    button = GetComponent<UIButton>();
		    button.sel.v = city.sel;
	    }
    }
}
