/*
 * Links matching options across the heliocentric, night sky, planet system and near stars views,
 * so that changing one changes its partners. It also resets all four views to their defaults.
 * Awake reads each view's Options from ControlSSS3.A, so those views and their Values must exist
 * when it runs. Every link is an Options.OptionsCombined whose handlers are attached to the
 * Values' change events.
 */
using System.Collections.Generic;
using UnityEngine;

public class OptionsSSS3 : MonoBehaviour
{
	#region Options Combined

	/// <summary>
	/// Holds the groups for the life of this component; nothing here removes them or their
	/// handlers.
	/// </summary>
	List<Options.OptionsCombined>	combined	= new List<Options.OptionsCombined>();

	void Awake()
	{
		Options_View_Heliocentric	o_hc	= ControlSSS3.A.view_heliocentric.options;
		Options_View_Nightsky		o_ns	= ControlSSS3.A.view_nightsky.options;
		Options_View_PlanetSystem	o_ps	= ControlSSS3.A.view_planetSystem.options;
		Options_View_StarsNear		o_sn	= ControlSSS3.A.view_starsNear.options;


		// Planets in the heliocentric and night sky views share one switch with moons in the
		// planet system view.
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_planets,
			o_ns.show_planets,
			o_ps.show_moons
		}));
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_planet_names,
			o_ns.show_planet_names,
			o_ps.show_moon_names
		}));
		// Orbits are linked only between the heliocentric and planet system views.
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_planet_orbits,
			o_ps.show_moon_orbits
		}));




		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_dwarfPlanets,
			o_ns.show_dwarfPlanets
		}));
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_dwarfPlanet_names,
			o_ns.show_dwarfPlanet_names
		}));



		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_comets,
			o_ns.show_comets
		}));
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_comet_names,
			o_ns.show_comet_names
		}));




		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_constellations,
			o_ns.show_constellations
		}));
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_constellation_names,
			o_ns.show_constellation_names
		}));
		// Constellation lines also include the near stars view, unlike constellations and their
		// names.
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_constellation_lines,
			o_ns.show_constellation_lines,
			o_sn.show_constellation_lines
		}));




		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_star_names,
			o_ns.show_star_names
		}));



		// The ground grid links heliocentric, planet system and near stars, but not the night sky
		// view.
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_groundGrid,
			o_ps.show_groundGrid,
			o_sn.show_groundGrid
		}));



		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.show_screenTopics,
			o_ns.show_screenTopics,
			o_sn.show_screenTopics
		}));




		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.constellation_names_latin,
			o_ns.constellation_names_latin,
			o_ps.constellation_names_latin,
		}));



		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.selectable_constellations,
			o_ns.selectable_constellations,
			o_ps.selectable_constellations
		}));
		combined.Add(new Options.OptionsCombined(new Options.Value[] {
			o_hc.selectable_stars,
			o_ns.selectable_stars,
			o_ps.selectable_stars,
			o_sn.selectable_stars
		}));
	}
	#endregion

	public void ResetDefaults()
	{
		Options_View_Heliocentric	o_hc	= ControlSSS3.A.view_heliocentric.options;
		Options_View_Nightsky		o_ns	= ControlSSS3.A.view_nightsky.options;
		Options_View_PlanetSystem	o_ps	= ControlSSS3.A.view_planetSystem.options;
		Options_View_StarsNear		o_sn	= ControlSSS3.A.view_starsNear.options;

		// Each view resets its own Values; the groups built in Awake stay in place.
		o_ps.ResetDefaults();
		o_ns.ResetDefaults();
		o_hc.ResetDefaults();
		o_sn.ResetDefaults();
	}
}
