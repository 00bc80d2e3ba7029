/*
 * Shows a row of consecutive years centered on the current local year and marks that year as
 * selected. Create builds the cells from a prefab as children of this object. Awake subscribes to
 * their clicks. Each date update relabels them. Clicking a year pauses playback and moves the date
 * to that year, keeping the month, day and time.
 */
using UnityEngine;

public class UIYearList : MonoBehaviour
{
	public int cellCount = 5;

	public UIYearListCell prefabCell;

	public UIYearListCell[] cells;

	/// <summary>
	/// Destroys any existing cells first, so calling Create again never leaves extra children
	/// behind.
	/// </summary>
	public void Create() {
		Clear();

		cells = new UIYearListCell[cellCount];
		for( int i = 0; i < cellCount; i++ ) {
			UIYearListCell c = CreateCell();
			c.transform.SetParent( transform, false );
			c.name = "YearCell_" + i;
			cells[i] = c;
		}
	} 
	
	public void Clear() {
		if( cells != null ) {
			for( int i = 0, l = cells.Length; i < l; i++ ) {
				// DestroyImmediate removes the objects right away instead of at the end of the
				// frame.
				if( cells[i] != null )  DestroyImmediate( cells[i].gameObject );
			}
		}
		
		cells = null;
	}

	/// <summary>
	/// Iterates the cells without a null check, so the array must already be filled, for example by
	/// Create, before this object wakes.
	/// </summary>
	void Awake() {
		foreach( UIYearListCell c in cells ) {
			c.onCellClick += CellClick;
		}
	}
	
	void OnEnable() {
		Control.A.date.OnUpdateDate -= OnUpdateDate; 
		Control.A.date.OnUpdateDate += OnUpdateDate; 
		
		OnUpdateDate();
	}
	
	void OnDisable() {
		Control.A.date.OnUpdateDate -= OnUpdateDate; 
	}

	public void OnUpdateDate() {
		if( cells == null ) return;

		System.DateTime date = Control.A.date.DateLocal;
		int currentYear = date.Year;

		// With 5 cells and year Y, the cells show Y-2 through Y+2, with Y at index 2. With 4 cells
		// they show Y-2 through Y+1.
		int firstYear = currentYear - cells.Length / 2;

		for( int i = 0; i < cells.Length; i++ ) {
			UIYearListCell cell = cells[i];
			cell.SetYear( firstYear + i );
			cell.stats.sel.v = cell.year == currentYear;
		}
	}

	UIYearListCell CreateCell() {
		return (UIYearListCell)Instantiate( prefabCell );
	}

	void ClearDatePlay() {
		if (Control.A.date.playType != DateControl.PlayType.Pause) Control.A.date.SetPlayType( DateControl.PlayType.Pause );
		if (Control.A.date.keepSameDayTime) Control.A.date.keepSameDayTime = false;
	}

	void CellClick( UIYearListCell cell ) {
		ClearDatePlay();

		System.DateTime date = Control.A.date.DateLocal;
		// Clicking the year already shown changes nothing beyond pausing playback.
		if (cell.year == date.Year) return;
		
		// The day is clamped to the target month. Day 29 of February becomes 28 in a year without
		// a leap day.
		int day = Mathf.Min( date.Day, System.DateTime.DaysInMonth( cell.year, date.Month ) );
		System.DateTime dateNew = new System.DateTime( cell.year, date.Month, day, date.Hour, date.Minute, date.Second, 0, System.DateTimeKind.Utc );
		Control.A.date.SetDateLocal( dateNew );
	}
}
