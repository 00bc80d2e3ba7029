using System.Linq;
using DrariFen;
using Player;
using UnityEngine;
using Xunit;

// The data that the scenes hold (src/Assets/Resources): the stars and their systems, the constellations, the comets' dates,
// the bodies; through the SSS3 edition's start (Sss3Scene.Start) and the user's clicks, past the app's trial (the older edition's through LegacyScene.Start).
public class DataTests : SceneTest
{
	/// <summary>
	/// Each Find below runs on the scene as it stands then, so every click is preceded by enough
	/// frames for its target to exist.
	/// </summary>
	const string Screens = Sss3Scene.ScreensPath;

	static SolarSystemScene StartTrial()
	{
		StartSss3PastLogin();
		Program.Click(Program.Find(Screens + "sceneView/controls/leftPanel/buttonView"));
		PlayerLoop.Frames(20);
		return Sss3Scene.Current;
	}

	[Fact]
	public void StarExploreShowsTheStarsTypesAndSystems()
	{
		StartTrial();
		Program.Click(Program.Find(Screens + "viewSelectList/viewsList/buttonStarExplore"));
		PlayerLoop.Frames(30);
		// the brightest first, each with its type; Sirius and Alpha Centauri are binary systems
		string list = Program.Print(Program.Find(Screens + "viewSelectList/starList"));
		// Contains on the printed list checks the order as well as the names, so the ranking is
		// part of the test.
		Assert.Contains("[Sirius | Binary star system | Canopus | Bright giant | Alpha Centauri | Binary star system", list);
		Program.Click(Program.Find(Screens + "viewSelectList/starList/enhancedScroller/Container/rowPrefab(Clone)/buttonsParent/ButtonStar_Sirius"));
		PlayerLoop.Frames(200);
		Assert.Contains("[Sirius | Binary star system]", Program.Print(Program.Find(Screens + "sceneView")));
	}

	[Fact]
	public void NightSkyDrawsTheConstellationsLinesAndBoundaries()
	{
		SolarSystemScene scene = StartTrial();
		Program.Click(Program.Find(Screens + "viewSelectList/viewsList/buttonNightsky"));
		PlayerLoop.Frames(200);
		// 88 constellations' stick figures on the sky's sphere (a line a stroke, named after the constellation); their borders (an option, off by default)
		DrariFen.Stars.ConstellationsControl constellations = scene.stars.constellations;
		// 150 counts line strokes over all the figures, not constellations: one figure may have
		// several strokes.
		Assert.Equal(150, constellations.asterismLinesSphere.lines.Count);
		Assert.NotNull(constellations.asterismLinesSphere.transform.Find("Con_Line_Orion[0]"));
		// the point under Betelgeuse is in Orion (Roman's boundaries)
		Assert.Equal("Orion", scene.stars.constellations.data.constellations[scene.stars.constellations.data.FindConstellationIDFromRaDe(new Vector2(5.9195f, 7.4071f))].GetCurrentName());
	}

	[Fact]
	public void TheOlderEditionsConstellationsAreNamedByTheirTerms()
	{
		LegacyScene.Start();
		PlayerLoop.Frames(120);
		// a constellation's id is the n of its term objects/list/constellations/array<n>: Betelgeuse's is Orion, in each language
		StarInfo betelgeuse = System.Array.Find(StarsList.Stars, star => star.Name == "Betelgeuse");
		Assert.Equal("Orion", StarsList.Constellations[betelgeuse.ID_Con].GetNameLocalized());
		// CurrentLanguage is process-wide; the same constellation's name is read again right after
		// the switch, with no frame between.
		I2.Loc.LocalizationManager.CurrentLanguage = "Spanish";
		Assert.Equal("Orión", StarsList.Constellations[betelgeuse.ID_Con].GetNameLocalized());
	}

	[Fact]
	public void PlanetExploreOpensWithPlutoAmongTheDwarfPlanets()
	{
		StartTrial();
		Program.Click(Program.Find(Screens + "viewSelectList/viewsList/buttonPlanetExplore"));
		PlayerLoop.Frames(30);
		// the dwarf planets' cell beside the Sun opens their list
		Program.Click(Program.Find(Screens + "viewSelectList/planetsList/Cell_Row0_Col1/prefab(Clone)/buttonMain"));
		PlayerLoop.Frames(30);
		// only the buttons' own topics: the list's arrow and the dwarf planets
		Assert.Contains("texts=[Solar System | Ceres | Pluto]", Program.Print(Program.Find(Screens + "viewSelectList/planetsList")));
	}
}
