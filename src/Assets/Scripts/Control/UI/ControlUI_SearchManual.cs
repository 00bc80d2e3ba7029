/*
 * Runs a free-text search box whose results are shown as a pooled column of cells sized to the
 * holder. InputChanged records the typed text as pending, and Update runs SearchNames.A.Search at
 * most once per half second with the latest pending text, then rebuilds or refills the cells from
 * the results. Arrow keys cycle keyboard focus between the input field and the cells. Return on a
 * highlighted cell, Enter in the field or a click passes a result to onSearch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using TMPro;

using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using I2.Loc;

public class ControlUI_SearchManual : MonoBehaviour {

	public LayoutElement inputFieldHolder;
	public TMP_InputField inputField;
	public RectTransform cellsHolder;
	public ControlUI_SearchManualCell cellPrefab;

	/// <summary>
	/// Inactive cells kept for reuse, while cells holds the visible ones in result order.
	/// </summary>
	private List<ControlUI_SearchManualCell> cellsPool = new List<ControlUI_SearchManualCell>();
	private List<ControlUI_SearchManualCell> cells = new List<ControlUI_SearchManualCell>();

	private float defaultCellHeight = 110;

	private SearchNames.Result[] results;
	private int minSearchLength = 2;

	private string searchNamePending = "";
	private string searchName = "";
	/// <summary>
	/// Time of the last search run; -1 lets the first search run at once.
	/// </summary>
	private float searchTime = -1;
	private bool searchPending;

	public Action<SearchNames.Result> onSearch;

	void Awake() {
		inputField.onValueChanged.AddListener(InputChanged);
		inputField.onSubmit.AddListener(InputSubmit);
	}

	void OnEnable() {
		DeselectCells();
		FocusInput();
	}

	void OnDisable() {
		inputField.text = "";
		searchPending = false;
		searchNamePending = "";
		searchName = "";
		results = null;
		ClearCells();
	}

	void Update() {
		
		// One row's height is left for the input field: 550 px / 110 rounds to 5, which gives 4
		// result rows.
		int maxRows = Mathf.RoundToInt(cellsHolder.rect.height/defaultCellHeight)-1;
		
		bool updateCells = false;
		// Throttle: pending text waits until half a second after the previous search, and only the
		// latest text is searched, so intermediate keystrokes are skipped.
		if(searchPending && Time.time > searchTime + .5f) {
			searchPending = false;
			searchName = searchNamePending;
			searchNamePending = "";
			updateCells = true;
			if(!String.IsNullOrEmpty(searchName)) {
				searchTime = Time.time;
				results = SearchNames.A.Search(searchName, maxRows);
			} else {
				// Empty text clears the results without resetting the timer.
				results = null;
			}
		}

		int count = maxRows;
		if(results==null) {
			count = 0;
		} else if(count > results.Length) {
			count = results.Length;
		}

		if(cells.Count != count)
			updateCells = true;

		float cellHeight = cellsHolder.rect.height/(maxRows+1);
		// When the results fill every row, the field and the cells share the height evenly;
		// otherwise each takes one row height, holder height / (maxRows + 1).
		bool expandInputField = count >= maxRows;
		inputFieldHolder.flexibleHeight = expandInputField ? 1 : -1;
		inputFieldHolder.preferredHeight = expandInputField ? -1 : cellHeight;

		if(updateCells) {
			if(results!=null) {

				// A changed count returns all cells to the pool and adds them again in result
				// order, while an equal count refills the existing cells in place.
				if(cells.Count != count) {
					ClearCells();
					for(int i=0; i<count; i++) {
						AddCell(results[i], searchName);
					}
				} else {
					for(int i=0; i<count; i++) {
						cells[i].SetResult(results[i], searchName);
					}
				}

				for(int i=0; i<cells.Count; i++) {
					LayoutElement le = cells[i].GetComponent<LayoutElement>();
					le.flexibleHeight = expandInputField ? 1 : -1;
					le.preferredHeight = expandInputField ? -1 : cellHeight;
				}

			} else {
				ClearCells();
			}
		}

		if(Input.GetKeyDown(KeyCode.DownArrow)) {
			SelectNextCell(1);
			return;
		} else if(Input.GetKeyDown(KeyCode.UpArrow)) {
			SelectNextCell(-1);
			return;
		} else if(Input.GetKeyDown(KeyCode.Return)) {
			ActionSelectedCell();
			return;
		} else if(Input.GetKeyDown(KeyCode.Tab)) {
			FocusInput();
			return;
		}
	}

	private void InputChanged(string text) {
		DeselectCells();
		// Text shorter than two characters counts as empty, which clears the results; a value
		// equal to the current search cancels any pending one.
		string searchName = text.Length<minSearchLength ? "" : text;
		if(this.searchName!=searchName) {
			searchNamePending = searchName;
			searchPending = true;
		} else {
			searchNamePending = "";
			searchPending = false;
		}
	}

	private void InputSubmit(string text) {
		if(results!=null && results.Length>0) {
			if(onSearch!=null)
				onSearch(results[0]);
		} else {
			FocusInput();
		}
	}

	private void FocusInput() {
		DeselectCells();
		EventSystem.current.SetSelectedGameObject(inputField.gameObject);
	}

	private void SelectNextCell(int dir) {
		// -1 stands for the input field and -2 for nothing focused or highlighted.
		int sel = -2;
		if(inputField.isFocused) {
			sel = -1;
		} else {
			for(int i=0; i<cells.Count; i++) {
				if(cells[i].button.stats.sel.v) {
					sel = i;
					break;
				}
			}
		}
		if(sel != -2) {
			sel += dir;
			// Selection wraps: with 3 cells, down from cell 2 goes to the field (-1), and up from
			// the field goes to cell 2.
			if(sel<-1) {
				sel = cells.Count-1;
			} else if(sel>=cells.Count) {
				sel = -1;
			}
		} else {
			// Without a current position, down focuses the field and up focuses the last cell.
			if(dir==1) {
				sel = -1;
			} else if(dir==-1) {
				sel = cells.Count-1;
			}
		}
		if(sel != -2) {
			if(sel==-1) {
				EventSystem.current.SetSelectedGameObject(inputField.gameObject);
			} else {
				EventSystem.current.SetSelectedGameObject(cells[sel].button.gameObject);
			}
		}

		for(int i=0; i<cells.Count; i++) {
			cells[i].button.stats.sel.v = i==sel;
		}
	}

	private void DeselectCells() {
		for(int i=0; i<cells.Count; i++) {
			cells[i].button.stats.sel.v = false;
		}
	}

	private void ActionSelectedCell() {
		if(onSearch!=null) {
			for(int i=0; i<cells.Count; i++) {
				if(cells[i].button.stats.sel.v) {
					onSearch(cells[i].result);
				}
			}
		}
	}

	private void ClearCells() {
		foreach(ControlUI_SearchManualCell cell in cells) {
			cell.gameObject.SetActive(false);
			cell.name = "EmptyCell";
			cellsPool.Add(cell);
		}
		cells.Clear();
	}

	private ControlUI_SearchManualCell AddCell(SearchNames.Result result, string searchName) {
		ControlUI_SearchManualCell cell;
		if(cellsPool.Count>0) {
			cell = cellsPool[0];
			cellsPool.RemoveAt(0);
		} else {
			cell = Instantiate(cellPrefab);
			// Passing false for worldPositionStays keeps the prefab's local layout under the
			// holder.
			cell.transform.SetParent(cellsHolder, false);
		}
		cell.onButton = ButtonClick;
		cells.Add(cell);

		cell.SetResult(result, searchName);
		// Moving the cell to the end keeps sibling order, and so layout order, the same as result
		// order.
		cell.transform.SetAsLastSibling();
		cell.gameObject.SetActive(true);

		return cell;
	}

	private void ButtonClick(SearchNames.Result result) {
		if(onSearch!=null)
			onSearch(result);
	}
}
