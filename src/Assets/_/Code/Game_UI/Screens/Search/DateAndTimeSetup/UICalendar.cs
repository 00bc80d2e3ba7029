/*
 * Month grid. Create builds seven rows: the first holds seven day-name cells and the other six
 * hold 42 day cells, and Clear destroys them. SetDate fills the grid for the shown month, padding
 * with faded cells from the neighbouring months, then marks the cell matching the actual date as
 * selected. Clicks on a day cell are forwarded as year, month and day through onDateClick. The
 * year, month and day fields cache what is shown, so refills happen only when those values change.
 */
using UnityEngine;
using TMPro;
using System;

public class UICalendar : MonoBehaviour {
	public GameObject prefabRow;
	public UICalendarCellDayName prefabCellDayName;
	public UICalendarCell prefabCell;
	public GameObject[] rows;
	public UICalendarCellDayName[] cellsDayNames;
	public UICalendarCell[] cellsDays;
	public delegate void DateClickDelegate(int year, int month, int day);
	public event DateClickDelegate onDateClick;
	DateTime date;
	DateTime dateAct;
	int year = -1;
	int month = -1;
	int day = -1;

	public void Clear()
	{
		if(cellsDayNames != null)
		{
			int num = cellsDayNames.Length;
			for(int i = 0; i < num; i ++)
				if(cellsDayNames[i] != null)
					DestroyImmediate(cellsDayNames[i].gameObject);
		}
		if(cellsDays != null)
		{
			int num = cellsDays.Length;
			for(int i = 0; i < num; i ++)
				if(cellsDays[i] != null)
					DestroyImmediate(cellsDays[i].gameObject);
		}
		if(rows != null)
		{
			int num = rows.Length;
			for(int i = 0; i < num; i ++)
				if(rows[i] != null)
					DestroyImmediate(rows[i].gameObject);
		}
		
		rows = null;
		cellsDayNames = null;
		cellsDays = null;
		// Setting -1 forces the next SetDate to refill the grid.
		year = -1;
		month = -1;
		day = -1;
	}
	public void Create()
	{
		Clear();
		rows = new GameObject[7];
		cellsDayNames = new UICalendarCellDayName[7];
		// Six weeks of seven days, enough for any month's layout.
		cellsDays = new UICalendarCell[42];
		
		for(int i = 0; i < 7; i ++)
		{
			var row = CreateRow();
			row.transform.SetParent(transform, false);
			row.name = "Row_" + i;
			rows[i] = row;
		}
		for(int i = 0; i < 7; i ++)
		{
			var cell = CreateCellDayName();
			cell.transform.SetParent(rows[0].transform, false);
			cell.name = "Cell_DayName_" + i;
			cell.SetDay(i);
			cellsDayNames[i] = cell;
		}
		for(int i = 0; i < 42; i ++)
		{
			var cell = CreateCell();
			// Day cell i goes to row 1 + i/7; for example, cell 8 sits in row 2.
			cell.transform.SetParent(rows[1 + (i / 7)].transform, false);
			cell.name = "Cell_Day_" + i;
			cell.SetType(UICalendarCell.Type.Normal);
			cellsDays[i] = cell;
		}
	}
	GameObject CreateRow()
	{
		return Instantiate(prefabRow);
	}
	UICalendarCellDayName CreateCellDayName()
	{
		return Instantiate(prefabCellDayName);
	}
	UICalendarCell CreateCell()
	{
		return Instantiate(prefabCell);
	}
	void Awake()
	{
		// Subscribes to the cells that already exist when the component wakes.
		foreach(var cd in cellsDays)
		{
			cd.onCellClick += CellClick;
		}
	}

// DATE -----------------------
	public void SetDate(DateTime _date, DateTime _dateAct)
	{
		date = _date;
		dateAct = _dateAct;
		UpdateYearAndMonth();
		UpdateDay();
	}
	void UpdateYearAndMonth()
	{
		if(month == date.Month && year == date.Year)
			return;
		
		month = date.Month;
		year = date.Year;
		// Reset so UpdateDay re-marks the selection in the refilled grid.
		day = -1;
		
		int dateDay = date.Day;
		
		// Weekday of the 1st. Sunday's 0 becomes 7, so weeks start on Monday and the leading
		// padding count is day_of_week - 1.
		int day_of_week = (int) date.AddDays(1 - dateDay).DayOfWeek;
		if(day_of_week == 0)
		  day_of_week = 7;
		
		int days_in_month_date = DateTime.DaysInMonth(date.Year, date.Month);
		
		// The day before the 1st and the 1st of the following month, used for the padding months.
		var dateLast = date.AddDays(-dateDay);
		var dateNext = date.AddDays(days_in_month_date - dateDay + 1);
		
		int yearLast = dateLast.Year;
		int yearNext = dateNext.Year;
		int monthLast = dateLast.Month;
		int monthNext = dateNext.Month;
		
		int days_in_month_last = DateTime.DaysInMonth(dateLast.Year, dateLast.Month);
		
		int cell_num = day_of_week - 1;
		int cell_act = 0;
		for(int i = 0; i < cell_num; i ++)
		{
			cellsDays[cell_act].SetType(UICalendarCell.Type.Fade);
			// Example: a month starting on Wednesday gets 2 leading cells, and after a 30-day
			// month they show 29 and 30.
			cellsDays[cell_act].SetDate(days_in_month_last - cell_num +i + 1, monthLast, yearLast);
			cell_act ++;
		}
		for(int i = 0; i < days_in_month_date; i ++)
		{
			cellsDays[cell_act].SetType(UICalendarCell.Type.Normal);
			cellsDays[cell_act].SetDate(i + 1, month, year);
			cell_act ++;
		}
		// Fills the rest of the 42 cells. A 31-day month starting on Sunday uses 6 + 31 = 37
		// cells, leaving 5 cells numbered 1 to 5 from the next month.
		int days_next = cellsDays.Length - cell_act;
		for(int i = 0; i < days_next; i ++)
		{
			cellsDays[cell_act].SetType(UICalendarCell.Type.Fade);
			cellsDays[cell_act].SetDate(i + 1, monthNext, yearNext);
			cell_act ++;
		}
	}
	void UpdateDay()
	{
		// Skips when the actual day number is unchanged.
		if(day == dateAct.Day)
			return;
		day = dateAct.Day;
		
		int month = dateAct.Month;
		int year = dateAct.Year;
		
		for(int i = 0; i < cellsDays.Length; i ++)
		{
			var cell = cellsDays[i];
			// Day number, month and year must all match, so a faded neighbouring cell with the
			// same number is not marked.
			cell.stats.sel.v = (cell.day == day && cell.month == month && cell.year == year);
		}
	}
	void CellClick(UICalendarCell cell)
	{
		if(onDateClick != null)
		{
			onDateClick(cell.year, cell.month, cell.day);
		}
	}
}
