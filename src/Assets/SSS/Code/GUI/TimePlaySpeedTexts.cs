/*
 * Writes the current time-play mode into sets of speed and direction labels. It recomputes
 * whenever DateControl reports a speed or play-type change, or the localization language changes.
 * Actual and Pause show only a translated label and hide the direction texts. Play picks the
 * largest time unit that fits the absolute speed and builds a signed string of value, translated
 * unit and a shortened word for second, plus a forward or backward text.
 */
using UnityEngine;
using TMPro;

public class TimePlaySpeedTexts : MonoBehaviour {
    
    public TextMeshProUGUI[] T_Speed;
    public TextMeshProUGUI[] T_Direction;

    void OnEnable () {
        // Removing before adding keeps repeated enables from subscribing twice.
        Control.A.date.OnUpdatePlaySpeed -= UpdatePlaySpeedAndType;
        Control.A.date.OnUpdatePlaySpeed += UpdatePlaySpeedAndType;
        Control.A.date.OnUpdatePlayType -= UpdatePlaySpeedAndType;
        Control.A.date.OnUpdatePlayType += UpdatePlaySpeedAndType;
        I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdatePlaySpeedAndType;
        I2.Loc.LocalizationManager.OnLocalizeEvent += UpdatePlaySpeedAndType;
        UpdatePlaySpeedAndType();
    }
    
    void OnDisable () {
        Control.A.date.OnUpdatePlaySpeed -= UpdatePlaySpeedAndType;
        Control.A.date.OnUpdatePlayType -= UpdatePlaySpeedAndType;
        I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdatePlaySpeedAndType;
    }

    private static float SecMinute = 60f;
    private static float SecHour = SecMinute * 60f;
    private static float SecDay = SecHour * 24f;
    /// <summary>
    /// A month is a twelfth of a 365.2422-day year, about 2,629,744 seconds.
    /// </summary>
    private static float SecMonth = SecDay * 365.2422f / 12;
    private static float SecYear = SecDay * 365.2422f;

    void UpdatePlaySpeedAndType () {

        string spdString = string.Empty;
        string dirString = string.Empty;

        switch (Control.A.date.playType) {

        case DateControl.PlayType.Actual:
            spdString = I2.Loc.LocalizationManager.GetTranslation("ui/timePlay/actualTime");
            break;

        case DateControl.PlayType.Pause:
            spdString = I2.Loc.LocalizationManager.GetTranslation("ui/timePlay/timeStop");
            break;

        case DateControl.PlayType.Play:

            var spd = Mathf.Abs(Control.A.date.playSpeed);
            // Each threshold sits slightly below its unit, so speeds just short of a whole unit
            // still read in that unit. For example, a speed of 86,400 passes the day test and
            // gives "1.0" days.
            if (spd >= SecYear - 3600) {
                spdString = stringValue(spd / SecYear) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/year_plural");
            } else if (spd >= SecMonth - 3600) {
                spdString = stringValue(spd / SecMonth) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/month_plural");
            } else if (spd >= SecDay - 60) {
                spdString = stringValue(spd / SecDay) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/day_plural");
            } else if (spd >= SecHour - 1) {
                spdString = stringValue(spd / SecHour) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/hour_plural");
            } else if (spd >= SecMinute) {
                spdString = stringValue(spd / SecMinute) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/minute_plural");
            } else {
                spdString = stringValue(spd) + " " + I2.Loc.LocalizationManager.GetTranslation("basics/time/second_plural");
            }
            
            string secWord = I2.Loc.LocalizationManager.GetTranslation("basics/time/second");
            // Only the first three characters of the translated word for second are kept for the
            // per-second suffix.
            if (secWord.Length > 3) {
                secWord = secWord.Substring(0,3);
            }

            // Any speed not above zero, including zero, gets "-" and the backward text.
            spdString = (Control.A.date.playSpeed > 0 ? "+" : "-") + spdString;
            spdString += " / " + secWord;
            
            dirString = I2.Loc.LocalizationManager.GetTranslation(Control.A.date.playSpeed > 0 ? "ui/timePlay/timeForward" : "ui/timePlay/timeBackward");
            break;
        }

        foreach (var Text_Speed in T_Speed) {
            // An empty string hides its labels. This is how Actual and Pause hide the direction
            // texts and how other play types show nothing.
            Text_Speed.gameObject.SetActive(spdString != string.Empty);
            Text_Speed.text = spdString;
        }

        foreach (var Text_Direction in T_Direction) {
            Text_Direction.gameObject.SetActive(dirString != string.Empty);
            Text_Direction.text = dirString;
        }
    }

    string stringValue (float val) {
        // Rounds to two decimals first, so 2.996 becomes 3 and prints as "3". Values from 1 to
        // below 3 keep one decimal and smaller ones two, so 0.5 prints "0.50".
        val = Mathf.Round(val * 100) / 100;
        if (val >= 3) {
            return Mathf.Round(val).ToString("#,##0");
        } else if (val >= 1) {
            return val.ToString("0.0");
        } else {
            return val.ToString("0.00");
        }
    }
}
