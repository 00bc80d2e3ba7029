/*
 * Drives one scrolling list of search results on screen. SetData binds a data panel. On every
 * LateUpdate, FinalizeData works out whether a scrollbar is needed, reloads the EnhancedScroller
 * when the content or the scrollbar state changed, and then scrolls to the first selected cell
 * once the scroller has a size. The panel acts as the scroller's delegate, so the scroller calls
 * back here for the cell count, each cell's height and a pooled cell view. Row heights share out
 * the parent RectTransform's height so that at least cellsVCountMin rows fill it, never going
 * below cellHeightMin. FinalizeData reads data.cells, so SetData has to run before the first
 * LateUpdate.
 */
using System;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using I2.Loc;
using DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data;
using UnityEngine;
using UnityEngine.UI;
using static EnhancedUI.EnhancedScroller.EnhancedScroller;
using EnhancedScroller = EnhancedUI.EnhancedScroller.EnhancedScroller;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels
{
    public class Panel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Lower bound for a cell's height in pixels. It is also used to estimate whether the list
        /// overflows the visible area.
        /// </summary>
        [SerializeField] float cellHeightMin = 50;
        /// <summary>
        /// Applied to both the top and bottom scroller padding, and subtracted twice from the
        /// height shared among rows.
        /// </summary>
        [SerializeField] int verticalPadding = 50;

        public EnhancedScroller enhancedScroller;
        const int cellsVCountMinDef = 6;
        /// <summary>
        /// Minimum number of rows the visible height is divided into. SetData raises it to fit the
        /// data and, for generic panels, their cellsMax.
        /// </summary>
        public int cellsVCountMin = cellsVCountMinDef;
        Scrollbar scrollbar;
        /// <summary>
        /// These flags carry state across frames. scrollbarVisibile caches the last overflow
        /// result, updateContentPending requests a reload, and updateJumpToSel requests a scroll to
        /// the selection after a reload.
        /// </summary>
        bool scrollbarVisibile;
        bool updateContentPending;
        bool updateJumpToSel = false;

        public CellButton cellButtonPrefab;
        public CellText cellTitlePrefab;

        /// <summary>
        /// The parent's RectTransform, looked up lazily. Its height is the visible area that rows
        /// are sized against.
        /// </summary>
        RectTransform rectTransfom;

        /// <summary>
        /// These keys are remembered from the last SetData. They let a later call with the same
        /// data object detect that a generic or root panel was refilled in place.
        /// </summary>
        [NonSerialized] public Data.Panel         data;
        [NonSerialized] public Data.Cell.Type     genericType;
        [NonSerialized] public Element.TargetIncludingConstellation genericElementTarget = new Element.TargetIncludingConstellation();
        [NonSerialized] public Data.Root.Type     rootType;

        

        /// <summary>
        /// Runs after every Update, so content changes made this frame are picked up before the
        /// frame is drawn.
        /// </summary>
        void LateUpdate()
        {
            FinalizeData();
        }

        public void FinalizeData()
        {
            if (scrollbar == null)
            {
                scrollbar = enhancedScroller.ScrollRect.verticalScrollbar;
            }

            if (rectTransfom == null)
            {
                rectTransfom = transform.parent.GetComponent<RectTransform>();
            }

            // Overflow is estimated from the minimum cell height. For example, 12 cells × 50 = 600
            // exceeds a 500 px area, so the scrollbar counts as visible.
            var scrollbarVisibileTmp = data.cells.Count * cellHeightMin > rectTransfom.rect.height;
            if (scrollbarVisibile != scrollbarVisibileTmp)
            {
                scrollbarVisibile = scrollbarVisibileTmp;
                // Reserves the scrollbar's width on the right so cells are not drawn under it. Any
                // change in visibility forces a reload.
                enhancedScroller.padding.right = scrollbarVisibile ? (int)scrollbar.GetComponent<RectTransform>().rect.width : 0;
                updateContentPending = true;
            }

            if (updateContentPending)
            {
                updateContentPending = false;

                enhancedScroller.padding.top = verticalPadding;
                enhancedScroller.padding.bottom = verticalPadding;
                // Setting the delegate before ReloadData makes the scroller query this panel for
                // count, sizes and views during the reload.
                enhancedScroller.Delegate = this;
                enhancedScroller.ReloadData();

                updateJumpToSel = true;
            }

            // ScrollSize stays 0 until the scroller has laid out content. The jump therefore
            // waits, possibly over several frames, until it can take effect.
            if (updateJumpToSel && enhancedScroller.ScrollSize > 0)
            {
                updateJumpToSel = false;
                for (int i = 0; i < data.cells.Count; ++i)
                {
                    if (data.cells[i].selected)
                    {
                        // Centres the first selected cell in the viewport using 0.5 offsets,
                        // immediately and without a tween. Only the first selected cell is used.
                        enhancedScroller.JumpToDataIndex(i, .5f, .5f, true, TweenType.immediate, 0, null, LoopJumpDirectionEnum.Closest);
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Binds a data panel and negotiates the row count through _cellVCountMin; on return it
        /// holds the count this panel uses. The same object still counts as changed if it is a
        /// generic panel whose parent cell type or element target differs, or a root whose type
        /// differs, since those panels are refilled in place.
        /// </summary>
        public void SetData(Data.Panel _data, ref int _cellVCountMin)
        {
            var sameCells = data == _data;

            var dataGeneric = default(Data.PanelGenericCells);
            var dataRoot = default(Data.Root);
            if (sameCells)
            {
                if (_data is Data.PanelGenericCells)
                {
                    dataGeneric = _data as Data.PanelGenericCells;
                    if (dataGeneric.parent.type != genericType || dataGeneric.parent.elementTarget!=genericElementTarget)
                    {
                        sameCells = false;
                    }
                }
                else if (_data is Data.Root)
                {
                    dataRoot = _data as Data.Root;
                    if (dataRoot.type != rootType)
                    {
                        sameCells = false;
                    }
                }
            }

            // Remembers the current keys. A non-generic, non-root panel resets them, so that a
            // later switch to a generic or root panel is detected.
            if (dataGeneric != null)
            {
                genericType = dataGeneric.parent.type;
                genericElementTarget.CopyFrom(dataGeneric.parent.elementTarget);
            }
            else
            {
                genericType = Data.Cell.Type.None;
                genericElementTarget.ClearElement();
            }

            if (dataRoot != null)
            {
                rootType = dataRoot.type;
            }
            else
            {
                rootType = Data.Root.Type.None;
            }

            //通过事先知道是否需要生成新的cell来提升效率
            if (sameCells)
            { 
                // Unchanged data keeps its row count and skips the reload.
                _cellVCountMin = cellsVCountMin;
            }
            else
            {
                // The row count is raised to at least 6, then to the cell count, then to cellsMax
                // for generic panels. For example, caller 4, 9 cells and cellsMax 11 gives 11.
                if (_cellVCountMin < cellsVCountMinDef)
                {
                    _cellVCountMin = cellsVCountMinDef;
                }
                if (_cellVCountMin < _data.cells.Count)
                {
                    _cellVCountMin = _data.cells.Count;
                }
                if (_data is Data.PanelGenericCells)
                {
                    var dataGenerics = _data as Data.PanelGenericCells;
                    if (_cellVCountMin < dataGenerics.cellsMax)
                    {
                        _cellVCountMin = dataGenerics.cellsMax;
                    }
                }

                name = "SearchPanel";
                cellsVCountMin = _cellVCountMin;
                data = _data;
                // The reload itself happens on the next FinalizeData.
                updateContentPending = true;
            }
        }

        //---IEnhancedScrollerDelegate interface

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return data.cells.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            if (rectTransfom == null)
            {
                rectTransfom = transform.parent.GetComponent<RectTransform>();
            }

            // Shares the height minus both paddings among max(cellsVCountMin, cell count) rows.
            // For example, 700 px, padding 50 and 6 rows gives (700 − 100) / 6 = 100. A smaller
            // result is lifted to cellHeightMin, and the list then scrolls.
            var _height = (rectTransfom.rect.height - verticalPadding * 2) / Mathf.Max(cellsVCountMin, data.cells.Count);
            return Mathf.Max(cellHeightMin, _height);
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var source = data.cells[dataIndex];

            var cellView = default(CellText);
            // Interactive cells get a button view and the others a text view. CellButton is held
            // through a CellText reference, so both kinds are filled by the same Set call.
            if (source.interactive)
            {
                cellView = scroller.GetCellView(cellButtonPrefab) as CellButton;
            }
            else
            {
                cellView = scroller.GetCellView(cellTitlePrefab) as CellText;
            }

            cellView.Set(source);

            return cellView;
        }
    }

}
