/*
 * Holds the heliocentric view's display options as Value entries, each tied to a handler that
 * toggles parts of the scene through Control.A or the view. The constructor lists the values in
 * options for the base class and builds the master groups and the only-one pairing. ResetDefaults
 * assigns the starting values, and AddListeners and RemoveListeners attach or detach each value's
 * changeBool handler. Several handlers walk the solar system's body lists, and the two selectable
 * handlers also clear the selection of the other kind.
 */
using UnityEngine;

public class Options_View_Heliocentric : Options
{
    /// <summary>
    /// Target for the size, ground grid and screen topics handlers.
    /// </summary>
    public ViewHeliocentric view;

    /// <summary>
    /// Each field is built from its name string and must also appear in the options array below.
    /// </summary>
    public Value sizes_large = new Value("sizes_large");
    public Value show_planets = new Value("show_planets");
    public Value show_planet_names = new Value("show_planet_names");
    public Value show_planet_orbits = new Value("show_planet_orbits");
    public Value show_dwarfPlanets = new Value("show_dwarfPlanets");
    public Value show_dwarfPlanet_names = new Value("show_dwarfPlanet_names");
    public Value show_dwarfPlanet_orbits = new Value("show_dwarfPlanet_orbits");
    public Value show_comets = new Value("show_comets");
    public Value show_comet_names = new Value("show_comet_names");
    public Value show_comet_trajs = new Value("show_comet_trajs");
    public Value show_constellations = new Value("show_constellations");
    public Value show_constellation_names = new Value("show_constellation_names");
    public Value show_constellation_lines = new Value("show_constellation_lines");
    public Value show_star_names = new Value("show_star_names");
    public Value show_asteroidBelt = new Value("show_asteroidBelt");
    public Value show_groundGrid = new Value("show_groundGrid");
    public Value show_screenTopics = new Value("show_screenTopics");
    public Value constellation_names_latin = new Value("constellation_names_latin");
    public Value selectable_constellations = new Value("selectable_constellations");
    public Value selectable_stars = new Value("selectable_stars");

    OptionsListWithMaster[] optionsMaster;
    OptionsOnlyOne[] optionsOnlyOne;

    public Options_View_Heliocentric()
    {
        // Lists all 20 values; a new option has to be added here as well as in ResetDefaults,
        // AddListeners and RemoveListeners.
        options = new Value[]
        {
            sizes_large,
            show_planets,
            show_planet_names,
            show_planet_orbits,
            show_dwarfPlanets,
            show_dwarfPlanet_names,
            show_dwarfPlanet_orbits,
            show_comets,
            show_comet_names,
            show_comet_trajs,
            show_constellations,
            show_constellation_names,
            show_constellation_lines,
            show_star_names,
            show_asteroidBelt,
            show_groundGrid,
            show_screenTopics,
            constellation_names_latin,
            selectable_constellations,
            selectable_stars
        };

        // Each group pairs a master value with its two dependents; the two bool arguments differ
        // only for constellations (true, true versus true, false).
        optionsMaster = new OptionsListWithMaster[]
        {
            new OptionsListWithMaster(show_planets, true, false, show_planet_names, show_planet_orbits),
            new OptionsListWithMaster(show_dwarfPlanets, true, false, show_dwarfPlanet_names, show_dwarfPlanet_orbits),
            new OptionsListWithMaster(show_comets, true, false, show_comet_names, show_comet_trajs),
            new OptionsListWithMaster(show_constellations, true, true, show_constellation_names, show_constellation_lines)
        };

        // Pairs the two selectable flags; the handlers below clear the selection of whichever kind
        // is switched off.
        optionsOnlyOne = new OptionsOnlyOne[]
        {
            new OptionsOnlyOne(selectable_constellations, selectable_stars)
        };
    }

    /// <summary>
    /// After a reset, comet labels, comet trajectories, star names and constellation names are off,
    /// and neither stars nor constellations can be selected.
    /// </summary>
    public override void ResetDefaults()
    {
        sizes_large.v = true;
        show_planets.v = true;
        show_planet_names.v = true;
        show_planet_orbits.v = true;
        show_dwarfPlanets.v = true;
        show_dwarfPlanet_names.v = true;
        show_dwarfPlanet_orbits.v = true;
        show_comets.v = true;
        show_comet_names.v = false;
        show_comet_trajs.v = false;
        constellation_names_latin.v = false;
        show_constellations.v = true;
        show_constellation_names.v = false;
        show_constellation_lines.v = true;
        show_star_names.v = false;
        show_asteroidBelt.v = true;
        show_groundGrid.v = true;
        show_screenTopics.v = true;
        selectable_constellations.v = false;
        selectable_stars.v = false;
    }

    /// <summary>
    /// show_constellations gets no changeBool handler here; it is used only as the master of a
    /// group.
    /// </summary>
    public override void AddListeners()
    {
        sizes_large.changeBool += SetSizesLarge;
        show_planets.changeBool += ShowPlanets;
        show_planet_names.changeBool += ShowPlanetNames;
        show_planet_orbits.changeBool += ShowPlanetOrbits;
        show_dwarfPlanets.changeBool += ShowDwarfPlanets;
        show_dwarfPlanet_names.changeBool += ShowDwarfPlanetNames;
        show_dwarfPlanet_orbits.changeBool += ShowDwarfPlanetOrbits;
        show_comets.changeBool += ShowComets;
        show_comet_names.changeBool += ShowCometNames;
        show_comet_trajs.changeBool += ShowCometTrajs;
        show_constellation_names.changeBool += ShowConstellationNames;
        show_constellation_lines.changeBool += ShowConstellationLines;
        show_star_names.changeBool += ShowStarNames;
        show_asteroidBelt.changeBool += ShowAsteroidBelt;
        show_groundGrid.changeBool += ShowGroundGrid;
        show_screenTopics.changeBool += ShowScreenTopics;
        constellation_names_latin.changeBool += SetConstellationNamesLatin;
        selectable_constellations.changeBool += SetSelectableConstellations;
        selectable_stars.changeBool += SetSelectableStars;
    }

    /// <summary>
    /// Must mirror AddListeners exactly, or a handler stays attached to its Value.
    /// </summary>
    public override void RemoveListeners()
    {
        sizes_large.changeBool -= SetSizesLarge;
        show_planets.changeBool -= ShowPlanets;
        show_planet_names.changeBool -= ShowPlanetNames;
        show_planet_orbits.changeBool -= ShowPlanetOrbits;
        show_dwarfPlanets.changeBool -= ShowDwarfPlanets;
        show_dwarfPlanet_names.changeBool -= ShowDwarfPlanetNames;
        show_dwarfPlanet_orbits.changeBool -= ShowDwarfPlanetOrbits;
        show_comets.changeBool -= ShowComets;
        show_comet_names.changeBool -= ShowCometNames;
        show_comet_trajs.changeBool -= ShowCometTrajs;
        show_constellation_names.changeBool -= ShowConstellationNames;
        show_constellation_lines.changeBool -= ShowConstellationLines;
        show_star_names.changeBool -= ShowStarNames;
        show_asteroidBelt.changeBool -= ShowAsteroidBelt;
        show_groundGrid.changeBool -= ShowGroundGrid;
        show_screenTopics.changeBool -= ShowScreenTopics;
        constellation_names_latin.changeBool -= SetConstellationNamesLatin;
        selectable_constellations.changeBool -= SetSelectableConstellations;
        selectable_stars.changeBool -= SetSelectableStars;
    }

    public void SetSizesLarge(bool v)
    {
        view.bodySizesLarge.Set(v, true);
    }

    public void ShowPlanets(bool v)
    {
        foreach(SolarBody b in Control.A.solarSystem.Planets)
        {
            b.SetActive(v);
        }
    }

    public void ShowPlanetNames(bool v)
    {
        // Planet names also switch the Sun's label.
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Sun, v);
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Planets, v);
    }

    public void ShowPlanetOrbits(bool v)
    {
        foreach(SolarBody b in Control.A.solarSystem.Planets)
        {
            // Bodies with no Orbit are skipped.
            if(b.Orbit != null)
                b.Orbit.SetActive(v);
        }
    }

    public void ShowDwarfPlanets(bool v)
    {
        foreach(SolarBody b in Control.A.solarSystem.Dwarfs)
        {
            b.SetActive(v);
        }
    }

    public void ShowDwarfPlanetNames(bool v)
    {
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Dwarfs, v);
    }

    public void ShowDwarfPlanetOrbits(bool v)
    {
        foreach(SolarBody b in Control.A.solarSystem.Dwarfs)
        {
            if(b.Orbit != null)
                b.Orbit.SetActive(v);
        }
    }

    public void ShowComets(bool v)
    {
        foreach(SolarBody b in Control.A.solarSystem.Comets)
        {
            b.SetActive(v);
        }
    }

    public void ShowCometNames(bool v)
    {
        Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Comets, v);
    }

    public void ShowCometTrajs(bool v)
    {
        foreach(SolarBody b in Control.A.solarSystem.Comets)
        {
            if(b.Orbit != null)
                b.Orbit.SetActive(v);
        }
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

    public void ShowAsteroidBelt(bool v)
    {
        Control.A.solarSystem.asteroidBelt.SetActive(v);
        // One option switches both the asteroid belt and the Kuiper belt.
        Control.A.solarSystem.kuiperBelt.SetActive(v);
    }

    public void ShowGroundGrid(bool v)
    {
        view.groundGrid.gameObject.SetActive(v);
    }

    public void ShowScreenTopics(bool v)
    {
        view.screenTopics.control.SetActive(v);
    }

    public void SetConstellationNamesLatin(bool v)
    {
        // Either choice turns constellation names on before the naming style changes, so the
        // change is visible.
        show_constellation_names.v = true;
        StarsList.SetConstellationNamesInLatin(v);
    }

    public void SetSelectableConstellations(bool v)
    {
        // Enabling constellation selection clears any star hover or selection; disabling it clears
        // the constellation's own hover and selection. For example, with v true and a star
        // selected, starSel becomes null.
        Control.A.stars.selection.hoverableConst = v;
        Control.A.stars.selection.selectableConst = v;
        if(v)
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
        // Mirrors SetSelectableConstellations: enabling stars clears the constellation hover and
        // selection, and disabling clears the star's own.
        Control.A.stars.selection.hoverable = v;
        Control.A.stars.selection.selectable = v;
        if(v)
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
