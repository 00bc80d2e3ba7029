/*
 * Shows five years around the local year of a Date and lets a click jump to one of them. Init
 * creates the five cells once. Each LateUpdate refills them when the local year changes. A click
 * pauses playback and shifts the date by the clicked cell's year offset.
 */
using QuickEditor;
using UnityEngine;

namespace DrariFen.UI.YearsList
{
    /// <summary>
    /// Widget for quick change years by 5 CellYear, 2 back and 2 forward.
    /// CellYear delta years form list -2,-1,0,1,2
    /// </summary>
    public class UIYearsList : MonoBehaviour
    {
        public Date date;

        [SerializeField, HideInInspector]
        int year;
        [SerializeField, HideInInspector]
        CellYear[] cells = new CellYear[5];

        [SerializeField]
        CellYear prefabCell;

        [SerializeField, HideInInspector]
        bool inidDone;

        public void Init()
        {
            if (inidDone) 
                return;

            inidDone = true;

            for (int i = 0; i < 5; i++)
            {
                CellYear cell = Instantiate(prefabCell, transform);
                cell.actionDeltaYears = SetYearsDelta;
                cells[i] = cell;
            }
        }

        void LateUpdate()
        {
            InitAndUpdateCheck();
        }

        public void InitAndUpdateCheck()
        {
            Init();

            if (date.dateLocal.Year != year)
                UpdateCells();
        }

        void UpdateCells()
        {
            year = date.dateLocal.Year;

            // Integer division makes -5/2 equal -2, so the offsets run -2..2. For 2020 the cells
            // show 2018 to 2022.
            int deltaYears = -cells.Length / 2;

            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].Set(year + deltaYears, deltaYears);
                deltaYears++;
            }
        }

        void SetYearsDelta(int yearsDelta)
        {
            // Offset 0 is the current year, so clicking it changes nothing.
            if (yearsDelta == 0)
                return;

            if (date.playType != Date.PlayType.Pause)
                date.SetPlayType(Date.PlayType.Pause);

            // DateTime.AddYears moves 29 February to 28 February when the target year is not a
            // leap year.
            date.SetDate(date.date.AddYears(yearsDelta));
        }
    }
}
