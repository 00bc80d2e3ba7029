/*
 * Lays out a grid of pooled cells inside a RectTransform using normalized anchors. CreateGrid asks
 * the base list for columns × rows items, then anchors each cell with zero offsets, so cells scale
 * with the parent. Row 0 is at the top, and cells are stored row by row. A call with the same
 * column and row counts returns at once, even with different sizes or padding; ClearItems resets
 * the counts so the next CreateGrid rebuilds.
 */
using UnityEngine;


namespace DrariFen.UI {
    [RequireComponent(typeof(RectTransform))]
    public class UITable : ItemsListInstancer<UITable.Cell> {
        [RequireComponent(typeof(RectTransform))]
        public class Cell : MonoBehaviour {
        }

        private int _colCount;
        private int _rowCount;

        public int colCount {
            get {
                return _colCount;
            }
        }

        public int rowCount {
            get {
                return _rowCount;
            }
        }

        protected override string poolItemName {
            get {
                return "CellPoolItem";
            }
        }

        public override void ClearItems() {
            _colCount = 0;
            _rowCount = 0;
            base.ClearItems();
        }

        /// <summary>
        /// Sizes and padding are fractions of the parent rect, where 1 is its full width or height.
        /// </summary>
        public void CreateGrid(int __colCount, int __rowCount, float __colSize, float __rowSize, float __paddingLeft, float __paddingTop) {
            if (_colCount == __colCount && _rowCount == __rowCount) {
                return;
            }
            _colCount = __colCount;
            _rowCount = __rowCount;

            AllocItemsCount(_colCount * _rowCount);

            for (int _row = 0; _row < _rowCount; _row++) {
                for (int _col = 0; _col < _colCount; _col++) {
                    var cellKey = GetCellKey(_row, _col);

                    var colPosMin = __paddingLeft + _col * __colSize;
                    var colPosMax = __paddingLeft + (_col + 1) * __colSize;
                    // Anchor y runs from bottom to top, so rows are counted down from 1: with row
                    // size 0.25 and no padding, row 0 spans 0.75 to 1.
                    var rowPosMin = 1f - (__paddingTop + (_row + 1) * __rowSize);
                    var rowPosMax = 1f - (__paddingTop + _row * __rowSize);

                    var rt = items[cellKey].GetComponent<RectTransform>();
                    rt.anchorMin = new Vector2(colPosMin, rowPosMin);
                    rt.anchorMax = new Vector2(colPosMax, rowPosMax);
                    rt.offsetMin = Vector3.zero;
                    rt.offsetMax = Vector3.zero;
                    items[cellKey].name = "Cell_Row" + _row + "_Col" + _col;
                }
            }
        }

        public void CreateGrid(int __colCount, int __rowCount) {
            // Equal cells that exactly fill the parent.
            CreateGrid(__colCount, __rowCount, 1f / __colCount, 1f / __rowCount, 0, 0);
        }

        /// <summary>
        /// Sizes cells as if the grid had the other counts and centers the smaller grid: 2 columns
        /// sized as if 4 gives size 0.25 and offset (1 - 0.5) / 2 = 0.25, so the columns span 0.25
        /// to 0.75.
        /// </summary>
        public void CreateGridWithCellSizeFromDifferentCount(int __colCount, int __rowCount, int __colSizeFromCount, int __rowSizeFromCount) {
            float __colSize = 1f / __colSizeFromCount;
            float __rowSize = 1f / __rowSizeFromCount;
            float __colOffset = (1f - __colSize * __colCount) / 2f;
            float __rowOffset = (1f - __rowSize * __rowCount) / 2f;
            CreateGrid(__colCount, __rowCount, __colSize, __rowSize, __colOffset, __rowOffset);
        }

        /// <summary>
        /// Row-major index based on the current column count: with 3 columns, row 1 column 2 gives
        /// 5.
        /// </summary>
        public int GetCellKey(int rowKey, int colKey) {
            return rowKey * _colCount + colKey;
        }

        public Cell GetCell(int rowKey, int colKey) {
            return items[GetCellKey(rowKey, colKey)];
        }
    }
}
