/// <summary>
/// Holds the planet-system view's display settings and applies each change to the moons of the
/// planet in view.planet.v, the other planets, the shared star labels and the selection. The
/// constructor collects every flag into options and groups moons, planets and constellations with
/// their dependent flags. ResetDefaults, AddListeners and RemoveListeners follow the same pattern
/// as the night-sky options. Moon handlers read view.planet.v, so a planet must be set before they
/// run.
/// </summary>
public class Options_View_PlanetSystem : Options
{
    // Variables
    // *********
    public ViewPlanetSystem view;

    private OptionsListWithMaster[] optionsMaster;
    private OptionsOnlyOne[] optionsOnlyOne;

    public Value sizes_large = new Value("sizes_large");
    public Value show_moons = new Value("show_moons");
    public Value show_moon_names = new Value("show_moon_names");
    public Value show_moon_orbits = new Value("show_moon_orbits");
    public Value show_planets = new Value("show_planets");
    public Value show_planet_names = new Value("show_planet_names");
    public Value show_constellations = new Value("show_constellations");
    public Value show_constellation_names = new Value("show_constellation_names");
    public Value show_constellation_lines = new Value("show_constellation_lines");
    public Value show_star_names = new Value("show_star_names");
    public Value show_groundGrid = new Value("show_groundGrid");
    public Value constellation_names_latin = new Value("constellation_names_latin");
    public Value selectable_constellations = new Value("selectable_constellations");
    public Value selectable_stars = new Value("selectable_stars");


    // Functions
    // *********
    public Options_View_PlanetSystem()
    {
        options = new Value[] {
            sizes_large, show_moons, show_moon_names, show_moon_orbits, show_planets, show_planet_names,
            show_constellations, show_constellation_names, show_constellation_lines, show_star_names, show_groundGrid,
            constellation_names_latin, selectable_constellations, selectable_stars
        };
        // Moons lead their names and orbits, planets lead the planet names, and constellations
        // lead their names and lines. Only the constellation group passes true for the second
        // boolean.
        optionsMaster = new OptionsListWithMaster[]
        {
            new OptionsListWithMaster(show_moons, true, false, show_moon_names, show_moon_orbits),
            new OptionsListWithMaster(show_planets, true, false, show_planet_names),
            new OptionsListWithMaster(show_constellations, true, true, show_constellation_names, show_constellation_lines),
        };
        // Only the two selectable flags are grouped here, because this class has no grid flags.
        optionsOnlyOne = new OptionsOnlyOne[]
        {
            new OptionsOnlyOne(selectable_constellations, selectable_stars),
        };
    }
    /// <summary>
    /// Planet names start off here, while moon names and moon orbits start on.
    /// </summary>
    public override void ResetDefaults()
    {
        sizes_large.v = false;
        show_moons.v = true;
        show_moon_names.v = true;
        show_moon_orbits.v = true;
        show_planets.v = true;
        show_planet_names.v = false;
        constellation_names_latin.v = false;
        show_constellations.v = true;
        show_constellation_names.v = false;
        show_constellation_lines.v = true;
        show_star_names.v = false;
        show_groundGrid.v = true;
        selectable_constellations.v = false;
        selectable_stars.v = false;
    }
    public override void AddListeners()
    {
        sizes_large.changeBool += SetSizesLarge;
        show_moons.changeBool += ShowMoons;
        show_moon_names.changeBool += ShowMoonNames;
        show_moon_orbits.changeBool += ShowMoonOrbits;
        show_planets.changeBool += ShowPlanets;
        show_planet_names.changeBool += ShowPlanetNames;
        show_constellation_names.changeBool += ShowConstellationNames;
        show_constellation_lines.changeBool += ShowConstellationLines;
        show_star_names.changeBool += ShowStarNames;
        show_groundGrid.changeBool += ShowGroundGrid;
        constellation_names_latin.changeBool += SetConstellationNamesLatin;
        selectable_constellations.changeBool += SetSelectableConstellations;
        selectable_stars.changeBool += SetSelectableStars;
    }
    public override void RemoveListeners()
    {
        sizes_large.changeBool -= SetSizesLarge;
        show_moons.changeBool -= ShowMoons;
        show_moon_names.changeBool -= ShowMoonNames;
        show_moon_orbits.changeBool -= ShowMoonOrbits;
        show_planets.changeBool -= ShowPlanets;
        show_planet_names.changeBool -= ShowPlanetNames;
        show_constellation_names.changeBool -= ShowConstellationNames;
        show_constellation_lines.changeBool -= ShowConstellationLines;
        show_star_names.changeBool -= ShowStarNames;
        show_groundGrid.changeBool -= ShowGroundGrid;
        constellation_names_latin.changeBool -= SetConstellationNamesLatin;
        selectable_constellations.changeBool -= SetSelectableConstellations;
        selectable_stars.changeBool -= SetSelectableStars;

    }

    public void SetSizesLarge(bool v)
    {
        view.moonSizesLarge.Set(v, true);
    }

    public void ShowMoons(bool v)
    {
        // Iterates the bodies in view.planet.v.PlanetSystem, so the result applies to whichever
        // planet is in view when the flag changes.
        foreach (var m in view.planet.v.PlanetSystem)
            m.SetActive(v);
    }

    public void ShowMoonNames(bool v)
    {
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Moons, v);
        // The planet in view keeps its own label while either names flag is on. For example,
        // planet names off and moon names on gives true, so the planet is still labelled; both off
        // gives false.
        Control.A.solarSystem.Topics.ForceEnableBody(view.planet.v, show_planet_names.v || show_moon_names.v);
    }

    public void ShowMoonOrbits(bool v)
    {
        // Bodies without an Orbit are skipped, so only those that have one are toggled.
        foreach (var m in view.planet.v.PlanetSystem)
            if (m.Orbit != null)
                m.Orbit.SetActive(v);
    }

    public void ShowPlanets(bool v)
    {
        // The planet in view is skipped, so it keeps its state when the other planets are hidden.
        foreach (var m in Control.A.solarSystem.Planets)
            if (m != view.planet.v)
                m.SetActive(v);
    }

    public void ShowPlanetNames(bool v)
    {
        // Sun and planet labels are switched together here; moon labels follow show_moon_names
        // instead.
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Sun, v);
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Planets, v);
        // Applies the same forced label as ShowMoonNames, so both handlers give the planet in view
        // the same result.
        Control.A.solarSystem.Topics.ForceEnableBody(view.planet.v, show_planet_names.v || show_moon_names.v);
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

    public void ShowGroundGrid(bool v)
    {
        view.groundGrid.gameObject.SetActive(v);
    }

    public void SetConstellationNamesLatin(bool v)
    {
        // Unlike the night-sky view, this does not switch constellation names on.
        StarsList.SetConstellationNamesInLatin(v);
    }

    public void SetSelectableConstellations(bool v)
    {
        // Turning constellation selection on clears the star hover and selection, and turning it
        // off clears the constellation ones.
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
        // This mirrors the handler above: enabling stars clears the constellation hover and
        // selection, and disabling clears the star ones.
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
