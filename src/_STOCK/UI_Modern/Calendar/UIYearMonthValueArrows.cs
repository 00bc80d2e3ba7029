/*
 * Shows the month name and the four-digit year on a value-arrow control, whose left and right
 * events other scripts use.
 */
using UnityEngine;
using TMPro;

[RequireComponent( typeof(TechUI_ValueArrow) )]
public class UIYearMonthValueArrows : MonoBehaviour
{
	public TechUI_ValueArrow valueArrow {
		// The component is fetched on every access. RequireComponent ensures it exists.
		get{ return GetComponent<TechUI_ValueArrow>(); }
	}

	public TextMeshProUGUI T_Month;
	public TextMeshProUGUI T_Year;
	
	private System.DateTime date;

	public void SetDate(System.DateTime _date) {
		// Only a change of year or month redraws. The day is ignored.
		if( date.Year == _date.Year && date.Month == _date.Month ) return;
		date = _date;

		UpdateDate();
	}
	
	private void UpdateDate() {
		T_Year.text = date.Year.ToString( "D4" );
		UpdateText();
	}

	private void UpdateText() {
		// Reads the full month name, so it follows the current language. It runs again on every
		// language change.
		T_Month.text = DateTimeTexts.MonthNames[ date.Month - 1 ];
	}

	void OnEnable() {
		DateTimeTexts.OnUpdateLocalizationTexts -= UpdateText;
		DateTimeTexts.OnUpdateLocalizationTexts += UpdateText;

		UpdateText();
	}

	void OnDisable() {
		DateTimeTexts.OnUpdateLocalizationTexts -= UpdateText;
	}
}
