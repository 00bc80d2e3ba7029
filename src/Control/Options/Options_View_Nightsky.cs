/// <summary>
/// Holds the night-sky view's display settings as named Value flags and applies each change to the
/// scene. The constructor gathers every flag into options and groups related flags into
/// OptionsListWithMaster and OptionsOnlyOne sets. ResetDefaults writes the starting values, and
/// AddListeners and RemoveListeners attach and detach one handler per flag on its changeBool event.
/// Handlers act on the assigned view and on shared scene objects reached through Control.A, so
/// handlers that touch view need it set first. The line and grid flags for each coordinate system
/// are merged into one grid type by the UpdateGrid helpers.
/// </summary>
public class Options_View_Nightsky : Options
{
    // Variables
    // *********
    public ViewNightsky view;

    private OptionsListWithMaster[] optionsMaster;
    private OptionsOnlyOne[] optionsOnlyOne;

    public Value orientation_device = new Value("orientation_device");
    public Value show_planets = new Value("show_planets");
    public Value show_planet_names = new Value("show_planet_names");
    public Value show_dwarfPlanets = new Value("show_dwarfPlanets");
    public Value show_dwarfPlanet_names = new Value("show_dwarfPlanet_names");
    public Value show_comets = new Value("show_comets");
    public Value show_comet_names = new Value("show_comet_names");
    public Value show_constellations = new Value("show_constellations");
    public Value show_constellation_names = new Value("show_constellation_names");
    public Value show_constellation_lines = new Value("show_constellation_lines");
    public Value show_star_names = new Value("show_star_names");
    public Value show_screenTopics = new Value("show_screenTopics");
    public Value show_line_azimutal = new Value("show_line_azimutal");
    public Value show_line_equatorial = new Value("show_line_equatorial");
    public Value show_line_ecliptic = new Value("show_line_ecliptic");
    public Value show_grid_azimutal = new Value("show_grid_azimutal");
    public Value show_grid_equatorial = new Value("show_grid_equatorial");
    public Value show_grid_ecliptic = new Value("show_grid_ecliptic");
    public Value show_groundAndAtmosphere = new Value("show_groundAndAtmosphere");
    public Value constellation_names_latin = new Value("constellation_names_latin");
    public Value selectable_constellations = new Value("selectable_constellations");
    public Value selectable_stars = new Value("selectable_stars");


    // Functions
    // *********
    public Options_View_Nightsky()
    {
        // Lists every Value field of the class, so a flag added as a field must also be added here
        // to be part of options.
        options = new Value[] {
            orientation_device, show_planets, show_planet_names, show_dwarfPlanets, show_dwarfPlanet_names, show_comets,
            show_comet_names, show_constellations, show_constellation_names, show_constellation_lines, show_star_names,
            show_screenTopics, show_line_azimutal, show_line_equatorial, show_line_ecliptic, show_grid_azimutal,
            show_grid_equatorial, show_grid_ecliptic, show_groundAndAtmosphere,
            constellation_names_latin, selectable_constellations, selectable_stars
        };
        // Each group passes a show flag first, then two booleans, then the flags for that kind's
        // names or lines. Only the constellation group passes true for the second boolean and has
        // two dependents.
        optionsMaster = new OptionsListWithMaster[]
        {
            new OptionsListWithMaster(show_planets, true, false, show_planet_names),
            new OptionsListWithMaster(show_dwarfPlanets, true, false, show_dwarfPlanet_names),
            new OptionsListWithMaster(show_comets, true, false, show_comet_names),
            new OptionsListWithMaster(show_constellations, true, true, show_constellation_names, show_constellation_lines),
        };
        // The azimuthal, equatorial and ecliptic grid flags form one group, and the two selectable
        // flags form another.
        optionsOnlyOne = new OptionsOnlyOne[]
        {
            new OptionsOnlyOne(show_grid_azimutal, show_grid_equatorial, show_grid_ecliptic),
            new OptionsOnlyOne(selectable_constellations, selectable_stars),
        };
    }
    /// <summary>
    /// Every grid and line flag starts off, ground and atmosphere start on, and neither
    /// constellations nor stars are selectable. Planet and dwarf planet names start on, while
    /// comet, constellation and star names start off.
    /// </summary>
    public override void ResetDefaults()
    {
        orientation_device.v = false;
        show_planets.v = true;
        show_planet_names.v = true;
        show_dwarfPlanets.v = true;
        show_dwarfPlanet_names.v = true;
        show_comets.v = true;
        show_comet_names.v = false;
        constellation_names_latin.v = false;
        show_constellations.v = true;
        show_constellation_names.v = false;
        show_constellation_lines.v = true;
        show_star_names.v = false;
        show_screenTopics.v = true;
        show_line_azimutal.v = false;
        show_line_equatorial.v = false;
        show_line_ecliptic.v = false;
        show_grid_azimutal.v = false;
        show_grid_equatorial.v = false;
        show_grid_ecliptic.v = false;
        show_groundAndAtmosphere.v = true;
        selectable_constellations.v = false;
        selectable_stars.v = false;
    }
    /// <summary>
    /// Every flag gets one handler except show_constellations, which appears only in options and as
    /// a group master. RemoveListeners must stay the exact mirror of this list so that no handler
    /// is left attached.
    /// </summary>
    public override void AddListeners()
    {
        orientation_device.changeBool += ChangeOrientationDevice;
        show_planets.changeBool += ShowPlanets;
        show_planet_names.changeBool += ShowPlanetNames;
        show_dwarfPlanets.changeBool += ShowDwarfPlanets;
        show_dwarfPlanet_names.changeBool += ShowDwarfPlanetNames;
        show_comets.changeBool += ShowComets;
        show_comet_names.changeBool += ShowCometNames;
        show_constellation_names.changeBool += ShowConstellationNames;
        show_constellation_lines.changeBool += ShowConstellationLines;
        show_star_names.changeBool += ShowStarNames;
        show_screenTopics.changeBool += ShowScreenTopics;
         show_line_azimutal.changeBool += ShowLineAzimutal;
        show_line_equatorial.changeBool += ShowLineEquatorial;
        show_line_ecliptic.changeBool += ShowLineEcliptic;
        show_grid_azimutal.changeBool += ShowGridAzimutal;
        show_grid_equatorial.changeBool += ShowGridEquatorial;
        show_grid_ecliptic.changeBool += ShowGridEcliptic;
        show_groundAndAtmosphere.changeBool += ShowGroundAndAtmosphere;
        constellation_names_latin.changeBool += SetConstellationNamesLatin;
        selectable_constellations.changeBool += SetSelectableConstellations;
        selectable_stars.changeBool += SetSelectableStars;
    }
    public override void RemoveListeners()
    {
        orientation_device.changeBool -= ChangeOrientationDevice;
        show_planets.changeBool -= ShowPlanets;
        show_planet_names.changeBool -= ShowPlanetNames;
        show_dwarfPlanets.changeBool -= ShowDwarfPlanets;
        show_dwarfPlanet_names.changeBool -= ShowDwarfPlanetNames;
        show_comets.changeBool -= ShowComets;
        show_comet_names.changeBool -= ShowCometNames;
        show_constellation_names.changeBool -= ShowConstellationNames;
        show_constellation_lines.changeBool -= ShowConstellationLines;
        show_star_names.changeBool -= ShowStarNames;
        show_screenTopics.changeBool -= ShowScreenTopics;
        show_line_azimutal.changeBool -= ShowLineAzimutal;
        show_line_equatorial.changeBool -= ShowLineEquatorial;
        show_line_ecliptic.changeBool -= ShowLineEcliptic;
        show_grid_azimutal.changeBool -= ShowGridAzimutal;
        show_grid_equatorial.changeBool -= ShowGridEquatorial;
        show_grid_ecliptic.changeBool -= ShowGridEcliptic;
        show_groundAndAtmosphere.changeBool -= ShowGroundAndAtmosphere;
        constellation_names_latin.changeBool -= SetConstellationNamesLatin;
        selectable_constellations.changeBool -= SetSelectableConstellations;
        selectable_stars.changeBool -= SetSelectableStars;
    }
    
    public void ChangeOrientationDevice(bool v)
    {
        // When no device orientation input is available, the component stays disabled whatever v
        // is, so switching the option on has no effect there.
        if (CameraDeviceOrientation.inputDefault != CameraDeviceOrientation.InputType.None)
            view.deviceOrientation.enabled = v;
        else
            view.deviceOrientation.enabled = false;
    }

    public void ShowPlanets(bool v)
    {
        // The body the view is placed on (view.body) is skipped, so it keeps its active state when
        // planets are hidden.
        foreach (SolarBody b in Control.A.solarSystem.Planets)
            if (b != view.body)
                b.SetActive(v);
    }

    public void ShowPlanetNames(bool v)
    {
        // Sun, moon and planet labels are switched together under the one planet-names flag.
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Sun, v);
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Moons, v);
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Planets, v);
    }

    public void ShowDwarfPlanets(bool v)
    {
        foreach (SolarBody b in Control.A.solarSystem.Dwarfs)
            b.SetActive(v);
    }

    public void ShowDwarfPlanetNames(bool v)
    {
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Dwarfs, v);
    }

    public void ShowComets(bool v)
    {
        foreach (SolarBody b in Control.A.solarSystem.Comets)
            b.SetActive(v);
    }

    public void ShowCometNames(bool v)
    {
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Comets, v);
    }

    public void ShowConstellationLines(bool v)
    {
        Control.A.stars.constLines.SetActive(v);
    }

    public void ShowConstellationNames(bool v)
    {
        Control.A.stars.constTopics.SetActive(v);
    }

    public void ShowStarNames(bool v)
    {
        Control.A.stars.starsTopics.SetActive(v);
    }

    public void ShowScreenTopics(bool v)
    {
        view.screenTopics.control.SetActive(v);
    }

    public void ShowLineAzimutal(bool v)
    {
        // The line and grid handlers ignore v and rebuild the grid type from both stored flags,
        // because both flags drive the same grid object.
        UpdateGridAzimutal();
    }

    public void ShowLineEquatorial(bool v)
    {
        UpdateGridEquatorial();
    }

    public void ShowLineEcliptic(bool v)
    {
        UpdateGridEcliptic();
    }

    public void ShowGridAzimutal(bool v)
    {
        UpdateGridAzimutal();
    }

    public void ShowGridEquatorial(bool v)
    {
        UpdateGridEquatorial();
    }

    public void ShowGridEcliptic(bool v)
    {
        UpdateGridEcliptic();
    }
    
    private void UpdateGridAzimutal()
    {
        // The grid flag wins over the line flag. For example, grid on with ground and atmosphere
        // on gives SphereTop, and with them off gives SphereFull. Grid off with the line on gives
        // CircleBase, and both off gives None.
        view.gridAzimutal.SetType(
            show_grid_azimutal.v
                ? (show_groundAndAtmosphere.v ? NightskyGrid.Type.SphereTop : NightskyGrid.Type.SphereFull)
                : (show_line_azimutal.v ? NightskyGrid.Type.CircleBase : NightskyGrid.Type.None));
    }

    private void UpdateGridEquatorial()
    {
        // Unlike the azimuthal grid, the equatorial grid ignores the ground setting. Grid on gives
        // SphereFull; otherwise the line flag picks CircleBase or None.
        view.gridEquatorial.SetType(
            show_grid_equatorial.v
                ? NightskyGrid.Type.SphereFull
                : (show_line_equatorial.v ? NightskyGrid.Type.CircleBase : NightskyGrid.Type.None));
    }

    private void UpdateGridEcliptic()
    {
        // Uses the same rule as the equatorial grid, with the ecliptic flags.
        view.gridEcliptic.SetType(
            show_grid_ecliptic.v
                ? NightskyGrid.Type.SphereFull
                : (show_line_ecliptic.v ? NightskyGrid.Type.CircleBase : NightskyGrid.Type.None));
    }

    public void ShowGroundAndAtmosphere(bool v)
    {
        view.groundGrid.gameObject.SetActive(v);
        view.skyboxBlackOverlay.SetActive(v);
        // With the ground shown, the Atmosphere skybox is used; with it hidden, the view falls
        // back to DefaultStars.
        view.SetSkyboxType(v ? ViewNightsky.SkyboxType.Atmosphere : ViewNightsky.SkyboxType.DefaultStars);
        // The azimuthal grid type depends on this flag (SphereTop versus SphereFull), so it has to
        // be recomputed here.
        UpdateGridAzimutal();
    }

    public void SetConstellationNamesLatin(bool v)
    {
        // Constellation names are switched on whichever way the Latin setting goes.
        show_constellation_names.v = true;
        StarsList.SetConstellationNamesInLatin(v);
    }

    public void SetSelectableConstellations(bool v)
    {
        // Turning constellation selection on clears the star hover and selection, and turning it
        // off clears the constellation ones. For example, with a star selected, v = true empties
        // starSel and leaves constSel as it is.
        Control.A.stars.selection.hoverableConst = v;
        Control.A.stars.selection.selectableConst = v;
        if (v)
        {
            Control.A.stars.selection.starOver.v = null;
            Control.A.stars.selection.starSel.v = null;
        }
        else
        {
            Control.A.stars.selection.constOver.v = null;
            Control.A.stars.selection.constSel.v = null;
        }
    }

    public void SetSelectableStars(bool v)
    {
        // This mirrors SetSelectableConstellations: enabling stars clears the constellation hover
        // and selection, and disabling clears the star ones.
        Control.A.stars.selection.hoverable = v;
        Control.A.stars.selection.selectable = v;
        if (v)
        {
            Control.A.stars.selection.constOver.v = null;
            Control.A.stars.selection.constSel.v = null;
        }
        else
        {
            Control.A.stars.selection.starOver.v = null;
            Control.A.stars.selection.starSel.v = null;
        }
    }
}
