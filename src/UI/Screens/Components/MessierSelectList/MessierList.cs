/*
 * Shows the Messier catalogue as a scrolling grid of colCount buttons per row, acting as the
 * EnhancedScroller's delegate. Rows map to Messier IDs by arithmetic on 1-based IDs: the row for
 * ID n is (n - 1) / colCount, and entry n sits at index n - 1 of the view's messier list. On the
 * first LateUpdate the scroller is hooked up. After that, each frame performs any pending jump,
 * pushes the engine's current selection into the visible rows and turns held scroll buttons into
 * scroller velocity. A button click runs the Info action on its object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using TMPro;
using DrariFen;
using DrariFen.UI;
using DrariFen.ImageLoaders;

namespace DrariFen.SSS3.UI.Screens.Components.MessierSelectList
{
    public class MessierList : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public SSS3Engine engine;
        public EnhancedScroller enhancedScroller;
        public UIButton scrollButtonUp;
        public UIButton scrollButtonDown;
        public MessierListRow rowPrefab;
        public MessierListButton buttonPrefab;

        public int colCount = 3;
        public float rowHeight = 80;

        private bool initDone;

        /// <summary>
        /// Messier ID to centre on at the next LateUpdate, or -1 for none. OnEnable and
        /// SelectMessierFromTarget set it.
        /// </summary>
        private int pendingJumpToMessierID = -1;
        /// <summary>
        /// Last selection pushed into the rows. GetCellView reuses it so that rows scrolled into
        /// view later show the same highlight.
        /// </summary>
        private int messierIDSel = -1;

        private void OnEnable()
        {
            // When SetContentType activates this list, this runs before SelectMessierFromTarget,
            // so an explicit target given there replaces the current selection queued here.
            this.pendingJumpToMessierID = this.GetSelectedMessierObjectID();
        }

        private void LateUpdate()
        {
            this.Init();
            if (this.pendingJumpToMessierID != -1)
            {
                // Example with colCount 3: ID 31 gives (31 - 1) / 3 = 10, and row 10 starts at ID
                // 10 * 3 + 1 = 31.
                int dataIndex = (this.pendingJumpToMessierID - 1) / this.colCount;
                // The 0.5 offsets centre the row in the viewport, and the immediate tween jumps
                // there without animation.
                this.enhancedScroller.JumpToDataIndex(dataIndex, 0.5f, 0.5f, true, EnhancedScroller.TweenType.immediate, 0f, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                this.pendingJumpToMessierID = -1;
            }
            this.SetSelectedButtonFromMessierID(this.GetSelectedMessierObjectID());
            float vy = 0f;
            // Velocity is added on every frame a button is held, so speed builds up. If both
            // buttons are held, the down button wins because it is checked last.
            if (this.scrollButtonUp.down.v) vy = -1f;
            if (this.scrollButtonDown.down.v) vy = 1f;
            this.enhancedScroller.Velocity += Vector2.up * (vy * 50f);
        }

        private int GetSelectedMessierObjectID()
        {
            Element.Target target = this.engine.view.pointerEvents.GetElementSel();
            if (target != null && !target.IsEmpty())
            {
                Element element = target.GetElementOrElementGroup();
                if (element.dso != null && element.dso.messier != null)
                {
                    return element.dso.messier.messierID;
                }
            }
            return -1;
        }

        private void SetSelectedButtonFromMessierID(int messierID)
        {
            // Skips the walk over active rows when the selection has not changed since the last
            // frame.
            if (this.messierIDSel == messierID) return;
            this.messierIDSel = messierID;
            for (int i = 0; i < this.enhancedScroller.activeCellViews.Count; i++)
            {
                (this.enhancedScroller.activeCellViews[i] as MessierListRow).SetMessierIDSel(this.messierIDSel);
            }
        }

        private void Init()
        {
            if(this.initDone) return;
            this.initDone = true;
            this.enhancedScroller.Delegate = this;
            this.enhancedScroller.ReloadData();
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Rounds up so a short final row still gets a cell. For example, 110 objects at 3 per
            // row give 37 rows, and the last row holds two buttons and one empty slot.
            return Mathf.CeilToInt(this.engine.view.elementsAll.messier.Count / (float)this.colCount);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return rowHeight;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // First ID in this row. The row fills IDs messierID0 through messierID0 + colCount -
            // 1.
            int messierID0 = (dataIndex * this.colCount) + 1;
            var cellView = scroller.GetCellView(this.rowPrefab) as MessierListRow;
            cellView.SetMessierCol0(messierID0, this.engine.view, this.buttonPrefab, this.colCount, this.ButtonAction);
            cellView.SetMessierIDSel(this.messierIDSel);
            return cellView;
        }

        public void SelectMessierFromTarget(Element.Target target)
        {
            if (target == null || target.IsEmpty()) return;
            Element element = target.GetElementOrCreatedGroupKeyElement();
            if (element == null || element.dso == null || element.dso.messier == null) return;
            this.pendingJumpToMessierID = element.dso.messier.messierID;
        }

        public void ButtonAction(MessierListButton button)
        {
            // Relies on the list holding ID n at index n - 1, the same mapping SetMessier uses.
            this.engine.ActionElementTarget(this.engine.view.elementsAll.messier[button.messierID - 1].dso.selfTarget, SSS3Engine.TargetActionType.Info);
        }
    }
}
