using QuickEditor;
using System;
using UnityEngine;

namespace DrariFen.UI.GMTTable
{
    /// <summary>
    /// Widget for quick change gmt by grid cells from -12 to +12 and two buttons Auto and Manual only with input error at -99 
    /// </summary>
    public class UIGMTTable : MonoBehaviour
    {
        public Date date;

        [SerializeField]
        UIButton buttonAuto;
        [SerializeField]
        UIButton buttonManual;
        [SerializeField]
        Transform cellsParent;

        [SerializeField]
        CellGMT prefabCell;

        [SerializeField, HideInInspector]
        float gmt = -99; // -99 means input error

        [SerializeField, HideInInspector]
        CellGMT[] cells = new CellGMT[25];

        public Action onConfirm;

        [SerializeField, HideInInspector]
        bool initDone;

        public void Init()
        {
            if (initDone) 
                return;

            initDone = true;

            // This local shadows the field, and cells get offsets -12..+12 in creation order.
            int gmt = -12;

            for (int cellId = 0; cellId < 25; cellId++)
            {
                CellGMT cell = Instantiate(prefabCell, cellsParent);
                RectTransform rt = cell.GetComponent<RectTransform>();

                // Layout on a 5x6 grid. Cells 0..11 fill rows 0..1. Cell 12 (offset 0) spans all
                // of row 2. Cells 13..24 shift by 5 to fill rows 3..4, so 13 goes to (3,0) and 24
                // to (4,5).
                if( cellId < 12)
                    ApplyAnchoredPosition(cellId / 6, cellId % 6, 5, 6, rt);
                else if(cellId == 12)
                    ApplyAnchoredPosition(cellId / 6, 0, 5, 1, rt);
                else if (cellId > 12)
                    ApplyAnchoredPosition((cellId + 5) / 6, (cellId + 5) % 6, 5, 6, rt);

                cell.Set(gmt++);
                cell.actionGMT = SetGMTManualOffset;

                cells[cellId] = cell;
            }
        }
        
        /// <summary>
        /// Calculate rect for cell by grid row/col.
        /// </summary>
        /// <param name="row">Grid row [0,rowMax)</param>
        /// <param name="col">Grid col [0,colMax)</param>
        /// <param name="rowMax">Grid max rows</param>
        /// <param name="colMax"> Grid max cols</param>
        /// <param name="rt"></param>
        void ApplyAnchoredPosition(int row, int col, int rowMax, int colMax, RectTransform rt)
        {
            // Rows count from the top. For example, row 2 of 5 spans y 0.4..0.6.
            float aMinX = col / (float)colMax;
            float aMaxX = (col + 1) / (float)colMax;

            float aMinY = 1 - (row + 1) / (float)rowMax;
            float aMaxY = 1 - row / (float)rowMax;

            rt.anchorMin = new Vector2(aMinX, aMinY);
            rt.anchorMax = new Vector2(aMaxX, aMaxY);

            rt.offsetMin = Vector3.zero;
            rt.offsetMax = Vector3.zero;
        }

        private void Awake()
        {
            buttonAuto.onClick += ClickGMTAuto;
            buttonManual.onClick += ClickGMTManual;
        }

        // should not call date.SetGMTAuto if it is already auto, because date will calculate new local date and won't keep locadate in case of 29 February Leap year
        void ClickGMTAuto()
        {
            if(date.gmtType == Date.GMTType.Auto) 
            {
                if (onConfirm != null) 
                    onConfirm();

                return;
            }

            date.SetGMTAuto();
        }
        
        void ClickGMTManual()
        {
            // As with Auto, the first click switches the mode, and clicking the active mode only
            // fires onConfirm.
            if(date.gmtType == Date.GMTType.Manual)
            {
                if (onConfirm != null) 
                    onConfirm();

                return;
            }

            date.SetGMTManual();
        }

        void LateUpdate()
        {
            InitAndUpdateCheck();
        }

        public void InitAndUpdateCheck()
        {
            Init();
            
            // Button selection is refreshed every frame, while cell selection changes only when
            // the offset changes.
            buttonAuto.sel.v = date.gmtType == Date.GMTType.Auto;
            buttonManual.sel.v = date.gmtType == Date.GMTType.Manual;

            float _gmt = date.GetGMTOffset();
            
            if (gmt != _gmt)
            {
                gmt = _gmt;

                // This is exact float equality, and cell offsets are whole numbers, so an offset
                // such as 5.5 selects no cell.
                foreach (CellGMT cell in cells)
                    cell.sel.v = cell.gmt == gmt;
            }
        }

        void SetGMTManualOffset(float gmt)
        {
            // Picking the current manual offset again confirms. Any other pick switches to manual
            // with that offset.
            if (date.gmtType == Date.GMTType.Manual && date.GetGMTOffset() == gmt)
            {
                if (onConfirm != null) 
                    onConfirm();

                return;
            }

            date.SetGMTManual(gmt);
        }
    }
}
