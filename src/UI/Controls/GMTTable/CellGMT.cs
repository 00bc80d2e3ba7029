/*
 * A clickable cell showing one whole-hour GMT offset. Set stores the offset and shows it with its
 * sign. A click passes the offset on through actionGMT.
 */
using System;
using TMPro;
using UnityEngine;

namespace DrariFen.UI.GMTTable
{
	public class CellGMT : UIButton
    {
        [SerializeField]
        TextMeshProUGUI text;

        [HideInInspector]
        public float gmt;

        public Action<float> actionGMT;

        public void Awake()
        {
            onClick += OnClick;
        }

        public void Set(int _gmt)
        {
            gmt = _gmt;

            // The format "+0;-#" gives 3 → "+3", -5 → "-5" and 0 → "+0", because zero uses the
            // positive section.
            string str = gmt.ToString("+0;-#");
            
            text.text = str;
            
            name = "CellGMT" + str;
        }

        void OnClick()
        {
            if (actionGMT != null)
                actionGMT(gmt);
        }
    }
}
