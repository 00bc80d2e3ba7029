/*
 * Holds scene references to the Sun, planets, moons, dwarf planets and comets, builds grouped
 * arrays from them, and runs batch operations over the full body list. UpdateLists must run before
 * anything that walks Bodies or reads a body's type or id, because it assigns both and then fires
 * OnListsUpdate for listeners. While enabled, the component follows the date controller's
 * first-pass date event and passes the current Julian date to each body that has an orbital
 * calculator. Helpers map a body to its parent planet and to localization paths for its name and
 * category. A static search estimates the date of the nearest closest approach to the Sun along an
 * orbit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SCSolarSystem : MonoBehaviour
{
	[Header("Containers")]
	public SolarBodyTopicList Topics;

	[Space]
	public Texture T_OrbitalLine;
	public Shader DefaultPlanetShader;
	public Material DefaultPlanetMaterial;

	[Space]
	public Light SunLight;
	public SunFlare SunFlare;

	[Space]
	public SCSolarSystemSelection Selection;
	public SCSolarSystemAsteroidBeltComposite asteroidBelt;
	public SCSolarSystemAsteroidBeltComposite kuiperBelt;

	//Stars
    [Space]
    public SolarBody Sun;

	//Planets
	[Space]
    public SolarBody Mercury;
    public SolarBody Venus;
    public SolarBody Earth;
    public SolarBody Mars;

    public SolarBody Jupiter;
    public SolarBody Saturn;
    public SolarBody Uranus;
    public SolarBody Neptune;

	//Moons
	[Space]
    public SolarBody Moon;
    public SolarBody Phobos;
    public SolarBody Deimos;

    public SolarBody Callisto;
    public SolarBody Europa;
    public SolarBody Ganymede;
    public SolarBody Io;

    public SolarBody Dione;
    public SolarBody Enceladus;
    public SolarBody Hyperion;
    public SolarBody Iapetus;
    public SolarBody Mimas;
    public SolarBody Rhea;
    public SolarBody Tethys;
    public SolarBody Titan;

    public SolarBody Ariel;
    public SolarBody Miranda;
    public SolarBody Oberon;
    public SolarBody Puck;
    public SolarBody Titania;
    public SolarBody Umbriel;

    public SolarBody Proteus;
    public SolarBody Triton;

    //Dwarf Planets
	[Space]
    public SolarBody Ceres;

    public SolarBody Eris;

    public SolarBody Haumea;

    public SolarBody Makemake;

    public SolarBody Pluto;


	//Comets
	[Space]
	public SolarBody Comet67P;
	public SolarBody CometEncke;
	public SolarBody CometHalley;
	public SolarBody CometISON;
	public SolarBody CometLinear209p;
	public SolarBody CometLovejoy2011;
	public SolarBody CometLovejoy2013;
	public SolarBody CometPanStarrs;
	public SolarBody CometSidingSpring;


	//HiddenLists
	#region
	[Space]
	public SolarBody[] Bodies;
	public SolarBody[] Planets;
	public SolarBody[] Moons;
	public SolarBody[] Dwarfs;
	public SolarBody[] Comets;
    public SolarBody[] PlanetsInner;
    public SolarBody[] PlanetsOuter;

	/// <summary>
	/// Moons are gathered from each planet's PlanetSystem in planet order. The later loops tag
	/// types in the order Planet, Moon, Dwarf, Comet, so a body listed in more than one group keeps
	/// the last group's type.
	/// </summary>
	public void UpdateLists()
	{       
		Planets = new SolarBody[] { Mercury, Venus, Earth, Mars, Jupiter, Saturn, Uranus, Neptune };
		PlanetsInner = new SolarBody[] { Mercury, Venus, Earth, Mars };
		PlanetsOuter = new SolarBody[] { Jupiter, Saturn, Uranus, Neptune };

		List<SolarBody> tempMoons = new List<SolarBody>();
		foreach (SolarBody planet in Planets)
		{
			planet.type = SolarBody.Type.Planet;

			foreach (SolarBody body in planet.PlanetSystem)
			{
				body.type = SolarBody.Type.Moon;
				tempMoons.Add(body);
			}
		}
		Moons = tempMoons.ToArray();

		Dwarfs = new SolarBody[] { Ceres, Eris, Haumea, Makemake, Pluto };

		Comets = new SolarBody[]
			{
                Comet67P, CometEncke, CometHalley, CometISON,
                CometLinear209p, CometLovejoy2011, CometLovejoy2013,
                CometPanStarrs, CometSidingSpring
			};

		// Gathered from the hierarchy rather than from the named fields, so a child body that is
		// not in any group still gets an id but no type from this method.
		Bodies = GetComponentsInChildren<SolarBody>(true);

        Sun.type = SolarBody.Type.Star;

		foreach (SolarBody body in Planets) { body.type = SolarBody.Type.Planet; }
		foreach (SolarBody body in Moons) { body.type = SolarBody.Type.Moon; }
		foreach (SolarBody body in Dwarfs) { body.type = SolarBody.Type.Dwarf; }
		foreach (SolarBody body in Comets) { body.type = SolarBody.Type.Comet; }

		// Ids follow the order that GetComponentsInChildren returns, so reordering children
		// changes them.
		for (int i = 0; i < Bodies.Length; i++)
			Bodies[i].id = i;

		// Each persistent listener set in the inspector is switched to RuntimeOnly before the
		// event fires. The count logged covers only those persistent listeners.
		int count = OnListsUpdate.GetPersistentEventCount();
		for (int i = 0; i < count; i++)
			OnListsUpdate.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
		OnListsUpdate.Invoke();
		Debug.Log("Solar Lists Created : " + count + " Updates");
	}
	#endregion

	//Functions
	#region
	void OnEnable()
	{
		// Removing the handler before adding it keeps a single registration if OnEnable runs twice
		// without OnDisable between.
		Control.A.date.OnUpdateDateFirst -= UpdateDate;
		Control.A.date.OnUpdateDateFirst += UpdateDate;
	}
	void OnDisable()
	{
        Control.A.date.OnUpdateDateFirst -= UpdateDate;
	}

	/// <summary>
	/// These batch helpers walk Bodies as it stands, so they act only after UpdateLists has filled
	/// it.
	/// </summary>
	public void UpdateBodiesScale() { foreach(var body in Bodies) body.Calc.UpdateScale(); }
    public void DeactivateBodies() { foreach(var body in Bodies) body.SetActive(false); }
    public void EnableBodiesCalc() { foreach(var body in Bodies) body.Calc.enabled = true; }
    public void UnhideBodies() { foreach (var body in Bodies) body.hideBody.Clear(); }

	public void DisableOrbits()
	{
		foreach (var body in Bodies)
			if (body.Orbit != null)
				body.Orbit.SetActive(false);
	}
	public void ForceOrbitVisibilitiesFromSelection(bool _force)
	{
		foreach (var body in Bodies)
            body.SetForceOrbitVisibilityFromSelection(_force);
	}
	
    public void ClearCalcOverrides()
    {
        foreach (var body in Bodies)
        {
            body.Calc.OverridePosition = null;
            body.Calc.OverrideScale = null;
        }
    }
	public void SetOriginalBodyLayers() { foreach (var body in Bodies) body.SetOriginalLayer(); }
    public void SetDefaultBodyQuadSizes() { foreach(var body in Bodies) body.SetDefaultQuadSizes(); }

	//----
	public void UpdateDate() { foreach(var body in Bodies) if(body.Calc != null) body.Calc.SetJD(Control.A.date.JDate, false); }
	//----
	#endregion

	//Helpers
	#region
	public static SolarBody GetPlanetFromBody(SolarBody body)
	{
		// Walks up the transforms to the nearest ancestor that has a SolarBody. That ancestor
		// counts as the planet only if its PlanetSystem contains the body; otherwise the body
		// itself is returned. For example, a moon placed under Jupiter and listed in
		// Jupiter.PlanetSystem yields Jupiter, while a planet with no SolarBody ancestor yields
		// itself.
		if (body == null) return null;

		Transform parent = body.transform.parent;
		SolarBody planet = null;

		while (parent != null)
		{
			planet = parent.GetComponent<SolarBody>();

			if (planet != null) break;
			parent = parent.parent;
		}
		if (planet == null || Array.IndexOf(planet.PlanetSystem, body) == -1)
            planet = body;

		return planet;
	}

	/// <summary>
	/// Linear scan by GameObject name. With duplicate names the first in Bodies wins, and it
	/// returns null when nothing matches.
	/// </summary>
	public SolarBody GetBodyFromName(string name)
	{
		foreach (var body in Bodies)
			if (body.name == name) return body;
		return null;
	}
	//----

	//In Depth info usage
	public string GetBodyTopic_LocalizedPath(SolarBody Body)
	{
		// Paths use the lower-cased object name under a category folder, and moons nest under
		// their planet, e.g. a moon named "Io" under "Jupiter" gives
		// objects/list/planets/jupiter/io. Comets lower-case only the first character, so
		// "PanStarrs" gives comets/panStarrs. A star other than the Sun falls through to the empty
		// string.
		switch (Body.type)
		{
			case SolarBody.Type.Star:
				// The comparison is against the Sun of the global solar system reached through
				// Control.A, not this instance's field.
				if (Body == Control.A.solarSystem.Sun)
					return "objects/list/" + Body.name.ToLower();
				break;

			case SolarBody.Type.Planet:
				return ("objects/list/planets/" + Body.name.ToLower());

			case SolarBody.Type.Moon:
				return ("objects/list/planets/" + GetPlanetFromBody(Body).name.ToLower() + "/" + Body.name.ToLower());

			case SolarBody.Type.Dwarf:
				return ("objects/list/dwarfPlanets/" + Body.name.ToLower());

			case SolarBody.Type.Comet:
				return ("objects/list/comets/" + Body.name.ToLower()[0] + Body.name.Substring(1));
		}
		return string.Empty;
	}
	public string GetBodyTopic(SolarBody Body)
	{
		// With no path the raw object name is returned. Otherwise the result is whatever the
		// localization manager gives for that path.
		string path = GetBodyTopic_LocalizedPath(Body);
		string translation = Body.name;
        if (path != string.Empty)
            translation = I2.Loc.LocalizationManager.GetTranslation(path);
		return translation;
	}
	/// <summary>
	/// Indexes Bodies by id, so the id must come from the latest UpdateLists.
	/// </summary>
	public string GetBodyTopic(int BodyID) { return GetBodyTopic(Bodies[BodyID]); }
	//----
	public string GetBodyTypeTopic_LocalizedPath(SolarBody Body)
	{
		// Planet categories are chosen by identity against the named fields: the inner four are
		// terrestrial, Jupiter and Saturn are gas giants, Uranus and Neptune are ice giants, and
		// any other planet-typed body gets the generic key. Moons use a per-planet key such as
		// planets/jupiter_moonName.
		switch (Body.type)
		{
			case SolarBody.Type.Star:
				if (Body == Sun)
					return ("objects/types/starTypes/yellowDwarf");
				break;

			case SolarBody.Type.Planet:
				if (Body == Mercury || Body == Venus || Body == Earth || Body == Mars)
					return ("objects/types/planetTypes/terrestrialPlanet");

				else if (Body == Jupiter || Body == Saturn)
					return ("objects/types/planetTypes/gasGiant");

				else if (Body == Uranus || Body == Neptune)
					return ("objects/types/planetTypes/iceGiant");

				return ("objects/types/planet");

			case SolarBody.Type.Moon:
				return ("objects/list/planets/" + GetPlanetFromBody(Body).name.ToLower() + "_moonName");

			case SolarBody.Type.Dwarf:
				return ("objects/types/dwarfPlanet");

			case SolarBody.Type.Comet:
				return ("objects/types/comet");
		}
		return string.Empty;
	}
	public string GetBodyTypeTopic(SolarBody Body)
	{
		string path = GetBodyTypeTopic_LocalizedPath(Body);

		// Fallback label for bodies with no category path, such as a star other than the Sun.
		string translation = "Solar System Body";
		if(path != string.Empty)
			translation = I2.Loc.LocalizationManager.GetTranslation(path);

		return translation;
	}
	#endregion

	/* System Dates Precision Calculation that uses the CalcOrbital class */
	public static Quaternion Galactic2SolarSkyboxRotation = Quaternion.Euler(5.536305f, 183.1605f, 119.9654f);
	/// <summary>
	/// Parabolic orbits return their stored tp, and a zero period returns NaN. Otherwise this
	/// descends on the distance to the Sun's current position. It samples just before and after the
	/// current offset to choose the time direction in which distance falls, steps that way while
	/// the probe point is no farther, and otherwise halves the step. With a 1-year period the first
	/// step is 36.525 days and the stop threshold is 0.036525 days. It ends after precisionLoops
	/// passes, or earlier when breakOnJDMin is set and the step falls below that threshold.
	/// </summary>
	public static double CalculateNearestPerihelion(CalcOrbital calc, double? _jd = null, int precisionLoops = 20, bool breakOnJDMin = true)
	{
		if (calc is CalcParabolic)
			return ((CalcParabolic) calc).tp;

		if (calc.orbitalPeriod == 0) return double.NaN;

		double jd = _jd == null ? calc.jd : _jd.Value;
		Vector3 centerPos = Control.A.solarSystem.Sun.transform.position;
		float orbitalPeriodInDays = calc.orbitalPeriod * 365.25f;

		float dist = orbitalPeriodInDays * 0.1f;
		float distOffset = 0;
		float distOffsetMin = dist * 0.001f;

		float posDist = Vector3.Distance(centerPos, calc.CalcJDPosition(jd));
		float maxNeg = Vector3.Distance(centerPos, calc.CalcJDPosition(jd + distOffset - distOffsetMin));
		float maxPos = Vector3.Distance(centerPos, calc.CalcJDPosition(jd + distOffset + distOffsetMin));
		// A value of -1 means the distance shrinks going backward in time.
		float side = maxNeg < maxPos ? -1 : 1;
		float sideDist = Vector2.Distance(centerPos, calc.CalcJDPosition(jd + distOffset + side * dist));

		for (int i = 0; i < precisionLoops; i++)
		{
			//If is not dist += dist frame method will loose exactness, if is always dist*0.5f the more the loops the more it will cause precision errors
			if (posDist < sideDist)
			{
				// The probe one step ahead is farther, so the minimum lies inside the current
				// step.
				dist *= 0.5f;
				if(breakOnJDMin && dist < distOffsetMin)
					break;
			}
			else
				distOffset += side * dist;

			//Calculate the new values
			posDist = Vector3.Distance(centerPos, calc.CalcJDPosition(jd + distOffset));
			maxNeg = Vector3.Distance(centerPos, calc.CalcJDPosition(jd + distOffset - distOffsetMin));
			maxPos = Vector3.Distance(centerPos, calc.CalcJDPosition(jd + distOffset + distOffsetMin));
			side = maxNeg < maxPos ? -1 : 1;
			sideDist = Vector3.Distance(centerPos, calc.CalcJDPosition(jd + distOffset + side * dist));
		}

		// The result is the local minimum reached from the starting date, not a search over the
		// whole orbit.
		double dateJD = jd + distOffset;

		return dateJD;
	}

    /// <summary>
    /// Fired at the end of UpdateLists, once groups, types and ids are set.
    /// </summary>
    public UnityEngine.Events.UnityEvent OnListsUpdate = new UnityEngine.Events.UnityEvent();
}
