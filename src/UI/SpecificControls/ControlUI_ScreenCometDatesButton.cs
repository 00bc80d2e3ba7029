/*
 * Shows one comet date, with its localized type name and its day, month name and year in local
 * time, and passes itself to DateButtonAction when clicked. Its texts refresh on SetCometDate, on
 * enable, and on both localization events while enabled.
 */
using UnityEngine;

public class ControlUI_ScreenCometDatesButton : TechUI_ButtonHover {
	public TMPro.TextMeshProUGUI		T_Topic;
	public TMPro.TextMeshProUGUI		T_Date;

	public CometDatesList.Date			date;

	public CometDatesButtonActionDelegate DateButtonAction;
	public delegate void CometDatesButtonActionDelegate (ControlUI_ScreenCometDatesButton DateButton);
	
	protected override void Start () {
		base.Start();
		// The click handler is added in Start, so only once per lifetime.
		onClick += OnClick;
	}

	public void SetCometDate (CometDatesList.Date _date) {
		// The same date reference skips the text refresh.
		if (date == _date) {
			return;
		}

		date = _date;
		UpdateTextTopic();
		UpdateTextDate();
	}

	protected override void OnEnable () {
		base.OnEnable();

		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTextTopic;
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateTextTopic;

		DateTimeTexts.OnUpdateLocalizationTexts -= UpdateTextDate;
		DateTimeTexts.OnUpdateLocalizationTexts += UpdateTextDate;

		UpdateTextTopic();
		UpdateTextDate();
	}

	protected override void OnDisable () {
		base.OnDisable();
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTextTopic;
		DateTimeTexts.OnUpdateLocalizationTexts -= UpdateTextDate;
	}

	private void UpdateTextTopic () {
		T_Topic.text = date.GetTypeNameLocalized();
	}

	private void UpdateTextDate () {
		if (date == null) {
			return;
		}
		System.DateTime localDT = date.utc.ToLocalTime();

		// Month is 1-based, so month 3 reads MonthNames[2].
		T_Date.text = localDT.Day + " " + DateTimeTexts.MonthNames[localDT.Month-1] + " " + localDT.Year;
	}

	private void OnClick () {
		if (DateButtonAction != null) {
			DateButtonAction(this);
		}
	}
}
