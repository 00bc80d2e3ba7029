/*
 * Holds the text label for one weekday-name header cell of the calendar.
 */
using TMPro;
using UnityEngine;

namespace DrariFen.UI.Calendar
{
	public class CellName : MonoBehaviour
    {
        public TextMeshProUGUI text;
    }
}
