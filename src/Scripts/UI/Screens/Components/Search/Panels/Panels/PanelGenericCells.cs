/*
 * A panel whose cells are regenerated on demand for whichever cell opens it, with subclasses
 * supplying the generation and lookup. Cells are recycled through a static pool: ClearCells
 * returns them to the pool, and the overridden AddCell takes from it and resets their state.
 */
using System.Collections.Generic;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data
{
    public class PanelGenericCells : Panel
    {
        /// <summary>
        /// Static, so cells freed by one generic panel can be reused by any other.
        /// </summary>
        static Stack<Cell> cellsPool = new Stack<Cell>();

        /// <summary>
        /// The largest cell count this panel can show for any parent. The view uses it as a minimum
        /// row count, so row heights stay steady between parents.
        /// </summary>
        public int cellsMax;

        public override Cell AddCell(bool interactive, Cell.Type type)
        {
            var res = cellsPool.Count > 0 ? cellsPool.Pop() : new Cell();
            cells.Add(res);

            res.type = type;
            res.parent = this;
            // Pooled cells still carry old state, so their target, selection and child are reset
            // here.
            res.elementTarget.ClearElement();
            res.selected = false;
            res.child = null;
            res.interactive = interactive;

            return res;
        }

        public void ClearCells()
        {
            foreach (var cell in cells)
            {
                cellsPool.Push(cell);
            }
            cells.Clear();
        }

        /// <summary>
        /// Lookups go through FindCellAndCreateGenerics instead, which the owning panel calls.
        /// </summary>
        public override Cell FindCell(Cell.Type _type, Element.TargetIncludingConstellation _elementTarget)
        {
            UnityEngine.Debug.LogError("generic panel should never be called FindCell()");
            return null;
        }

        public virtual Cell FindCellAndCreateGenerics(Cell.Type findType, Element.TargetIncludingConstellation findElementTarget, List<Cell> parentCells, out Cell parentCell)
        {
            UnityEngine.Debug.LogError("generic panel should override CreateGenericCells()");
            parentCell = null;
            return null;
        }

        public override bool ContainsAnyElementTarget()
        {
            UnityEngine.Debug.LogError("generic panel should override ContainsAnyElementTarget()");
            return false;
        }

        public virtual void CreateGenericCells(Cell.Type parentType, Element.TargetIncludingConstellation parentElementTarget)
        {
            UnityEngine.Debug.LogError("generic panel should override CreateGenericCells()");
        }

        /// <summary>
        /// By default, any cell may open this panel.
        /// </summary>
        public virtual bool ValidOpenFor(Cell cell)
        {
            return true;
        }
    }

}
