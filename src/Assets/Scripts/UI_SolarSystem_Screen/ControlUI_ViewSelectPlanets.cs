/*
 * Fills a grid of 4 columns by 3 rows with body buttons according to listType. The lists are:
 * planets with their moon or a moons arrow, one planet's moons, the dwarf planets, or only the
 * planets that have moons. Rows, cells and buttons are pooled: ClearGrid parks them under
 * gridParent, and CreateGrid takes from the pools before instantiating new ones. SetType or a
 * drill-down callback sets listType, then UpdateContent clears every button and refills the slots.
 * Choosing a body hands it to ControlSSS3.A.ui; drill-down buttons only change listType and redraw
 * in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControlUI_ViewSelectPlanets : MonoBehaviour {
	private SolarBody body;
	/// <summary>
	/// planet is the body whose moons the PlanetSystem list iterates.
	/// </summary>
	private SolarBody planet;

	public enum ListType {
		None,
        SelectPlanetSystem,
        SelectPlanetExplore_SolarSystem,
        SelectPlanetExplore_PlanetSystem,
        SelectPlanetExplore_Dwarfs
    }

    public GameObject prefabRow;
    public GameObject prefabCell;
    public ControlUI_ViewSelectPlanetsButton prefabButton;

    public Transform gridParent;

    public ListType listType;

    public float bodyScaleMain = 1;
    public float bodyScaleSub = 1;

    /// <summary>
    /// The live lists are filled in row-major order, so with 4 columns, buttons[r*4 + c] is the
    /// button at row r, column c. buttons and cells always grow together, one entry per cell.
    /// </summary>
    private List<GameObject> rows = new List<GameObject>();
    private List<GameObject> cells = new List<GameObject>();
    private List<ControlUI_ViewSelectPlanetsButton> buttons = new List<ControlUI_ViewSelectPlanetsButton>();

    /// <summary>
    /// poolCells and poolButtons are filled and drained in step, so taking a pooled cell always
    /// comes with taking a pooled button.
    /// </summary>
    private List<GameObject> poolRows = new List<GameObject>();
    private List<GameObject> poolCells = new List<GameObject>();
    private List<ControlUI_ViewSelectPlanetsButton> poolButtons = new List<ControlUI_ViewSelectPlanetsButton>();

    private void CreateGrid (int cntCols, int cntRows)
    {
        // Skips the rebuild when the grid already has cntRows rows with cntCols cells each. For
        // example, 12 cells over 3 rows gives 12 / 3 = 4 columns, so CreateGrid(4, 3) returns at
        // once.
        if (this.rows.Count > 0 && this.cells.Count > 0 && this.rows.Count == cntRows && this.cells.Count / this.rows.Count == cntCols) {
            return;
        }

        this.ClearGrid();

        for (int rowIndex = 0; rowIndex < cntRows; rowIndex++)
        {
            GameObject row;
            if (this.poolRows.Count > 0)
            {
                row = this.poolRows[0];
                this.poolRows.RemoveAt(0);
            }
            else
            {
                row = Instantiate<GameObject>(this.prefabRow);
            }
            row.name = "row" + rowIndex;
            row.transform.SetParent(this.gridParent, false);
            row.gameObject.SetActive(true);
            this.rows.Add(row);

            for (int colIndex = 0; colIndex < cntCols; colIndex++)
            {
                GameObject cell;
                ControlUI_ViewSelectPlanetsButton button;
                if (this.poolCells.Count > 0)
                {
                    cell = this.poolCells[0];
                    this.poolCells.RemoveAt(0);

                    button = this.poolButtons[0];
                    this.poolButtons.RemoveAt(0);
                }
                else
                {
                    cell = Instantiate<GameObject>(this.prefabCell);
                    // New buttons are cleared immediately, so they start in the same hidden, empty
                    // state as pooled ones.
                    button = Instantiate<ControlUI_ViewSelectPlanetsButton>(this.prefabButton);
                    button.Clear();
                }

                cell.name = "cell" + colIndex;
                cell.transform.SetParent(row.transform, false);
                cell.gameObject.SetActive(true);
                this.cells.Add(cell);

                button.name = "button";
                button.transform.SetParent(cell.transform, false);
                // Buttons stay hidden until UpdateContent calls a SetMain on them; unused slots
                // remain as empty gaps in the layout.
                button.gameObject.SetActive(false);
                this.buttons.Add(button);
            }
        }

    }

    /// <summary>
    /// Moves every live object to its pool and reparents it to gridParent. Buttons leave their
    /// cells and cells leave their rows before the rows are pooled and reused.
    /// </summary>
    private void ClearGrid()
    {
        foreach (ControlUI_ViewSelectPlanetsButton button in this.buttons)
        {
            button.gameObject.SetActive(false);
            button.transform.SetParent(this.gridParent, false);
            button.name = "empty_button";
            button.Clear();
            this.poolButtons.Add(button);
        }

        foreach (GameObject cell in this.cells)
        {
            cell.gameObject.SetActive(false);
            cell.transform.SetParent(this.gridParent, false);
            cell.name = "empty_cell";
            this.poolCells.Add(cell);
        }

        foreach (GameObject row in this.rows)
        {
            row.gameObject.SetActive(false);
            row.transform.SetParent(this.gridParent, false);
            row.name = "empty_row";
            this.poolRows.Add(row);
        }

        this.buttons.Clear();
        this.cells.Clear();
        this.rows.Clear();
    }

    /// <summary>
    /// Resets every button without changing the grid layout. It runs before each refill, so slots
    /// the new list does not use end up hidden.
    /// </summary>
    private void ClearButtons ()
    {
        foreach (var item in this.buttons)
        {
            item.Clear();
        }
    }

    /// <summary>
    /// The final action for a body button. In the PlanetSystem list it opens that planet's system
    /// view; in any explore list it opens the planet menu for the body. With listType None it does
    /// nothing.
    /// </summary>
    private void ButtonAction_SelectBody (SolarBody _body)
    {
        switch (this.listType)
        {
            case ListType.SelectPlanetSystem:
                ControlSSS3.A.ui.SetViewPlanetSystemLast(_body);
                break;
            case ListType.SelectPlanetExplore_SolarSystem:
            case ListType.SelectPlanetExplore_PlanetSystem:
            case ListType.SelectPlanetExplore_Dwarfs:
                ControlSSS3.A.ui.SetViewPlanetMenuLast(_body);
                break;
        }
    }

    /// <summary>
    /// Used by the up arrow in the moon and dwarf lists; the body argument is ignored.
    /// </summary>
    private void ButtonAction_SelectPlanetExplore_SolarSystem (SolarBody _body)
    {
        this.listType = ListType.SelectPlanetExplore_SolarSystem;
        this.UpdateContent();
    }

    /// <summary>
    /// Reached from a planet's moons arrow. OnClickSub passes bodyMain because the arrow has no sub
    /// body, so _body is the planet itself.
    /// </summary>
    private void ButtonAction_SelectPlanetExplore_PlanetSystem (SolarBody _body)
    {
        this.body = _body;
        this.planet = SCSolarSystem.GetPlanetFromBody(_body);

        this.listType = ListType.SelectPlanetExplore_PlanetSystem;
        this.UpdateContent();
    }

    /// <summary>
    /// Reached from the Pluto slot. The dwarf list always shows Control.A.solarSystem.Dwarfs,
    /// whatever _body is.
    /// </summary>
    private void ButtonAction_SelectPlanetExplore_Dwarfs (SolarBody _body)
    {
        this.planet = SCSolarSystem.GetPlanetFromBody(_body);

        this.listType = ListType.SelectPlanetExplore_Dwarfs;
        this.UpdateContent();
    }

    /// <summary>
    /// An explore type together with a body goes through SetTypeExploreWithBody, which chooses the
    /// explore list from the body and ignores _listType. Every other combination uses _listType as
    /// given.
    /// </summary>
    public void SetType (ListType _listType, SolarBody body = null)
    {
        if (
            (_listType == ListType.SelectPlanetExplore_SolarSystem || _listType == ListType.SelectPlanetExplore_PlanetSystem || _listType == ListType.SelectPlanetExplore_Dwarfs) &&
            body != null) {
            this.SetTypeExploreWithBody(body);
        } else {
            this.listType = _listType;
            this.UpdateContent();
        }
    }
    
    /// <summary>
    /// Picks the explore list that contains the body. A planet gives the solar-system list and a
    /// dwarf gives the dwarf list. A moon gives its planet's moon list, unless that planet has only
    /// one moon, which the solar-system list already shows as a sub button. Other body types keep
    /// the solar-system default.
    /// </summary>
    public void SetTypeExploreWithBody(SolarBody _body)
    {
        this.body = _body;
        this.planet = SCSolarSystem.GetPlanetFromBody(_body);

        this.listType = ListType.SelectPlanetExplore_SolarSystem;

        switch (body.type)
        {
            case SolarBody.Type.Planet:
                this.listType = ListType.SelectPlanetExplore_SolarSystem; 
                break;
            case SolarBody.Type.Moon:
                this.listType = this.planet.PlanetSystem.Length == 1 ? ListType.SelectPlanetExplore_SolarSystem : ListType.SelectPlanetExplore_PlanetSystem; 
                break;
            case SolarBody.Type.Dwarf:
                this.listType = ListType.SelectPlanetExplore_Dwarfs; 
                break;
        }

        this.UpdateContent();
    }

    private void UpdateContent ()
    {
        this.ClearButtons();

        switch (this.listType)
        {
            // Slot 0 is the Sun. Slot 1 is Pluto, labelled as dwarf planets and opening the dwarf
            // list. Slots 2 and 3 stay empty. Slots 4 to 11 hold up to eight planets in list
            // order.
            case ListType.SelectPlanetExplore_SolarSystem:
                {
                    this.CreateGrid(4, 3);

                    this.buttons[0].SetMain(this.ButtonAction_SelectBody, Control.A.solarSystem.Sun, this.GetSchemSize(Control.A.solarSystem.Sun) * this.bodyScaleMain);
                    this.buttons[1].SetMain(this.ButtonAction_SelectPlanetExplore_Dwarfs, Control.A.solarSystem.Pluto, this.GetSchemSize(Control.A.solarSystem.Pluto) * this.bodyScaleMain, "objects/types/dwarfPlanet_plural");

                    int i = 4;
                    foreach (SolarBody planet in Control.A.solarSystem.Planets)
                    {
                        this.buttons[i].SetMain(this.ButtonAction_SelectBody, planet, this.GetSchemSize(planet) * this.bodyScaleMain);
                        // A planet with no moons leaves its sub part hidden. Exactly one moon is
                        // shown directly as the sub button. More than one moon shows a down arrow
                        // that switches to this planet's moon list.
                        if (planet.PlanetSystem.Length != 0)
                        {
                            if (planet.PlanetSystem.Length > 1)
                            {
                                this.buttons[i].SetSubArrowDown(this.ButtonAction_SelectPlanetExplore_PlanetSystem, "objects/types/moon_plural");
                            }
                            else
                            {
                                this.buttons[i].SetSub(this.ButtonAction_SelectBody, planet.PlanetSystem[0], this.GetSchemSize(planet.PlanetSystem[0]) * this.bodyScaleSub);
                            }
                        }

                        i++;
                    }

                    break;
                }
            case ListType.SelectPlanetExplore_PlanetSystem:
                {
                    this.CreateGrid(4, 3);

                    // Slot 0 is an up arrow back to the solar-system list and slot 1 is the
                    // planet. Moons fill slots 4 to 11, leaving room for eight.
                    this.buttons[0].SetMainArrowUp(this.ButtonAction_SelectPlanetExplore_SolarSystem, "objects/list/solarSystem");

                    this.buttons[1].SetMain(this.ButtonAction_SelectBody, this.planet, this.GetSchemSize(this.planet) * this.bodyScaleMain);

                    int i = 4;
                    foreach (SolarBody pmoon in this.planet.PlanetSystem)
                    {
                        this.buttons[i++].SetMain(this.ButtonAction_SelectBody, pmoon, this.GetSchemSize(pmoon) * this.bodyScaleMain);
                    }
                    break;
                }
            case ListType.SelectPlanetExplore_Dwarfs:
                {
                    this.CreateGrid(4, 3);

                    this.buttons[0].SetMainArrowUp(this.ButtonAction_SelectPlanetExplore_SolarSystem, "objects/list/solarSystem");

                    int i = 4;
                    foreach (SolarBody dwarf in Control.A.solarSystem.Dwarfs)
                    {
                        this.buttons[i++].SetMain(this.ButtonAction_SelectBody, dwarf, this.GetSchemSize(dwarf) * this.bodyScaleMain);
                    }
                    break;
                }
            case ListType.SelectPlanetSystem:
                {
                    this.CreateGrid(4, 3);

                    int i = 0;
                    foreach (SolarBody planet in Control.A.solarSystem.Planets)
                    {
                        if (planet.PlanetSystem.Length != 0) {
                            // Only planets with moons are listed, and the fourth column is kept
                            // empty. When i reaches 3, 7 or 11 it moves on to the start of the
                            // next row. Five such planets land in slots 0, 1, 2, 4 and 5, and at
                            // most nine fit.
                            if (i%4 == 3) i++;
                            this.buttons[i++].SetMain(this.ButtonAction_SelectBody, planet, this.GetSchemSize(planet) * this.bodyScaleMain);
                        }
                    }
                    break;
                }
            default: break;
        }
    }

    /// <summary>
    /// Gives the relative render size of a body in the current list; callers multiply it by
    /// bodyScaleMain or bodyScaleSub. It reads listType, so listType must be set before sizes are
    /// requested, as UpdateContent does. Any name or type not in the tables, and listType None,
    /// falls through to 1.
    /// </summary>
    public float GetSchemSize (SolarBody body)
    {
        switch (listType)
        {
            case ListType.SelectPlanetSystem:
            case ListType.SelectPlanetExplore_SolarSystem:
                {
                    switch (body.type)
                    {
                        case SolarBody.Type.Star:
                            return 1f;
                        case SolarBody.Type.Dwarf:
                            return 0.6f;
                        case SolarBody.Type.Moon:
                            return 1f;
                        case SolarBody.Type.Planet:
                            switch (body.name.ToLower())
                            {
                                case "mercury": return 0.5f;
                                case "venus": return 0.98f;
                                case "earth": return 0.98f;
                                case "mars": return 0.8f;
                                case "jupiter": return 1f;
                                case "saturn": return 0.92f;
                                case "uranus": return 0.7f;
                                case "neptune": return 0.7f;
                            }
                            break;
                    }
                    break;
                }
            case ListType.SelectPlanetExplore_PlanetSystem:
                {
                    switch (body.type)
                    {
                        case SolarBody.Type.Planet:
                            return 1f;
                        case SolarBody.Type.Moon:
                            switch (body.name.ToLower())
                            {
                                case "moon": return 0.6f;
                                case "deimos": return 0.3f;
                                case "phobos": return 0.4f;
                                case "callisto": return 0.8f;
                                case "europa": return 0.6f;
                                case "ganymede": return 1f;
                                case "io": return 0.6f;
                                case "dione": return 0.6f;
                                case "enceladus": return 0.4f;
                                case "hyperion": return 0.4f;
                                case "iapetus": return 0.6f;
                                case "mimas": return 0.4f;
                                case "rhea": return 0.85f;
                                case "tethys": return 0.85f;
                                case "titan": return 1f;
                                case "ariel": return 0.8f;
                                case "miranda": return 0.6f;
                                case "oberon": return 0.9f;
                                case "puck": return 0.4f;
                                case "titania": return 1f;
                                case "umbriel": return 0.8f;
                                case "protheus": return 0.5f;
                                case "triton": return 1f;
                            }
                            break;
                    }
                    break;
                }
            case ListType.SelectPlanetExplore_Dwarfs:
                {
                    switch (body.name.ToLower())
                    {
                        case "ceres":
                        case "eris":
                        case "haumea":
                        case "makemake":
                        case "pluto":
                            return 1f;
                    }
                    break;
                }
        }
        return 1f;
    }
}
