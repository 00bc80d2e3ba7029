/*
 * Builds and refreshes a month grid for a Date. Init runs once and creates 7 header cells and 42
 * day cells, then lays them out as a 7×7 grid using anchors. Each LateUpdate reapplies the day
 * names when the language code changes. It refills the day cells when the local year, month or day
 * changes. UpdateCells lays out the tail of the previous month, the whole current month and the
 * start of the next, and tags each cell with its offset in days. Clicking a cell pauses playback
 * and moves the date by that offset.
 */
using QuickEditor;
using System;
using UnityEngine;

namespace DrariFen.UI.Calendar
{
    /// <summary>
    /// Widget for quick date setup by change Days.
    /// Table of 7 columns: one row of CellName day names and 6 rows of CellDays with Calendar presets.
    /// Days of the previous and next month use the fade preset, days of this month the active preset.
    /// </summary>
    public class UICalendar : MonoBehaviour
    {
        public Date date;

        public CellDay.Preset presetCellDayActive = new CellDay.Preset();
        public CellDay.Preset presetCellDayFade = new CellDay.Preset();

        [SerializeField, HideInInspector]
        string languageCode;
        [SerializeField, HideInInspector]
        int year;
        [SerializeField, HideInInspector]
        int month;
        [SerializeField, HideInInspector]
        int day;

        [SerializeField, HideInInspector]
        CellName[] cellsNames = new CellName[7];
        [SerializeField, HideInInspector]
        CellDay[] cellsDays = new CellDay[42];

        [SerializeField]
        CellName prefabCellName;
        [SerializeField]
        CellDay prefabCellDay;

        [SerializeField, HideInInspector]
        bool initDone;

        public void Init()
        {
            if (initDone)
                return;

            initDone = true;

            // Header cells take rts[0..6] and day cells take rts[7..48], so the layout loop can
            // place all of them as one 7×7 grid.
            RectTransform[] rts = new RectTransform[7 + 42];
            
            for (int i = 0; i < 7; i++)
            {
                CellName cellName = Instantiate(prefabCellName, transform);
                cellsNames[i] = cellName;
                rts[i] = cellName.GetComponent<RectTransform>();
            }

            for (int mapRow = 0; mapRow < 6; mapRow++)
            {
                for (int mapCol = 0; mapCol < 7; mapCol++)
                {
                    CellDay cellDay = Instantiate(prefabCellDay, transform);
                    cellDay.actionDaysDelta = SetDaysDelta;
                    cellsDays[(mapRow * 7 + mapCol)] = cellDay;
                    rts[(mapRow + 1) * 7 + mapCol] = cellDay.GetComponent<RectTransform>();
                }
            }

            for (int col = 0; col < 7; col++)
            {
                for (int row = 0; row < 7; row++)
                {
                    // Here row walks the x axis and col walks the y axis, top down. For col=2,
                    // row=3 the cell spans x 3/7..4/7 and y 4/7..5/7.
                    float aMinX = row / 7f;
                    float aMaxX = (row + 1f) / 7f;

                    float aMinY = 1f - (col + 1f) / 7f;
                    float aMaxY = 1f - col / 7f;

                    RectTransform rt = rts[col * 7 + row];
                    rt.anchorMin = new Vector2(aMinX, aMinY);
                    rt.anchorMax = new Vector2(aMaxX, aMaxY);
                    // Zero offsets make each cell fill its anchor rectangle exactly.
                    rt.offsetMin = Vector3.zero;
                    rt.offsetMax = Vector3.zero;
                }
            }
        }

        void LateUpdate()
        {
            InitAndUpdateCheck();
        }

        public void InitAndUpdateCheck()
        {
            Init();

            if(languageCode != UIDateTimeTexts.languageCode)
                UpdateLanguage();

            // Only the calendar parts are compared, so a change in time of day alone does not
            // rebuild the cells.
            if (date.dateLocal.Year != year || date.dateLocal.Month != month || date.dateLocal.Day != day)
                UpdateCells();
        }

        void UpdateLanguage()
        {
            languageCode = UIDateTimeTexts.languageCode;

            for (int i = 0; i < 7; i++)
                cellsNames[i].text.text = UIDateTimeTexts.dayNamesShort[i];
        }

        void UpdateCells()
        {
            year = date.dateLocal.Year;
            month = date.dateLocal.Month;
            day = date.dateLocal.Day;

            DateTime firstDayOfMonth = date.dateLocal.AddDays(-date.dateLocal.Day + 1);
            int dayOfMonth = date.dateLocal.Day;

            int daysMax = DateTime.DaysInMonth(year, month);
            // DayOfWeek gives Sunday as 0. Mapping it to 7 gives Monday 1 through Sunday 7, so the
            // first grid column is Monday.
            int day1DOW = (int)firstDayOfMonth.DayOfWeek;

            if (day1DOW == 0)
                day1DOW = 7;

            // Stepping back dayOfMonth days lands on the last day of the previous month, which
            // gives that month's length.
            DateTime datePrev = date.dateLocal.AddDays(-dayOfMonth);

            int daysMaxLast = DateTime.DaysInMonth(datePrev.Year, datePrev.Month);
            int recentDays = day1DOW - 1;

            // A month that starts on Monday still gets a full row of faded previous-month days, so
            // recentDays is always 1..7.
            if (recentDays == 0)
                recentDays += 7;

            int iDay = 0;

            // This is the offset of the first grid cell. For the 10th of a month whose day 1 is a
            // Wednesday, recentDays=2 and daysDelta=-10-2+1=-11. Day 1 then gets -9 and the 10th
            // gets 0.
            int daysDelta = -dayOfMonth - recentDays + 1;

            for (int recentDay = 0; recentDay < recentDays; recentDay++)
                cellsDays[iDay++].Set(daysMaxLast - recentDays + recentDay + 1, daysDelta++, presetCellDayFade);

            for (int thisDay = 0; thisDay < daysMax; thisDay++)
                cellsDays[iDay++].Set(thisDay + 1, daysDelta++, presetCellDayActive);

            // The rest of the 42 cells get next-month days 1, 2, and so on. At most 7+31=38 cells
            // are used above, so at least 4 remain.
            int lastDays = cellsDays.Length - iDay;

            for (int lastDay = 0; lastDay < lastDays; lastDay++)
                cellsDays[iDay++].Set(lastDay + 1, daysDelta++, presetCellDayFade);
        }

        void SetDaysDelta(int daysDelta)
        {
            // Offset 0 is the current date, so a click on it changes nothing.
            if (daysDelta == 0)
                return;

            if(date.playType != Date.PlayType.Pause)
                date.SetPlayType(Date.PlayType.Pause);

            // The offset is added to date.date, although the cells were counted from dateLocal
            // days.
            date.SetDate(date.date.AddDays(daysDelta));
        }
    }
}
