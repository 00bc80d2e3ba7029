/*
 * Button that carries a date and a localization path, and passes itself to buttonAction when
 * clicked. SetDate stores the date and writes it as day, month name and year in local time.
 */
using System;
using UnityEngine;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.BodyDates {
public class Button : UIButton
{
    public TMPro.TextMeshProUGUI fieldType;
    public TMPro.TextMeshProUGUI fieldDate;

    [NonSerialized]
    public string localizedTypePath;

    [NonSerialized]
    public DateTime date;

    [NonSerialized]
    public bool dateIsNow;

    public System.Action<Button> buttonAction;

    void Awake() {
        onClick += OnClick;
    }

    void OnClick() {
        if (buttonAction != null) {
            buttonAction(this);
        }
    }

    public void SetDate(DateTime _date, bool _dateIsNow = false) {
        date = _date;
        dateIsNow = _dateIsNow;

        DateTime dateLocal = date.ToLocalTime();
        // DateTime months are 1-based, so March maps to index 2 in monthNames.
        fieldDate.text = dateLocal.Day + " " + UIDateTimeTexts.monthNames[dateLocal.Month - 1] + " " + dateLocal.Year;
    }
}
}
