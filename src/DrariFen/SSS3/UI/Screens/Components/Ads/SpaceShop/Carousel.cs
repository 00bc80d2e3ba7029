/*
 * Horizontal image carousel built on EnhancedScroller. It fits as many roughly square cells as the
 * holder's height allows beside a Next button, snaps after drags, and can advance on its own after
 * an idle time. LateUpdate drives everything: it re-lays out and reloads when the holder size
 * changes, snaps when a drag ends, and runs the idle timer that calls JumpToCellNext. As the
 * scroller's delegate it returns the data count, a fixed cell size and recycled CarouselCell
 * views, whose clicks go to the callback given to Init. jumpingIndex tracks a jump in progress
 * until the scroller reports that it has finished.
 */
namespace DrariFen.SSS3.UI.Screens.Components.Ads.SpaceShop
{
    using EnhancedUI.EnhancedScroller;
    using DrariFen.UI;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Serialization;
    using UnityEngine.UI;

    public class Carousel : MonoBehaviour, IEnhancedScrollerDelegate
    {
        [System.Serializable]
        public class CellData
        {
            public Sprite image;
            public string link = null; //the cell is a link
        }

        public List<CellData> data = new List<CellData>();
        public EnhancedScroller enhancedScroller;
        public CarouselCell cellPrefab;

        public RectTransform holder;
        public AspectRatioFitter aspectFitter;
        public UIButton buttonNext;

        /// <summary>
        /// cellCount and cellSize are recomputed from the holder's rect by UpdateSizeAndCells.
        /// </summary>
        private int cellCount = 3;
        private float cellSize = 3f; //width of image
        /// <summary>
        /// Because these start at 0, the first LateUpdate with a non-zero holder rect triggers
        /// layout and a data reload.
        /// </summary>
        private float holderWidth = 0f;
        private float holderHeight = 0f;

        public float autoTweenOnTime = -1f; //-1 is disabled or above 0
        /// <summary>
        /// NaN means the idle timer is not running. It is reset to NaN whenever the user drags or a
        /// jump is in progress.
        /// </summary>
        private float autoTweenTimeStart = float.NaN;
        /// <summary>
        /// Data index of the jump in progress, or -1 when there is none; ScrollJumpFinished sets it
        /// back to -1.
        /// </summary>
        private int jumpingIndex = -1;
        /// <summary>
        /// Middle of the first visible cell as a fraction of the scroller's size, for example 0.5 /
        /// 3 ≈ 0.167 with three cells.
        /// </summary>
        private float firstCellMidPosition = 0f;
        private Action<CellData> actionCell = null;

        private bool dragging = false;
        private bool initDone = false;

        public void Init(Action<CellData> _actionCell)
        {
            actionCell = _actionCell;
            // The callback is replaced on every call, but the button handler is added only once,
            // so repeated calls don't stack it.
            if (initDone) return;
            initDone = true;

            buttonNext.onClick += JumpToCellNext;
        }

        private void LateUpdate()
        {
            //check changed aspect of holder
            if (holderWidth != holder.rect.width || holderHeight != holder.rect.height)
            {
                UpdateSizeAndCells();
                // The scroller is given this delegate again before reloading, so it reads the new
                // cell size.
                enhancedScroller.Delegate = this;
                enhancedScroller.ReloadData();
            }

            //auto tween
            if (UIButtonScrollRect.draggingAny)
            {
                dragging = true;
                jumpingIndex = -1;
            }
            else if (dragging)
            {
                dragging = false;
                // After a drag ends, the scroller snaps only when it is not already at either end.
                if (enhancedScroller.ScrollRect.horizontalNormalizedPosition > 0.000001f && enhancedScroller.ScrollRect.horizontalNormalizedPosition < 0.999999f)
                {
                    enhancedScroller.Snap();
                }
            }

            // Auto advance works as follows. The first idle frame starts the timer, and after
            // autoTweenOnTime seconds JumpToCellNext runs and the timer restarts. A value of 0 or
            // less never advances.
            if (!dragging && jumpingIndex == -1)
            {
                if (float.IsNaN(autoTweenTimeStart))
                {
                    autoTweenTimeStart = Time.time;
                }
                else if (autoTweenOnTime > 0f && Time.time > autoTweenTimeStart + autoTweenOnTime)
                {
                    autoTweenTimeStart = Time.time;
                    JumpToCellNext();
                }
            }
            else autoTweenTimeStart = float.NaN;
        }

        private void JumpToCellAct()
        {
            //no jump when now is jumping
            if (jumpingIndex != -1)
                return;

            int startingDataIndex = enhancedScroller.GetCellViewIndexAtPosition(enhancedScroller.ScrollPosition + enhancedScroller.ScrollRectSize * firstCellMidPosition);
            jumpingIndex = startingDataIndex % enhancedScroller.NumberOfCells;

            dragging = false;
            enhancedScroller.JumpToDataIndex(jumpingIndex, 0f, 0f, true, enhancedScroller.snapTweenType, enhancedScroller.snapTweenTime, ScrollJumpFinished);
        }

        private void JumpToCellNext()
        {
            if (jumpingIndex != -1)
            {
                // A press during a jump chains the jump to the cell after the current target.
                jumpingIndex++;
            }
            else
            {
                // Otherwise, the start index is read at 1.5 cell widths from the left edge, for
                // example 3 × 0.167 = 0.5 of the view with three cells. The modulo keeps the index
                // within 0 to NumberOfCells - 1.
                int startingDataIndex = enhancedScroller.GetCellViewIndexAtPosition(enhancedScroller.ScrollPosition + enhancedScroller.ScrollRectSize * firstCellMidPosition * 3f); //mid of second cell instead of mid between first and second
                jumpingIndex = startingDataIndex % enhancedScroller.NumberOfCells;
            }

            //check if the previous line is at the end position, now was "1.00000.." changed to "1"
            if (!enhancedScroller.Loop && (jumpingIndex + cellCount - 1) > (data.Count - 1))
                jumpingIndex = 0;

            // Without looping, a target whose last visible cell would pass the end of the data has
            // already been wrapped to 0 above; for example, five items, three cells and target 3
            // give 3 + 2 > 4. Dragging is cleared so that LateUpdate doesn't treat this as a drag
            // release and snap.
            dragging = false;
            enhancedScroller.JumpToDataIndex(jumpingIndex, 0f, 0f, true, enhancedScroller.snapTweenType, enhancedScroller.snapTweenTime, ScrollJumpFinished);
        }

        private void ScrollJumpFinished()
        {
            jumpingIndex = -1;
        }

        private void UpdateSizeAndCells()
        {
            holderWidth = holder.rect.width;
            holderHeight = holder.rect.height;

            //size of button Next
            float buttonWidth = buttonNext.GetComponent<RectTransform>().rect.width;
            float cellSpace = holder.rect.width - buttonWidth;

            // Cells are about square: the space left of the Next button is divided by the holder
            // height, rounded, with a minimum of 1. For example, width 1000, height 300 and a
            // button of 100 give 900 / 300 = 3 cells of 300 each, and an aspect ratio of 1000 /
            // 300 ≈ 3.33.
            cellCount = Mathf.RoundToInt(cellSpace / holder.rect.height);
            if (cellCount < 1) cellCount = 1;

            cellSize = cellSpace / cellCount;
            aspectFitter.aspectRatio = holder.rect.width / cellSize;

            firstCellMidPosition = 0.5f / cellCount;
            // Snapping checks the cell found at the first cell's middle.
            enhancedScroller.snapWatchOffset = firstCellMidPosition;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Layout is refreshed here too, so the sizes match the current holder whenever the
            // scroller queries the count.
            if (holderWidth != holder.rect.width || holderHeight != holder.rect.height)
            {
                UpdateSizeAndCells();
            }
            return data.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return cellSize;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var item = data[dataIndex];

            // Cell views come from the scroller for cellPrefab and are then rebound to this item.
            var cell = scroller.GetCellView(cellPrefab) as CarouselCell;
            cell.Set(item, ActionCell);

            return cell;
        }

        private void ActionCell(CellData data)
        {
            // Forwards clicks to the callback given to Init; when none is set, clicks are ignored.
            if (actionCell != null)
                actionCell(data);
        }
    }
}
