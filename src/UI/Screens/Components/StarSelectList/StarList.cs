/*
 * Lists primary stars from the stars data as a grid of rows for the EnhancedScroller. The grid
 * holds at most 101 entries, and its final slot can show the currently selected star when that
 * star is not already listed. Init builds the row table once. Each LateUpdate then refreshes that
 * custom slot from the engine's selection, reloads the scroller when the slot changes, resolves
 * any pending jump by searching the rows, updates the highlight and applies scroll-button
 * velocity. Clicking a star switches to the PlanetOrbit preset around it and leaves the screen.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine.UI;
using DrariFen.Stars;
using DrariFen.UI;

namespace DrariFen.SSS3.UI.Screens.Components.StarSelectList
{
    public class StarList : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public SSS3Engine engine;
        public EnhancedScroller enhancedScroller;
        public UIButton scrollButtonUp;
        public UIButton scrollButtonDown;
        public StarListRow rowPrefab;
        public StarListButton buttonPrefab;

        public int colCount = 3;
        public float rowHeight = 80;

        /// <summary>
        /// Radius ratio range. StarListButton maps the same 1 to 100 span onto the icon's scale.
        /// </summary>
        public const float RadiusRatioMin = 1f;
        public const float RadiusRatioMax = 100f;

        private bool initDone;
        /// <summary>
        /// Every ID placed in the grid at Init, including any -1 filler. LateUpdate uses it to
        /// decide whether a selected star is already shown.
        /// </summary>
        private List<int> starIDsMain = new List<int>();

        private class StarIDsRow
        {
            public List<int> starIDs = new List<int>();
        }
        /// <summary>
        /// Row-by-row layout of the grid, with one inner list per scroller cell.
        /// </summary>
        private List<StarIDsRow> starIDsRow = new List<StarIDsRow>();

        private int pendingJumpToStarID = -1;
        private int starIDSel = -1;

        private StarsGroup starsGroup => engine.view.elementsAll.starsGroup;
        private StarsData starsData => engine.view.elementsAll.starsGroup.stars.data;

        /// <summary>
        /// The last entry of the last row, reused as the slot for a selected star outside
        /// starIDsMain. Init must have run first, since the getter indexes into the rows.
        /// </summary>
        private int starIDCustom
        {
            get => this.starIDsRow[this.starIDsRow.Count-1].starIDs[this.starIDsRow[this.starIDsRow.Count - 1].starIDs.Count-1];
            set => this.starIDsRow[this.starIDsRow.Count - 1].starIDs[this.starIDsRow[this.starIDsRow.Count - 1].starIDs.Count - 1]=value;
        }

        private void OnEnable()
        {
            // Keeps a target already queued by SelectStarFromTarget instead of overwriting it with
            // the current selection.
            if(this.pendingJumpToStarID == -1)
            {
                this.pendingJumpToStarID = this.GetSelectedStarID();
            }
        }

        private void LateUpdate()
        {
            this.Init();
            int selStarID = this.GetSelectedStarID();
            // A star already in the grid, or no selection at all, maps to -1, which empties the
            // custom slot.
            int selStarIDCustom = this.starIDsMain.Contains(selStarID) ? -1 : selStarID;
            if(selStarIDCustom != this.starIDCustom)
            {
                this.starIDCustom = selStarIDCustom;
                // Reloading makes the visible rows rebind, so the custom slot shows the new star.
                // This happens before the jump below, so a star just placed in the slot can be
                // found.
                this.enhancedScroller.ReloadData();
            }

            if (this.pendingJumpToStarID != -1)
            {
                // Searches every row for the pending ID. A star that is not in the grid leaves
                // dataIndex at -1, and the request is dropped without scrolling.
                int dataIndex = -1;
                for(int i = 0; i < this.starIDsRow.Count; i++)
                {
                    for(int ii = 0; ii < this.starIDsRow[i].starIDs.Count; ii++)
                    {
                        if(this.starIDsRow[i].starIDs[ii] == this.pendingJumpToStarID)
                        {
                            dataIndex = i;
                            break;
                        }
                    }
                    if(dataIndex != -1) break;
                }
                if(dataIndex != -1)
                {
                    this.enhancedScroller.JumpToDataIndex(dataIndex, 0.5f, 0.5f, true, EnhancedScroller.TweenType.immediate, 0f, null, EnhancedScroller.LoopJumpDirectionEnum.Closest);
                }
                this.pendingJumpToStarID = -1;
            }
            this.SetSelectedButtonFromStarID(selStarID);
            float vy = 0f;
            if (this.scrollButtonUp.down.v) vy = -1f;
            if (this.scrollButtonDown.down.v) vy = 1f;
            this.enhancedScroller.Velocity += Vector2.up * (vy * 50f);
        }

        private int GetSelectedStarID()
        {
            // The pointer selection is tried first. Only when it yields no star is the view's
            // focus target tried, and there a result of 0 is also treated as no star.
            int starID = StarsGroup.FindStarIDFromTargetHierarchy(this.engine.view.pointerEvents.GetElementSel(), true);
            if(starID == -1)
            {
                starID = StarsGroup.FindStarIDFromTargetHierarchy(this.engine.view.target.focus, true);
                if(starID == 0)
                {
                    starID = -1;
                }
            }
            return starID;
        }

        private void SetSelectedButtonFromStarID(int starID)
        {
            if (this.starIDSel == starID) return;
            this.starIDSel = starID;
            for (int i = 0; i < this.enhancedScroller.activeCellViews.Count; i++)
            {
                (this.enhancedScroller.activeCellViews[i] as StarListRow).SetStarIDSel(this.starIDSel);
            }
        }

        private void Init()
        {
            if(this.initDone) return;
            this.initDone = true;

            int num = 100;
            // i runs from 0 to the smaller of 100 and the primary count. Example: 10 primary IDs
            // with colCount 3 give 11 entries in rows [0-2], [3-5], [6-8] and [9, -1], where the
            // -1 is the custom slot.
            for (int i = 0; i < num + 1 && i < this.starsData.primaryStarIDs.Count + 1; i++)
            {
                int starID = i < this.starsData.primaryStarIDs.Count ? this.starsData.primaryStarIDs[i] : -1;

                // Integer division already floors, so entry i goes to row i / colCount. A new row
                // is appended whenever i is a multiple of colCount.
                int row = Mathf.FloorToInt(i / colCount);
                if (i % colCount == 0)
                { 
                    // new row
                    this.starIDsRow.Add(new StarIDsRow());
                }
                this.starIDsRow[row].starIDs.Add(starID);
                this.starIDsMain.Add(starID);
            }
            this.enhancedScroller.Delegate = this;
            this.enhancedScroller.ReloadData();
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return Mathf.CeilToInt(this.starIDsRow.Count);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return rowHeight;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView=scroller.GetCellView(rowPrefab) as StarListRow;
            // Each row receives its ID list directly. A row shorter than colCount leaves its
            // trailing buttons empty.
            cellView.SetStarIDs(this.engine.view, this.colCount, this.ButtonAction, this.buttonPrefab, this.starIDsRow[dataIndex].starIDs);
            cellView.SetStarIDSel(this.starIDSel);
            return cellView;
        }

        public void SelectStarFromTarget(Element.Target target)
        {
            if (target == null || target.IsEmpty()) return;
            int starID = StarsGroup.FindStarIDFromTargetHierarchy(target, true);
            if (starID == -1) return;
            this.pendingJumpToStarID = starID;
        }

        public void ButtonAction(StarListButton button)
        {
            // Moves the view into orbit around the clicked star, then returns to the previous
            // screen.
            this.engine.viewPresets.SetPreset(ViewPresets.Type.PlanetOrbit, new Element.Target(this.starsGroup, button.starID));
            this.engine.ui.SetScreenBack();
        }
    }
}
