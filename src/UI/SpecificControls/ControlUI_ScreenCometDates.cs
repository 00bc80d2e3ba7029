/*
 * Lists the dates of the selected comet as buttons, and a click jumps the simulation date there
 * and selects the comet. While enabled, it follows the selection's change event and the
 * localization event. Selecting a body that is not a comet leaves the previous comet and its
 * buttons in place. Buttons are recycled through a pool instead of being destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlUI_ScreenCometDates : MonoBehaviour {
	public UI_Stats_Element					ButtonClose;
	public System.Action					onButtonClose;

	public TMPro.TextMeshProUGUI			T_BodyTopic;

	public ControlUI_ScreenCometDatesButton buttonPrefab;
	public Transform						buttonsParent;

	private SolarBody								comet;
	private CometDatesList							cometDates;
	private List<ControlUI_ScreenCometDatesButton>	buttons = new List<ControlUI_ScreenCometDatesButton>();
	private List<ControlUI_ScreenCometDatesButton>	buttonsPool = new List<ControlUI_ScreenCometDatesButton>();

	private void Awake () {
		ButtonClose.onClick += () => { if (onButtonClose != null) { onButtonClose(); } };
	}

	private void OnEnable() {
		// Removing before adding keeps repeated enables from subscribing twice.
		Control.A.solarSystem.Selection.bodySel.change -= OnBodyChange;
		Control.A.solarSystem.Selection.bodySel.change += OnBodyChange;

		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateTopic;

		// Called at once so the panel matches a selection made while it was disabled.
		OnBodyChange();
	}

	private void OnDisable () {
		Control.A.solarSystem.Selection.bodySel.change -= OnBodyChange;

		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
	}
	
	private void OnBodyChange () {
		SolarBody body = Control.A.solarSystem.Selection.bodySel.v;
		if (body == null || body.type != SolarBody.Type.Comet) {
			return;
		}
		comet = body;
		// This is null when the comet has no CometDatesList, and UpdateButtons then only clears.
		cometDates = comet.GetComponent<CometDatesList>();
		UpdateTopic();
		UpdateButtons();
	}

	// --------------------------
	// Topic
	// --------------------------

	private void UpdateTopic () {
		T_BodyTopic.text = Control.A.solarSystem.GetBodyTopic(comet);
	}

	// --------------------------
	// Buttons
	// --------------------------

	private void UpdateButtons () {
		ButtonsClear();
		if (cometDates != null) {
			foreach (var d in cometDates.dates) {
				AddButton(d);
			}
		}
	}

	/// <summary>
	/// Returns every active button to the pool, hidden and renamed, and the date list is rebuilt
	/// from scratch afterward.
	/// </summary>
	private void ButtonsClear () {
		foreach (var b in buttons) {
			b.gameObject.SetActive(false);
			b.name = "ButtonEmpty";
			buttonsPool.Add(b);
		}
		buttons.Clear();
	}

	private void AddButton (CometDatesList.Date date) {
		ControlUI_ScreenCometDatesButton newButton;

		// Pooled buttons are reused first. A new instance is parented without keeping its world
		// position and gets the click handler once; reused buttons keep theirs.
		if (buttonsPool.Count > 0) {
			newButton = buttonsPool[0];
			buttonsPool.RemoveAt(0);
		} else {
			newButton = Instantiate(this.buttonPrefab) as ControlUI_ScreenCometDatesButton;

			newButton.transform.SetParent(buttonsParent, false);
			newButton.DateButtonAction = DateButtonClick;
		}

		buttons.Add(newButton);
		newButton.name = "Button_" + date.name;
		newButton.SetCometDate(date);
		// Moving each button last keeps the on-screen order the same as the order of the dates.
		newButton.transform.SetAsLastSibling();
		newButton.gameObject.SetActive(true);
	}

	private void DateButtonClick (ControlUI_ScreenCometDatesButton button) {
		if (onButtonClose != null) {
			onButtonClose();
		}
		// Unless the play type is OneTime, playback is switched to Pause before the date is set.
		if (Control.A.date.playType != DateControl.PlayType.OneTime) {
			Control.A.date.SetPlayType(DateControl.PlayType.Pause);
		}
		Control.A.date.SetDate(button.date.utc);
		// Uses the comet field, which holds the last comet selected.
		Control.A.sel.FindObject(comet);
	}
}
