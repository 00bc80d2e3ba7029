/*
 * Shows one short weekday name, taken from the shared day table by index, where 0 is Monday. It
 * re-renders whenever the language changes while the cell is enabled.
 */
using UnityEngine;
using TMPro;

public class UICalendarCellDayName : MonoBehaviour
{
	public TextMeshProUGUI T_DayName;
	public int day = 0;

	public void SetDay(int _day) {
		day = _day;
		UpdateText();
	}

	private void UpdateText() {
		T_DayName.text = DateTimeTexts.DayNamesShort[day];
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
