/*
 * Holds one level of the search hierarchy as a list of cells, each of which may own a child panel;
 * panels and cells form a tree linked by parent references. The AddCell overloads either create a
 * cell or adopt an existing one, and they set its parent to this panel. FindCell searches the tree
 * depth-first, and when nothing matches it asks the generic child panel to build cells on demand.
 * FindRoot climbs parent links, and PopAction forwards a clicked cell upward to the parent cell,
 * with Root overriding it.
 */
using System;
using System.Collections.Generic;
using DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data
{
    //Only generated at runtime - no serialization required.
    public class Panel
    {
        public List<Cell> cells = new List<Cell>();

        /// <summary>
        /// The cell that opened this panel, or null at the top. A shared generic panel gets this
        /// reassigned to whichever cell opened it last.
        /// </summary>
        public Cell parent;
        /// <summary>
        /// Optional panel whose cells are generated for the opened cell, for example the moons of a
        /// planet, rather than stored in cells.
        /// </summary>
        public PanelGenericCells genericChildPanel;

        /// <summary>
        /// Set for panels on the current navigation path and cleared by CloseAndDeselectAll.
        /// </summary>
        public bool opened;
        
        /// <summary>
        /// Base factory for new cells. The other element-based overloads go through it, so a
        /// subclass override, such as the pooled one, changes them too.
        /// </summary>
        public virtual Cell AddCell(bool interactive, Cell.Type _type)
        {
            var cell = new Cell();
            cells.Add(cell);
            cell.type = _type;
            cell.parent = this;
            cell.interactive = interactive;
            return cell;
        }

        public Cell AddCell(bool interactive, Element.TargetIncludingConstellation _elementTarget)
        {
            var cell = AddCell(interactive, Cell.Type.ElementTarget);
            cell.elementTarget.CopyFrom(_elementTarget);
            cell.elementTarget.ConvertElementToElementGroupIfPossible();
            return cell;
        }

        public Cell AddCell(bool interactive, Element.Target _elementTarget)
        {
            var cell = AddCell(interactive, Cell.Type.ElementTarget);
            cell.elementTarget.CopyFrom(_elementTarget);
            cell.elementTarget.ConvertElementToElementGroupIfPossible();
            return cell;
        }

        public Cell AddCell(bool interactive, Element _element)
        {
            var cell = AddCell(interactive, Cell.Type.ElementTarget);
            cell.elementTarget.CopyFrom(_element.selfTarget);
            cell.elementTarget.ConvertElementToElementGroupIfPossible();
            return cell;
        }

        /// <summary>
        /// Adopts an existing cell instead of creating one. The cell's parent is overwritten, so a
        /// cell added to several panels points at the last one.
        /// </summary>
        public Cell AddCell(bool interactive, Cell cell)
        {
            cell.parent = this;
            cell.interactive = interactive;
            cells.Add(cell);
            return cell;
        }

        #region sorting

        public void SortCellsByLocalizedNames()
        {
            cells.Sort(SortCellsByLocalizedNamesComparer);
        }

        /// <summary>
        /// Cells with a body sort before cells without one. Two cells without bodies are ordered by
        /// ID, and cells with bodies by localized name, so the order depends on the current
        /// language.
        /// </summary>
        private int SortCellsByLocalizedNamesComparer(Cell cell0, Cell cell1)
        {
            var body0 = cell0.elementTarget.GetBody();
            var body1 = cell1.elementTarget.GetBody();

            if (body0 == null && body1 == null)
            {
                return string.Compare(cell0.elementTarget.GetID(), cell1.elementTarget.GetID());
            }
            if (body0 == null || body1 == null)
            {
                // For example, body0 set and body1 null returns -1, which puts cell0 first.
                return body0 != null ? -1 : 1;
            }

            return string.Compare(body0.GetLocalizedName(), body1.GetLocalizedName());
        }
        #endregion

        /// <summary>
        /// Hands the click to the parent cell. Root overrides this to decide between navigating and
        /// acting.
        /// </summary>
        public virtual void PopAction(Cell cell)
        {
            parent.PopAction(cell);
        }

        /// <summary>
        /// Re-links every cell to this panel before recursing. This undoes parent changes made when
        /// the same cell was added to another panel.
        /// </summary>
        public void FinalizeHierarchy()
        {
            foreach (var cell in cells)
            {
                cell.parent = this;
                cell.FinalizeHierarchy();
            }
        }

        public void CloseAndDeselectAll()
        {
            opened = false;

            foreach (var cell in cells)
            {
                cell.CloseAndDeselectAll();
            }

            if (genericChildPanel != null)
            {
                genericChildPanel.CloseAndDeselectAll();
            }
        }

        /// <summary>
        /// Searches the stored cells depth-first and stops at the first hit. Only when none matches
        /// does the generic child panel get the chance to generate its cells and return one; it is
        /// then hung under the stored cell it belongs to, so navigation can climb back up.
        /// </summary>
        public virtual Cell FindCell(Cell.Type _type, Element.TargetIncludingConstellation _elementTarget)
        {
            var cell = default(Cell);
            foreach (var c in cells)
            {
                cell = c.FindCell(_type, _elementTarget);
                if (cell != null)
                {
                    break;
                }
            }

            if (cell == null && genericChildPanel != null)
            {
                var parentCelll = default(Cell);
                cell = genericChildPanel.FindCellAndCreateGenerics(_type, _elementTarget, cells, out parentCelll);
                if (cell != null)
                {
                    if (parentCelll == null)
                    {
                        UnityEngine.Debug.LogError("generic cell created but its parent cell not found");
                    }

                    genericChildPanel.parent = parentCelll;
                }
            }

            return cell;
        }

        /// <summary>
        /// True if any cell in this subtree, or the generic child panel, has an element target.
        /// Root uses this to leave out empty categories.
        /// </summary>
        public virtual bool ContainsAnyElementTarget()
        {
            foreach (var cell in cells)
            {
                if (cell.ContainsAnyElementTarget())
                {
                    return true;
                }
            }
            if (genericChildPanel != null)
            {
                return genericChildPanel.ContainsAnyElementTarget();
            }
            return false;
        }

        /// <summary>
        /// Climbs through parent cells. A panel without a parent yields null, and Root yields
        /// itself.
        /// </summary>
        public virtual Root FindRoot()
        {
            if (parent == null)
            {
                return null;
            }

            return parent.FindRoot();
        }
    }
}
