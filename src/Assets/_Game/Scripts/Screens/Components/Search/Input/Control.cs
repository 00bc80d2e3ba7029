/*
 * Runs the search screen. InputChanged only records the text as a pending search; LateUpdate runs
 * it, trims weak matches, rebuilds or refreshes the result cells and sizes them to the list area.
 * LateUpdate also handles the arrow, return and tab keys. Clicking a cell, pressing return on a
 * selected cell or submitting the field sends the chosen target to the engine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

using DG.Tweening;

using DrariFen.SSS3.UI.Screens.Components.Search.Panels;
using DrariFen.SSS3.UI.Screens.Components.Search.Input;

using SearchTarget = DrariFen.UI.SearchNames.SearchTarget;
using com.kleberswf.lib.core;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Input {
	public class Control : DrariFen.UI.ItemsListInstancer<Cell> {
		public SSS3Engine engine;
		public View view { get { return engine.view; } }
		public TMP_InputField inputField;
		string searchNamePending = "";
		string searchName = "";
		/// <summary>
		/// Set only when a non-empty search runs. Pending searches therefore wait until half a
		/// second after the previous search, not after each keystroke; the initial -1 lets the
		/// first one run at once.
		/// </summary>
		float searchTime = -1f;
		public LayoutElement inputFieldCell;
		public GameObject infoHolder;
		/// <summary>
		/// Used only to estimate how many rows fit; one of those rows is reserved for the input
		/// field.
		/// </summary>
		const float DefaultCellHeight = 110f;
		const int MinSearchLength = 2;
		bool searchPending = false;
		List<SearchTarget> targets;
		bool pendingFocusInput;
		void Awake() {
			inputField.onValueChanged.AddListener(InputChanged);
			inputField.onSubmit.AddListener(InputSubmit);
		}
		void OnEnable() {
			DeselectCells();
			FocusInput();
			// sometimes focus fails, so retry later as sometimes textfield is not interactable yet
			pendingFocusInput = true;
		}
		void OnDisable() {
			// Clearing the text fires InputChanged, which may mark a search pending. The resets
			// after it undo that, so this order must stay.
			inputField.text = "";
			searchPending = false;
			searchNamePending = "";
			searchName = "";
			targets = null;
			ClearItems();
		}
		void LateUpdate() {
			DrariFen.UI.SearchNames.Init(view);
			// The retry waits until the enclosing CanvasGroup is interactable. Without a
			// CanvasGroup the retry is dropped.
			if (pendingFocusInput) {
				var canvasGroup = inputField.GetComponentInParent<CanvasGroup>();
				if (canvasGroup == null) {
					pendingFocusInput = false;
				} else if (canvasGroup.interactable) {
					pendingFocusInput = false;
					FocusInput();
				}
			}
			var parentRT = itemsParent.GetComponent<RectTransform>();
			// A collapsed list area removes every cell and hides the input row. The rest of the
			// frame is skipped, so a pending search waits as well.
			if (parentRT.rect.height <= 0) {
				ClearItems();
				inputFieldCell.gameObject.SetActive(false);
				return;
			}
			if (!(inputFieldCell.gameObject.activeSelf)) {
				inputFieldCell.gameObject.SetActive(true);
			}
			// A 660-unit area gives round(6) - 1 = 5 result rows plus the input row.
			int visibleCells = Mathf.RoundToInt(parentRT.rect.height / DefaultCellHeight) - 1;
			bool updateItems = false;
			if (searchPending && Time.time > searchTime + 0.5f) {
				searchPending = false;
				searchName = searchNamePending;
				searchNamePending = "";
				updateItems = true;
				if (!(string.IsNullOrEmpty(searchName))) {
					// These words act before the search: each returns to the previous screen, then
					// locks, unlocks or clears Unity's cache. The word is still searched
					// afterwards.
					if (searchName.ToLower() == "adminlock") {
						engine.ui.SetScreenBack();
						Singleton<UnlockDesktop>.Instance.Lock();
					} else if (searchName.ToLower() == "adminunlock") {
						engine.ui.SetScreenBack();
						Singleton<UnlockDesktop>.Instance.Unlock();
					} else if (searchName.ToLower() == "clearcache") {
						engine.ui.SetScreenBack();
						Caching.ClearCache();
					}
					searchTime = Time.time;
					targets = DrariFen.UI.SearchNames.Search(view, searchName);
				} else {
					targets = null;
				}
			}
			// The count shown is the smaller of the fitting rows and the result count, and 0 when
			// there are no results.
			int showCount = visibleCells;
			if (targets == null)
			{
				showCount = 0;
			} else if (showCount > targets.Count) {
				showCount = targets.Count;
			}
			if (showCount > 0) {
				// Trim longer distance matches
				// Matches next to the same length are not trimmed
				for (int i = 0; i < showCount && i < targets.Count; i++) {
					if (targets[i].dist > Mathf.CeilToInt(searchName.Length * 0.5f)) {
						showCount = i;
						break;
					}
				}
			}
			if (items.Count != showCount) {
				updateItems = true;
			}
			// When the results fill every row, the input row and the cells share the height
			// flexibly. Otherwise each gets a fixed area/(rows+1), e.g. 660/6 = 110.
			float singleHeight = parentRT.rect.height / (visibleCells + 1);
			bool useScaleMode = showCount >= visibleCells;
			inputFieldCell.flexibleHeight = useScaleMode ? 1 : -1;
			inputFieldCell.preferredHeight = useScaleMode ? -1 : singleHeight;
			if (updateItems) {
				if (targets != null) {
					// Cells are recreated only when the count changes; otherwise the existing
					// cells are retargeted in place.
					if (items.Count != showCount) {
						ClearItems();
						for (int i = 0; i < showCount; i++) {
							Cell cell = AddItem();
							cell.onClickSelf = CellClick;
							cell.SetTarget(targets[i]);
						}
					} else {
						for (int i = 0; i < showCount; i++) {
							items[i].SetTarget(targets[i]);
						}
					}
					for (int i = 0; i < items.Count; i++) {
						items[i].layoutElement.flexibleHeight = useScaleMode ? 1 : -1;
						items[i].layoutElement.preferredHeight = useScaleMode ? -1 : singleHeight;
					}
				} else {
					ClearItems();
				}
				// The info holder appears only when no result is shown.
				infoHolder.gameObject.SetActive(showCount == 0);
			}
			if (UnityEngine.Input.GetKeyDown(KeyCode.DownArrow)) {
				SelectNextCell(1);
			} else if (UnityEngine.Input.GetKeyDown(KeyCode.UpArrow)) {
				SelectNextCell(-1);
			} else if (UnityEngine.Input.GetKeyDown(KeyCode.Return)) {
				ActionSelectedCell();
			} else if (UnityEngine.Input.GetKeyDown(KeyCode.Tab)) {
				FocusInput();
			}
		}

		void CellClick(Cell cell) {
			ActionTarget(cell.target);
		}

		void ActionTarget(Element.TargetIncludingConstellation target) {
			engine.SearchActionFromUI(target);
		}

		void InputChanged(string text) {
			DeselectCells();
			string compare = text.Length < MinSearchLength ? "" : text;
			if (searchName != compare) {
				searchNamePending = compare;
				searchPending = true;
			} else {
				searchNamePending = "";
				searchPending = false;
			}
		}

		public bool IsInputSelected() {
			return EventSystem.current.currentSelectedGameObject == inputField.gameObject;
		}

		void InputSubmit(string _) {
			// The first result runs only while at least one cell exists. Because of the trim
			// above, targets[0] is then a shown result; otherwise focus returns to the field.
			if (targets != null && targets.Count > 0 && items.Count > 0) {
				ActionTarget(targets[0]);
			} else {
				FocusInput();
			}
		}


		void FocusInput() {
			DeselectCells();
			// FocusInput on its own will give it highlight but no caret
			EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
			inputField.ActivateInputField();
		}
		/// <summary>
		/// Index -1 stands for the input field and -2 for no selection. Moving past either end
		/// wraps: Up from the field selects the last cell, and Down from the last cell returns to
		/// the field. With nothing selected, Down picks the field and Up the last cell.
		/// </summary>
		void SelectNextCell(int dir) {
			int selectIndex = -2;
			if (inputField.isFocused) {
				selectIndex = -1;
			} else {
				for (int i = 0; i < items.Count; i++) {
					if (items[i].sel.v) {
						selectIndex = i;
						break;
					}
				}
			}
			if (selectIndex != -2) {
				selectIndex += dir;
				if (selectIndex < -1) {
					selectIndex = items.Count - 1;
				} else if (selectIndex >= items.Count) {
					selectIndex = -1;
				}
			} else {
				if (dir == 1) {
					selectIndex = -1;
				} else if (dir == -1) {
					selectIndex = items.Count - 1;
				}
			}
			if (selectIndex != -2) {
				if (selectIndex == -1) {
					// FocusInput on its own will give it highlight but no caret
					EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
					inputField.ActivateInputField();
				} else {
					EventSystem.current.SetSelectedGameObject(items[selectIndex].gameObject, null);
				}
			}
			// Every sel flag is rewritten, so only the chosen cell stays marked; choosing the
			// field clears them all.
			for (int i = 0; i < items.Count; i++) {
				items[i].sel.v = i == selectIndex;
			}
		}
		void DeselectCells() {
			for (int i = 0; i < items.Count; i++) {
				items[i].sel.v = false;
			}
		}
		void ActionSelectedCell() { 
			for (int i = 0; i < items.Count; i++) {
				if (items[i].sel.v) {
					ActionTarget(items[i].target);
					break;
				}
			}
		}
	}
}
