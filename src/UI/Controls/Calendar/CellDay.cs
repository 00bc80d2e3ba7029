/*
 * A clickable day cell for the calendar grid. Set writes the day number and the preset colours,
 * and stores the cell's offset in days from the current date. A click sends that offset through
 * actionDaysDelta.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.UI.Calendar
{
	public class CellDay : UIButton
    {
        [Serializable]
        public class Preset
        {
            public Color fontColor = Color.white;
            public Color backgroundColor = Color.black;
        }

        [SerializeField]
        TextMeshProUGUI text;
        
        [SerializeField]
        Image background;

        // not visible, init in runtime
        [SerializeField, HideInInspector]
        int day;

        [SerializeField, HideInInspector]
        int daysDelta;

        public Action<int> actionDaysDelta;

        public void Awake()
        {
            onClick += OnClick;
        }

        public void Set(int _day, int _daysDelta, Preset _preset)
        {
            day = _day;
            daysDelta = _daysDelta;

            text.text = day.ToString();
            
            text.color = _preset.fontColor;
            background.color = _preset.backgroundColor;

            ResetStatBaseColors();

            // A cell is selected only when it stands for the current date itself, which is offset
            // 0.
            sel.v = daysDelta == 0;
            name = "CellDay" + day;
        }

        void OnClick()
        {
            if (actionDaysDelta != null)
                actionDaysDelta(daysDelta);
        }
    }
}
