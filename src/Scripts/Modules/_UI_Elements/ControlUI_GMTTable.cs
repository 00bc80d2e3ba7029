/*
 * Picker for the GMT offset, with auto and manual buttons plus a grid of cells for offsets -12 to
 * +12. CreateTable builds the rows and cells into the serialized arrays. At runtime OnEnable hooks
 * each cell to OnCellClick, which sets a manual offset. The date control's events then re-mark the
 * selected cell and the active mode button.
 */
using UnityEngine;

public class ControlUI_GMTTable : MonoBehaviour
{
	public UI_Stats_Element buttonAuto;
	public UI_Stats_Element buttonManual;
	public GameObject cellsParent;
	public GameObject prefabRow;
	public ControlUI_GMTTableCell prefabCell;
	public GameObject[] rows;
	public ControlUI_GMTTableCell[] cells;

	/// <summary>
	/// Starts at a value no cell holds, so the first OnUpdateDate always applies the selection.
	/// </summary>
	float gmtValue = -100;

	void Awake()
	{
		buttonAuto.onClick += () => {Control.A.date.SetGMTAuto();};
		buttonManual.onClick += () => {Control.A.date.SetGMTManual();};
	}
	
	void OnEnable()
	{
		if(cells!=null)
		{
			foreach(ControlUI_GMTTableCell cell in cells)
			{
				// The handler is assigned rather than added, so repeated enables do not stack
				// handlers.
				cell.onCellClick = OnCellClick;
			}
		}
		Control.A.date.OnUpdateDate -= OnUpdateDate;	
		Control.A.date.OnUpdateDate += OnUpdateDate;	
		Control.A.date.OnUpdateGMTType -= OnUpdateGMTType;
		Control.A.date.OnUpdateGMTType += OnUpdateGMTType;
		OnUpdateDate();
		OnUpdateGMTType();
	}
	void OnDisable()
	{
		Control.A.date.OnUpdateDate -= OnUpdateDate;	
		Control.A.date.OnUpdateGMTType -= OnUpdateGMTType;
	}
	void OnUpdateDate()
	{
		float offset = Control.A.date.GetGMTOffset();
		// Cells are re-marked only when the offset changes. Matching is exact float equality, so
		// an offset between whole hours marks no cell.
		if(gmtValue != offset)
		{
			gmtValue = offset;
			if(cells!=null)
			{
				foreach(ControlUI_GMTTableCell cell in cells)
				{
					cell.stats.sel.v = cell.value==gmtValue;
				}
			}
		}
    }
	void OnUpdateGMTType()
	{
		buttonAuto.stats.sel.v = Control.A.date.gmtType == DateControl.GMTType.Auto;
		buttonManual.stats.sel.v = Control.A.date.gmtType == DateControl.GMTType.Manual;
    }

	void OnCellClick(ControlUI_GMTTableCell cell)
	{
		Control.A.date.SetGMTManual(cell.value);
    }

	public void CreateTable()
	{
		ClearTable();
		// Layout: row 0 holds -12..-7 at indices 0..5, row 1 holds -6..-1 at 6..11, row 2 holds
		// only 0 at 12, row 3 holds +1..+6 at 13..18, and row 4 holds +7..+12 at 19..24, giving 25
		// cells.
		rows = new GameObject[5];
		cells = new ControlUI_GMTTableCell[25];
		rows[0] = CreateRowAndCells(6,0,-12,cells);
		rows[1] = CreateRowAndCells(6,6,-6,cells);
		rows[2] = CreateRowAndCells(1,12,0,cells);
		rows[3] = CreateRowAndCells(6,13,+1,cells);
		rows[4] = CreateRowAndCells(6,19,7,cells);
	}
	GameObject CreateRowAndCells(int cellCount, int cellKeyStart, int cellValueStart, ControlUI_GMTTableCell[] cells)
	{
		GameObject row = Instantiate(prefabRow);
		// Rows and cells take the parent's layer so they render with it.
		row.gameObject.layer = cellsParent.layer;
		row.transform.SetParent(cellsParent.transform,false);
		// For example, the arguments (6, 0, -12) give "GMTTable_Row_[-12]->[-7]", and a one-cell
		// row gives "GMTTable_Row_[0]".
		row.name = "GMTTable_Row_["+cellValueStart+"]"+(cellCount>1?"->["+(cellValueStart+cellCount-1)+"]":"");

		for (int i=0; i<cellCount; i++)
		{
			ControlUI_GMTTableCell cell = Instantiate(prefabCell);
			cell.gameObject.layer = cellsParent.layer;
			cell.transform.SetParent(row.transform,false);
			cell.name = "GMTTable_Cell_["+(cellValueStart+i)+"]";
			cell.SetValue(cellValueStart+i);
			// cellKeyStart is the index in the shared cells array where this row's cells begin.
			cells[cellKeyStart+i] = cell;
		}

		return row;
	}

	public void ClearTable()
	{
		if(cells!=null)
		{
			// Null entries are skipped. Cells are destroyed before their rows, and both arrays are
			// then dropped.
			for (int i = 0; i < cells.Length; i++) 
			if(cells[i]!=null)
			{
				DestroyImmediate(cells[i].gameObject);
			}
		}
		cells = null;

		if(rows!=null)
		{
			for (int i = 0; i < rows.Length; i++) 
			if(rows[i]!=null)
			{
				DestroyImmediate(rows[i].gameObject);
			}
		}
		rows = null;
    }
}
