/*
 * Generates the moon list for one planet: a planet heading, the planet itself, a moons heading,
 * and one cell per moon from the categorized elements' planet-to-moons dictionary. One instance is
 * shared by the planet panels and is rebuilt only when a different planet is requested. A search
 * for a moon target finds its planet, locates that planet's cell among the caller's cells,
 * rebuilds the list and returns the moon's cell. Opening is limited to bodies that have at least
 * one moon.
 */
using System.Collections.Generic;
using DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data
{
    public class PanelMoons : PanelGenericCells
    {
        /// <summary>
        /// The planet whose moons are currently in cells. It is compared against to skip
        /// rebuilding.
        /// </summary>
        Body planet;
        View.ElementsCategorized elements;

        public PanelMoons(View.ElementsCategorized _elements)
        {
            elements = _elements;
        }

        public override Cell FindCellAndCreateGenerics(Cell.Type findType, Element.TargetIncludingConstellation findElementTarget, List<Cell> parentCells, out Cell parentCell)
        {
            parentCell = null;

            // Only plain element targets can be moons. Group targets, empty targets and other cell
            // types return null.
            if (findType != Cell.Type.ElementTarget || findElementTarget == null || findElementTarget.GetTypeValue() != Element.Target.Type.Element)
            {
                return null;
            }

            //-------

            var findPlanet = default(Body);
            var findMoon = default(Body);

            // Scans every planet's moon list for the target, recording both the moon and its
            // planet.
            if (elements != null && elements.moonsDict != null && elements.moonsDict.Keys.Count > 0)
            {
                foreach (var p in elements.moonsDict.Keys)
                {
                    var moons = elements.moonsDict[p];
                    if (moons != null && moons.Count > 0)
                    {
                        foreach (var m in moons)
                        {
                            if (m != null &&
                                m.selfTarget.EqualsCountingWithCreatedGroupChild(findElementTarget))
                            {
                                findPlanet = p;
                                findMoon = m;
                                break;
                            }
                        }
                    }
                }
            }

            if (findMoon == null)
            {
                return null;
            }

            //-----

            if (parentCells != null)
            {
                // Finds the planet's cell among the caller's stored cells, so that the caller can
                // attach this panel under it.
                foreach (var c in parentCells)
                {
                    if (c != null && c.type == Data.Cell.Type.ElementTarget && c.elementTarget.EqualsCountingWithCreatedGroupChild(findPlanet.selfTarget))
                    {
                        parentCell = c;
                        break;
                    }
                }
            }

            // The list is rebuilt before the lookup because cells may still hold another planet's
            // moons.
            CreateGenericMoonCells(findPlanet);

            if (cells != null)
            {
                foreach (var cell in cells)
                {
                    // Returns the generated cell whose target matches the moon.
                    if (cell != null && cell.elementTarget.EqualsCountingWithCreatedGroupChild(findMoon.selfTarget))
                    {
                        return cell;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reports true without inspecting cells, because they are only generated on demand.
        /// </summary>
        public override bool ContainsAnyElementTarget()
        {
            return true;
        }

        public override void CreateGenericCells(Cell.Type parentType, Element.TargetIncludingConstellation parentElementTarget)
        {
            if (parentElementTarget.GetTypeValue() != Element.Target.Type.Element)
            {
                UnityEngine.Debug.LogError("create generic cells for moons must have parentElementTarget with type Element");
            }
            CreateGenericMoonCells(parentElementTarget.GetBody());
        }

        public void CreateGenericMoonCells(Body _planet)
        {
            // For the same planet, the existing cells are kept and nothing goes back to the pool.
            if (planet == _planet)
            {
                return;
            }

            planet = _planet;

            ClearCells();

            // Headings are non-interactive, while the planet and moon cells are interactive.
            AddCell(false, Cell.Type.Planet);
            AddCell(true, planet);

            AddCell(false, Cell.Type.Moons);

            if (elements.moonsDict.ContainsKey(planet))
            {
                foreach (var moon in elements.moonsDict[planet])
                {
                    AddCell(true, moon.selfTarget);
                }

                // cellsMax is the largest moon count of any planet plus the three non-moon cells
                // added above. For example, a largest count of 5 gives 8. It is only recomputed
                // when the planet has a dictionary entry.
                cellsMax = 0;
                foreach (var p in elements.moonsDict.Keys)
                {
                    if (cellsMax < elements.moonsDict[p].Count)
                    {
                        cellsMax = elements.moonsDict[p].Count;
                    }
                }
                cellsMax += 3; //planet & moon targets + padding
            }
        }

        public override bool ValidOpenFor(Cell cell)
        {
            // A cell may open this panel only if it targets a single element whose body has at
            // least one moon in the dictionary.
            if (cell.elementTarget == null || cell.elementTarget.GetTypeValue() != Element.Target.Type.Element)
            {
                return false;
            }

            var element = cell.elementTarget.GetElement();

            if (element.body == null || !elements.moonsDict.ContainsKey(element.body) || elements.moonsDict[element.body].Count == 0)
            {
                return false;
            }

            return true;
        }
    }
}
