/*
 * A clickable year cell. Set shows the year in monospaced text and stores its offset in years from
 * the current year. The cell selects itself when that offset is zero, and a click reports the
 * offset through actionDeltaYears.
 */
using System;
using TMPro;
using UnityEngine;

namespace DrariFen.UI.YearsList
{
	public class CellYear : UIButton
    {
        [SerializeField]
        TextMeshProUGUI text;
     
        [SerializeField, HideInInspector]
        int year;

        [SerializeField, HideInInspector]
        int deltaYears;

        public Action<int> actionDeltaYears;

        private void Awake()
        {
            onClick += OnClick;
        }

        public void Set(int _year, int _deltaYears)
        {
            year = _year;
            deltaYears = _deltaYears;

            // The mspace tag gives every digit the same width, so years line up across cells.
            text.text = "<mspace=1.5em>"+year + "</mspace>";
            sel.v = deltaYears == 0;
            name = "CellYear" + year;
        }

        void OnClick()
        {
            if (actionDeltaYears != null)
                actionDeltaYears(deltaYears);
        }
    }
}
