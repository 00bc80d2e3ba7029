/*
 * Makes a clickable year label that forwards its clicks with itself as the argument, and shows the
 * year as four zero-padded digits.
 */
using UnityEngine;
using TMPro;

public class UIYearListCell : TechUI_ButtonHover 
{
	public delegate void CellClickDelegate( UIYearListCell cell );
	public event CellClickDelegate onCellClick = null;

	public TextMeshProUGUI T_Year;

	public int year = 0;

	void Awake() {
		onClick += CellClick;
	}

	void CellClick() {
		if( onCellClick != null ) onCellClick( this );
	}

	public void SetYear(int _year) {
		year = _year;

		T_Year.text = year.ToString( "D4" );
	}
}
