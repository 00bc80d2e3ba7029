/*
 * Top of the search hierarchy. Init builds, once, every category panel and the shared cells that
 * open them from the view's categorized elements. SetStartingPoint chooses which categories appear
 * for a Root.Type and picks an initial selection. PopAction sends each clicked cell either to
 * navigation or to the onAction callback. Navigation state is the openedPanels list: each
 * UpdateNavigation clears it, walks from the chosen cell up through parents, reverses it so the
 * root comes first, and passes it to onNavigation. Init must run before SetStartingPoint, which
 * reuses its cells.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using DrariFen.DeepSpace;
using DrariFen.Stars;
using DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data;
using UnityEngine;

namespace DrariFen.SSS3.UI.Screens.Components.Search.Panels.Data
{
    public class Root : Panel
    {
        /// <summary>
        /// None is the starting value, so the first SetStartingPoint with any other type builds the
        /// root list.
        /// </summary>
        public enum Type { None, SolarSystem, Nightsky, NearStars, StarSystem, Galaxy, PlanetSystem }

        /// <summary>
        /// Upper bound on how many primary stars go into the major stars panel.
        /// </summary>
        public const int MainStarsCount = 100;

        public Panel panelPlanets;
        public Panel panelPlanetsWithoutEarth;
        public PanelMoons panelMoons;
        public Panel panelDwarfs;
        public Panel panelComets;
        public Panel panelSpacecrafts;
        public Panel panelSpacecraftsEarthOrbit;
        public Panel panelSpacecraftsDeepSpace;
        public Panel panelMajorStars;
        public Panel panelConstellations;
        public Panel panelSolarSystem;
        public Panel panelMessier;

        public Cell cellSun;
        public Cell cellMoon;
        public Cell cellPlanets;
        public Cell cellMoons;
        public Cell cellDwarfs;
        public Cell cellComets;
        public Cell cellConstellations;
        public Cell cellMajorStars;
        public Cell cellSolarSystem;
        public Cell cellSpacecrafts;
        public Cell cellSpacecraftsEarthOrbit;
        public Cell cellSpacecraftsDeepSpace;
        public Cell cellMessier;
        public Cell cellGalacticCenter;

        /// <summary>
        /// Panels along the current path, root first once UpdateNavigation reverses them. The same
        /// list object is cleared and handed to onNavigation each time.
        /// </summary>
        List<Panel> openedPanels = new List<Panel>();

        [NonSerialized] public Type type;

        Action<List<Panel>> onNavigation;
        Action<Cell> onAction;

        public View view;

        /// <summary>
        /// Guards Init, so a second call keeps the existing panels and callbacks.
        /// </summary>
        private bool initDone;

        public void Init(View _view, Action<List<Panel>> _onNavigation, Action<Cell> _onAction)
        {
            if (initDone)
            {
                return;
            }

            initDone = true;

            view = _view;

            onNavigation = _onNavigation;
            onAction = _onAction;

            var _elements = view.elementsAll;

            // One moons panel serves as generic child of both planet panels and as cellMoons'
            // child, so opening it for one planet replaces the moons of another.
            panelMoons = new PanelMoons(_elements);
            
            //planets

            panelPlanets = new Panel();
            panelPlanets.genericChildPanel = panelMoons;
            foreach (var planet in _elements.planets)
            {
                panelPlanets.AddCell(true, planet);
            }

            //planets w.o. earth

            panelPlanetsWithoutEarth = new Panel();
            panelPlanetsWithoutEarth.genericChildPanel = panelMoons;
            foreach (var planet in _elements.planets)
            {
                // The Nightsky list uses this panel, which leaves out the planet whose id is
                // "earth".
                if (planet.id != "earth")
                {
                    panelPlanetsWithoutEarth.AddCell(true, planet);
                }
            }

            //dwarfs

            panelDwarfs = new Panel();
            foreach (var dwarf in _elements.dwarfs)
            {
                panelDwarfs.AddCell(true, dwarf);
            }

            //comets
            panelComets = new Panel();
            foreach (var comet in _elements.comets)
            {
                panelComets.AddCell(true, comet);
            }
            // Comets are the only list sorted by localized name; the others keep their source
            // order.
            panelComets.SortCellsByLocalizedNames();

            //spacecrafts

            panelSpacecrafts = new Panel();

            panelSpacecraftsEarthOrbit = new Panel();
            panelSpacecraftsDeepSpace = new Panel();
            foreach (var spacecraft in _elements.spacecrafts)
            {
                // Spacecraft with TLE orbit data go under Earth orbit, and all others under deep
                // space.
                if (spacecraft.calc.tle != null)
                {
                    panelSpacecraftsEarthOrbit.AddCell(true, spacecraft);
                }
                else
                {
                    panelSpacecraftsDeepSpace.AddCell(true, spacecraft);
                }
            }

            //messier

            panelMessier = new Panel();
            foreach (var dso in _elements.messier)
            {
                panelMessier.AddCell(true, dso.dso);
            }

            //stars

            panelMajorStars = new Panel();
            {
                var mainStarIDs = new List<int>();
                {
                    var count = MainStarsCount;
                    // Takes the first MainStarsCount IDs in primaryStarIDs order, or all of them
                    // if there are fewer. For example, 80 IDs yield 80 cells.
                    for (int i = 0; mainStarIDs.Count < count && i < _elements.starsGroup.stars.data.primaryStarIDs.Count; ++i)
                    {
                        mainStarIDs.Add(_elements.starsGroup.stars.data.primaryStarIDs[i]);
                    }
                }
                for (int i = 0; i < mainStarIDs.Count; ++i)
                {
                    panelMajorStars.AddCell(true, new Element.Target(_elements.starsGroup, mainStarIDs[i]));
                }
            }

            //constellations

            panelConstellations = new Panel();
            for (int i = 0; i < _elements.starsGroup.constellations.data.constellations.Length; ++i)
            {
                panelConstellations.AddCell(true,
                    new Element.TargetIncludingConstellation(_elements.starsGroup, _elements.starsGroup.constellations.data.constellations[i])
                    );
            }

            //
            cellSun = new Cell(true, new Element.Target(_elements.starsGroup, 0));
            // The "moon" key must exist in bodyIDDict, because the dictionary indexer is used
            // here.
            cellMoon = new Cell(true, _elements.bodyIDDict["moon"]);
            cellPlanets = new Cell(true, Cell.Type.Planets);
            cellPlanets.child = panelPlanets;
            cellMoons = new Cell(true, Cell.Type.Moons);
            cellMoons.child = panelMoons;
            cellDwarfs = new Cell(true, Cell.Type.Dwarfs);
            cellDwarfs.child = panelDwarfs;
            cellComets = new Cell(true, Cell.Type.Comets);
            cellComets.child = panelComets;
            cellConstellations = new Cell(true, Cell.Type.Constellations);
            cellConstellations.child = panelConstellations;
            cellMajorStars = new Cell(true, Cell.Type.MajorStars);
            cellMajorStars.child = panelMajorStars;
            cellSolarSystem = new Cell(true, Cell.Type.SolarSystem);

            cellSpacecrafts = new Cell(true, Cell.Type.Spacecrafts);
            cellSpacecrafts.child = panelSpacecrafts;

            cellSpacecraftsEarthOrbit = new Cell(true, Cell.Type.SpacecraftsEarthOrbit);
            cellSpacecraftsEarthOrbit.child = panelSpacecraftsEarthOrbit;

            cellSpacecraftsDeepSpace = new Cell(true, Cell.Type.SpacecraftsDeepSpace);
            cellSpacecraftsDeepSpace.child = panelSpacecraftsDeepSpace;

            // The spacecraft panel holds no elements directly, only these two sub-category cells.
            panelSpacecrafts.AddCell(true, cellSpacecraftsEarthOrbit);
            panelSpacecrafts.AddCell(true, cellSpacecraftsDeepSpace);

            cellGalacticCenter = new Cell(true, new Element.Target(_elements.milkyWay));
            cellMessier = new Cell(true, Cell.Type.MessierObjects);
            cellMessier.child = panelMessier;

            panelSolarSystem = new Panel();
            // cellSun and the category cells are also placed in Root's own list. Each AddCell here
            // re-parents them, and the FinalizeHierarchy in Root's ClearNavigation sets them back
            // before each navigation.
            panelSolarSystem.AddCell(true, cellSun);
            panelSolarSystem.AddCell(true, cellPlanets);
            panelSolarSystem.AddCell(true, cellDwarfs);
            panelSolarSystem.AddCell(true, cellComets);
            panelSolarSystem.AddCell(true, cellSpacecrafts);

            cellSolarSystem.child = panelSolarSystem;
        }

        /// <summary>
        /// Converts a plain selection into the constellation-aware target. A stars group with a
        /// selected constellation (ID not -1) starts at that constellation. Other elements and
        /// groups are wrapped unchanged, and no selection starts at the root list.
        /// </summary>
        public void SetStartingPoint(Type type, Element.Target sel)
        {
            switch (sel.GetTypeValue())
            {
                case Element.Target.Type.Element:
                    if (sel.GetElement() is DrariFen.Stars.StarsGroup)
                    {
                        var starsGroup = sel.GetElement() as DrariFen.Stars.StarsGroup;
                        if (starsGroup.constellations.constellationIDSel != -1)
                        {
                            var constellation = starsGroup.constellations.data.constellations[starsGroup.constellations.constellationIDSel];
                            SetStartingPoint(type, new Element.TargetIncludingConstellation(starsGroup, constellation));
                            // The break skips the generic wrapping below once the constellation
                            // has been used.
                            break;
                        }
                    }
                    SetStartingPoint(type, new Element.TargetIncludingConstellation(sel));
                    break;
                case Element.Target.Type.Group:
                    SetStartingPoint(type, new Element.TargetIncludingConstellation(sel));
                    break;
                case Element.Target.Type.None:
                    SetStartingPoint(type, (Element.TargetIncludingConstellation)null);
                    break;
            }
        }

        /// <summary>
        /// The root list is rebuilt only when the type changes. Repeated calls with the same type
        /// only move the selection.
        /// </summary>
        public void SetStartingPoint(Type _type, Element.TargetIncludingConstellation _sel = null)
        {
            if (type != _type)
            {
                type = _type;

                cells.Clear();

                #region NEWUI
                switch (_type)
                {
                    case Type.Nightsky:
                        // The private AddCell drops any category with no element target anywhere
                        // beneath it.
                        AddCell(cellSun);
                        AddCell(cellMoon);
                        AddCell(cellPlanets);
                        AddCell(cellDwarfs);
                        AddCell(cellComets);
                        AddCell(cellSpacecrafts);
                        AddCell(cellConstellations);
                        AddCell(cellMajorStars);
                        AddCell(cellMessier);
                        AddCell(cellGalacticCenter);
                        // cellPlanets is shared, so its child is switched per type: Nightsky uses
                        // the list without earth, and SolarSystem uses the full one.
                        cellPlanets.child = panelPlanetsWithoutEarth; //use panelPlanets without earth
                        break;

                    case Type.SolarSystem:
                        AddCell(cellSun);
                        AddCell(cellPlanets);
                        AddCell(cellDwarfs);
                        AddCell(cellComets);
                        AddCell(cellSpacecrafts);
                        AddCell(cellConstellations);
                        AddCell(cellMajorStars);
                        AddCell(cellMessier);
                        AddCell(cellGalacticCenter);
                        cellPlanets.child = panelPlanets;
                        break;

                    // These types show the solar system as the single cellSolarSystem entry.
                    // PlanetSystem matches no case, so its list stays empty.
                    case Type.NearStars:
                    case Type.StarSystem:
                    case Type.Galaxy:
                        AddCell(cellSolarSystem);
                        AddCell(cellMajorStars);
                        AddCell(cellMessier);
                        AddCell(cellGalacticCenter);
                        break;
                }
                #endregion
            }

            //-------

            if (_sel != null && !_sel.IsEmpty())
            {
                // A non-empty selection opens the path to it; otherwise only the root list is
                // shown.
                UpdateNavigation(_sel);
            }
            else
            {
                UpdateNavigation();
            }
        }

        /// <summary>
        /// Keeps a category only if something beneath it has an element target. Unlike the base
        /// AddCell, it leaves the cell's parent as it is.
        /// </summary>
        private void AddCell(Cell cell)
        {
            if (cell.ContainsAnyElementTarget())
            {
                cells.Add(cell);
            }
        }

        public override void PopAction(Cell cell)
        {
            // Cells with a child panel, or cells their panel's generic child accepts (such as a
            // planet with moons), navigate. Every other cell goes to onAction.
            if (cell.child != null || (cell.parent.genericChildPanel != null && cell.parent.genericChildPanel.ValidOpenFor(cell)))
            {
                UpdateNavigation(cell);
            }
            else
            {
                this.onAction(cell);
            }
        }

        #region internal

        void ClearNavigation()
        {
            // Parents are re-linked first, so CloseAndDeselectAll reaches the shared cells through
            // this root; then the old path is dropped.
            FinalizeHierarchy();
            CloseAndDeselectAll();
            openedPanels.Clear();
        }

        public void UpdateNavigation()
        {
            ClearNavigation();

            openedPanels.Add(this);

            onNavigation(openedPanels);
        }

        public void UpdateNavigation(Element.TargetIncludingConstellation elementTarget)
        {
            ClearNavigation();

            // Searches the stored cells and, through the planet panels, generated moon cells. An
            // unknown target falls back to the root list.
            var cell = FindCell(Data.Cell.Type.ElementTarget, elementTarget);
            if (cell == null)
            {
                UpdateNavigation();
                return;
            }

            UpdateNavigation(cell);
        }

        /// <summary>
        /// The cell's own panel, either its stored child or the freshly filled generic panel, is
        /// added first. The climb then marks each cell selected, marks each panel opened and adds
        /// it. For example, a planet with moons adds the moons panel, then the planet's panel, and
        /// so on upward; reversing puts the root first.
        /// </summary>
        public void UpdateNavigation(Cell cell)
        {
            ClearNavigation();

            if (cell.child != null)
            {
                openedPanels.Add(cell.child);
            }
            else if (cell.parent.genericChildPanel != null && cell.parent.genericChildPanel.ValidOpenFor(cell))
            {
                // The shared generic panel is hung under this cell and refilled for it before
                // being shown.
                cell.parent.genericChildPanel.parent = cell;
                cell.parent.genericChildPanel.CreateGenericCells(cell.type, cell.elementTarget);
                openedPanels.Add(cell.parent.genericChildPanel);
            }

            Cell _cell = cell;
            while (_cell != null)
            {
                _cell.selected = true; //some cells may have the same .parent,
                                       //so this root.cell has been probably
                                       //updated with a new .selected = true value
                                       //from another root.cell.parent.cell. Thus
                                       //Root.mono.OnSelect() may never get proper cell.selected = true
                if (_cell.parent != null)
                {
                    _cell.parent.opened = true;
                    openedPanels.Add(_cell.parent);
                    _cell = _cell.parent.parent;
                }
            }

            // Reversed so the list runs from Root down to the deepest opened panel.
            openedPanels.Reverse();

            onNavigation(openedPanels);
        }


        /// <summary>
        /// Returns a cell's heading text. Element cells use the constellation, spacecraft, body,
        /// deep-sky or star name; category cells use fixed localization keys. Anything unmatched
        /// logs an error and returns an empty string.
        /// </summary>
        public string GetLocalizedCellTopic(Cell cell)
        {
            switch (cell.type)
            {
                case Cell.Type.ElementTarget:
                    if (cell.elementTarget.IsConstellation())
                    {
                        return cell.elementTarget.GetConstellation().GetCurrentName();
                    }
                    else
                    {
                        switch (cell.elementTarget.GetTypeValue())
                        {
                            case Element.Target.Type.Element:
                                var element = cell.elementTarget.GetElement();
                                if (element.body != null)
                                {
                                    if (element.body.type == Body.BodyType.Spacecraft)
                                    {
                                        // Spacecraft use their own naming call rather than the
                                        // generic body name.
                                        return element.body.GetSpacecraftLocalizedName(false);
                                    }
                                    else
                                    {
                                        return element.body.GetLocalizedName();
                                    }
                                }
                                else
                                {
                                    if (element.dso)
                                    {
                                        return element.dso.GetLocalizedNameIncludingGalacticCenter();
                                    }
                                }
                                break;
                            case Element.Target.Type.Group:
                                var group = cell.elementTarget.GetElementGroup();
                                if (group is DrariFen.Stars.StarsGroup)
                                {
                                    // A star inside a stars group is named from the target's group
                                    // key.
                                    return (group as DrariFen.Stars.StarsGroup).stars.data.GetStarNameCombined(cell.elementTarget.GetElementGroupKey(), true);
                                }
                                break;
                        }
                    }
                    break;

                case Cell.Type.SolarSystem: return LocalizationManager.GetTranslation("objects/list/solarSystem");
                case Cell.Type.Planet: return LocalizationManager.GetTranslation("objects/types/planet");
                case Cell.Type.Planets: return LocalizationManager.GetTranslation("objects/types/planet_plural");
                case Cell.Type.Moons: return LocalizationManager.GetTranslation("objects/types/moon_plural");
                case Cell.Type.Dwarfs: return LocalizationManager.GetTranslation("objects/types/dwarfPlanet_plural");
                case Cell.Type.Comets: return LocalizationManager.GetTranslation("objects/types/comet_plural");
                case Cell.Type.Spacecrafts: return LocalizationManager.GetTranslation("objects/types/spacecraft_plural");
                case Cell.Type.SpacecraftsEarthOrbit: return LocalizationManager.GetTranslation("objects/types/earthOrbit");
                case Cell.Type.SpacecraftsDeepSpace: return LocalizationManager.GetTranslation("objects/types/deepSpace");
                case Cell.Type.Constellations: return LocalizationManager.GetTranslation("objects/types/constellation_plural");
                case Cell.Type.MajorStars: return LocalizationManager.GetTranslation("objects/types/star_plural");
                case Cell.Type.MessierObjects: return LocalizationManager.GetTranslation("objects/types/messierObject_plural");
            }

            Debug.LogError("could not find cell name : cell[" + cell + "]");

            return string.Empty;
        }

        #endregion

        /// <summary>
        /// Ends the FindRoot climb that panels and cells start.
        /// </summary>
        public override Root FindRoot()
        {
            return this;
        }
    }
}
