using System.Collections.Generic;
using DrariFen;
using DrariFen.SSS3;
using DrariFen.Stars;
using DrariFen.VR;
using Player;
using UnityEngine;
using Xunit;

// The sky and the view addons in the SSS3 edition past its intro and the login's trial, and in VR, from the
// start with the player's commands; no exception may be logged on the way.
public class SkyTests : SceneTest
{
	const string Screens = Sss3Scene.ScreensPath;
	const string View = Screens + "options/contentViewSettings/";
	/// <summary>
	/// Clicks the object at the path, then steps frames so the UI can answer. The default is 10
	/// frames.
	/// </summary>
	static void Click(string path, int frames = 10)
	{
		Program.Click(Program.Find(path));
		PlayerLoop.Frames(frames);
	}

	// the night sky from the view select, then these buttons of the options' view settings, if any, confirmed
	static void NightSky(params string[] viewOptions)
	{
		Click(Screens + "sceneView/controls/leftPanel/buttonView");
		Click(Screens + "viewSelectList/viewsList/buttonNightsky", 200);
		// With no view options the options screen is never opened.
		if (viewOptions.Length == 0) return;
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		foreach (string button in viewOptions) Click(View + button);
		Click(Screens + "options/buttonOK", 30);
	}

	static Body Body(string id)
	{
		return SolarSystemScene.Find(Sss3Scene.Current, id).body;
	}

	[Fact]
	public void AmongTheNearStarsTheStarLabelsFollowTheirStarsWithTheirNames()
	{
		SSS3Engine engine = StartSss3PastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(View + "buttonStarsTopicsMainShow");
		Click(Screens + "options/buttonOK");
		Click(Screens + "sceneView/controls/leftPanel/buttonView");
		Click(Screens + "viewSelectList/viewsList/buttonNearStars", 300);
		StarsGroup stars = Sss3Scene.Current.stars;
		var topics = engine.view.addons.screenTopics.starTopics;
		// the Sun (the focus) and the catalogue's main stars, each at its star's place, named; hidden behind the camera
		List<int> ids = new List<int>(stars.stars.data.primaryStarIDs) { 0 };
		foreach (int id in ids)
		{
			var topic = topics.items.Find(t => t.id == id);
			Assert.Equal(stars.stars.data.GetStarNameCombinedBasedOnDistance(id), topic.text.text);
			Assert.Equal(stars.GetKeyChildTransformPosition(id), topic.targetPosition);
			// Only labels whose target lies behind the camera, where the rotated position's z is
			// below zero, must be hidden.
			if ((topics.transform.rotation * topic.targetPosition).z < 0) Assert.False(topic.gameObject.activeSelf);
		}
		Assert.Equal("Sun", topics.items.Find(t => t.id == 0).text.text);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void AStarFromTheStarListIsFocusedWithItsSystemInTheColoursOfItsData()
	{
		SSS3Engine engine = StartSss3PastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonView");
		Click(Screens + "viewSelectList/viewsList/buttonStarExplore", 30);
		Click(Screens + "viewSelectList/starList/enhancedScroller/Container/rowPrefab(Clone)/buttonsParent/ButtonStar_Sirius", 200);
		StarsGroup stars = Sss3Scene.Current.stars;
		Body siriusA = stars.genericStarSystem.stars.Find(b => b.id == "Sirius A");
		Body siriusB = stars.genericStarSystem.stars.Find(b => b.id == "Sirius B");
		Assert.Equal(siriusA.selfTarget.GetID(), engine.view.target.focus.GetID());
		Assert.Contains(siriusB, siriusA.childs);
		Assert.NotNull(siriusB.view);
		// each star's colour from its colour index and spectral class (ModelStar.SetColorFromStarData): A1 V and DA2
		Assert.NotEqual(((ModelStar)siriusA.model).colorPercent, ((ModelStar)siriusB.model).colorPercent);
		Assert.True(((ModelStar)siriusA.model).colorPercent > 1f / 3f);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void APlanetsLayersOpenFromItsPlanetMenu()
	{
		SSS3Engine engine = StartSss3PastLogin();
		var structure = engine.view.addons.planetStructure;
		string id = ClickABody("mercury", "venus", "mars", "earth", "moon");
		Click(Screens + "sceneView/controls/selPanel/button", 30);
		Click(Screens + "sceneView/planetMenu/contentPlanetMenu/buttonStructure", 60);
		// the planet's layers (PlanetStructure.json), crust and mantle among them, with the layers' texts
		Assert.Equal(id, structure.target.GetID());
		Assert.True(structure.modelStructure.gameObject.activeSelf);
		Assert.NotNull(structure.modelStructure.transform.Find("Layer_Mantle"));
		Assert.NotNull(structure.modelStructure.transform.Find("Layer_Crust"));
		Assert.Contains("crust", Program.Print(Program.Find(Screens + "sceneView/planetMenu/contentPlanetStructure")));
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	// the structure button shows only when the layers' texts are in the chosen language: in Spanish and Hebrew too
	[Fact]
	public void APlanetsStructureTextsAreInSpanishAndHebrew()
	{
		StartSss3PastLogin();
		ClickABody("mercury", "venus", "mars", "earth", "moon");
		// the core's text of each body: "núcleo" in Spanish, "ליב..." in Hebrew
		foreach ((string language, string core) in new[] { ("Spanish", "núcleo"), ("Hebrew", "ליב") })
		{
			Click(Screens + "sceneView/controls/leftPanel/buttonOptions", 20);
			Click(Screens + "options/buttonSystemSettings", 20);
			Click(Screens + "options/contentSystemSettings/buttonLanguage", 20);
			Click(Screens + "optionsVList/contentSelectLanguage/enhancedScroller/Container/Cell_" + language, 30);
			Click(Screens + "options/buttonOK", 20);
			Click(Screens + "sceneView/controls/selPanel/button", 30);
			Assert.True(Program.Find(Screens + "sceneView/planetMenu/contentPlanetMenu/buttonStructure").activeSelf);
			Click(Screens + "sceneView/planetMenu/contentPlanetMenu/buttonStructure", 60);
			string texts = Program.Print(Program.Find(Screens + "sceneView/planetMenu/contentPlanetStructure"));
			Assert.Contains(core, texts);
			// the layers' headings in words of the language, not their type names
			Assert.DoesNotContain("Mantle", texts);
			// Closes the planet menu so the next round starts from the scene view.
			Click(Screens + "sceneView/planetMenu/buttonClose", 60);
		}
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void ConstellationLinesAndBoundariesAreShownAndHiddenByTheOptions()
	{
		SSS3Engine engine = StartSss3PastLogin();
		NightSky();
		ConstellationsControl constellations = Sss3Scene.Current.stars.constellations;
		// near the Sun the asterisms are drawn on the sky's sphere; the 3D lines wait for the near stars view
		Assert.NotNull(constellations.asterismLinesSphere.view);
		Assert.Null(constellations.asterismLines3D.view);
		Assert.Null(constellations.boundaryLines.view);

		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(View + "buttonConstellationsLinesBoundaries", 30);
		Assert.NotNull(constellations.boundaryLines.view);
		Assert.Null(constellations.asterismLinesSphere.view);
		Click(View + "buttonConstellationLinesHide", 30);
		Assert.Equal(ConstellationsControl.EnableType.None, constellations.enableType);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void CometsStartHiddenAsFastOptionsAndTheOptionsSayAndShowFromTheOptions()
	{
		SSS3Engine engine = StartSss3PastLogin();
		Body halley = Body("halley");
		Assert.False(halley.enableElement);
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(View + "buttonCometsShow", 30);
		Assert.True(halley.enableElement);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void MessierObjectsAreHiddenByTheDSOEnablerUntilTheOptionShowsThem()
	{
		SSS3Engine engine = StartSss3PastLogin();
		DrariFen.DeepSpace.DSO m13 = SolarSystemScene.Find(Sss3Scene.Current, "m13").dso;
		Assert.False(m13.enableElement);
		Assert.True(Sss3Scene.Current.view.elementsAll.milkyWay.enableElement);
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(View + "buttonMessierObjectsShow", 30);
		Assert.True(m13.enableElement);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void InTheSolarSystemPathLinesAndBodyDragFollowTheirOptions()
	{
		SSS3Engine engine = StartSss3PastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonView");
		Click(Screens + "viewSelectList/viewsList/buttonSolarSystem", 200);
		Body mars = Body("mars");
		Assert.NotNull(mars.pathLine.view);
		Assert.True(engine.view.addons.bodyDrag.isActiveAndEnabled);
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(View + "buttonPathLinesHide");
		Click(View + "draggablePlanetsDisabled", 30);
		Assert.Null(mars.pathLine.view);
		Assert.False(engine.view.addons.bodyDrag.isActiveAndEnabled);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void AmongTheNearStarsThePositionLinesShowUntilTheOptionHidesThem()
	{
		SSS3Engine engine = StartSss3PastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonView");
		Click(Screens + "viewSelectList/viewsList/buttonNearStars", 300);
		Assert.True(engine.view.addons.positionLines.isActiveAndEnabled);
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(View + "buttonStarPositionLinesHide", 30);
		Assert.False(engine.view.addons.positionLines.isActiveAndEnabled);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	// a line a target: the lines made stay as many over the frames (each copy of the line template has its own target)
	[Fact]
	public void AmongTheNearStarsThePositionLinesAreMadeOnceATarget()
	{
		SSS3Engine engine = StartSss3PastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonView");
		Click(Screens + "viewSelectList/viewsList/buttonNearStars", 300);
		Transform lines = engine.view.addons.positionLines.transform;
		int count = lines.childCount;
		PlayerLoop.Frames(100);
		// At least one line is made, and no more than 100.
		Assert.InRange(count, 1, 100);
		// The count is unchanged 100 frames later, so the lines are not made again each frame.
		Assert.Equal(count, lines.childCount);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	/// <summary>
	/// Starts the VR edition's scene and gives the mode selection 60 frames to appear before non-VR
	/// mode is picked. The scene comes back through scene, the engine as the return value.
	/// </summary>
	static VREngine StartNonVR(ProjectSwitcher.Project project, out SolarSystemScene scene)
	{
		scene = VrScene.Start(project);
		PlayerLoop.Frames(60);
		Program.Click(Program.Find(VrScene.UIPath + "/CanvasOffset/SelectMode/buttonNonVRMode"));
		return (VREngine)scene.engine;
	}

	[Fact]
	public void TheVRIntroShowsTheMilkyWayOnItsWayOutOfTheGalaxy()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VR, out SolarSystemScene scene);
		DrariFen.DeepSpace.Galaxy milkyWay = scene.view.elementsAll.milkyWay;
		bool shown = false;
		// Up to 3000 frames, stopping at the first frame the galaxy has a view.
		for (int i = 0; i < 3000 && !shown; i++)
		{
			PlayerLoop.Frame();
			shown = milkyWay.view != null;
		}
		Assert.True(shown);
		Assert.True(engine.intro.isActiveAndEnabled);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheVRSkyboxBundleShipsSoNearTheSunTheSkyboxStandsForTheStarParticles()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VR, out SolarSystemScene scene);
		// 300 frames, a Mouse0 key press, 300 more frames. The player's output is discarded.
		Program.Run(new System.IO.StringReader("frames 300\nkey Mouse0\nframes 300\n"), System.IO.TextWriter.Null);
		DrariFen.Stars.Skybox skybox = scene.stars.skybox;
		Assert.True(skybox.IsAvailable());
		Assert.True(skybox.IsSkyboxEnabledAndValid());
		Assert.True(Program.Find("Engine/Elements/skybox/SkyboxBundle/Instance_SkyboxMilkyWayNASA").activeInHierarchy);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	// SSS3 at its first start holds no skybox (its bundle is the VR editions'), so the night sky shows the stars group: the star names
	// and the constellation names that the options turn on, each name at its star or its constellation's centre
	[Fact]
	public void InTheNightSkyTheStarAndConstellationNamesShowAsTheOptionsSay()
	{
		SSS3Engine engine = StartSss3PastLogin();
		NightSky("buttonStarsTopicsMainShow", "buttonConstellationsNamesShow");
		StarsGroup stars = Sss3Scene.Current.stars;
		Assert.False(stars.skybox.IsAvailable());
		Assert.NotNull(stars.view);
		var starTopics = engine.view.addons.screenTopics.starTopics.items.FindAll(t => t.gameObject.activeSelf);
		Assert.NotEmpty(starTopics);
		foreach (var topic in starTopics) Assert.Equal(stars.stars.data.GetStarNameCombinedBasedOnDistance(topic.id), topic.text.text);
		var topics = engine.view.addons.screenTopics.constellationTopics;
		// One topic for each of the 88 constellations, whether shown or not.
		Assert.Equal(88, topics.items.Count);
		var shown = topics.items.FindAll(t => t.gameObject.activeSelf);
		Assert.NotEmpty(shown);
		foreach (var topic in shown)
		{
			MSpace centre = new MSpace();
			engine.view.target.FindViewPositionOfConstellation(stars, topic.id, ref centre);
			// The label lies opposite the vector FindViewPositionOfConstellation gives, so that
			// vector is negated. Half a degree of difference is allowed, and the label's text
			// names a failure.
			Assert.True(Vector3.Angle(topic.transform.position, -centre.vector) < 0.5f, topic.text.text);
		}
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	// the equatorial grid option on: the sky grid comes into the view with its lines of the equatorial grid
	[Fact]
	public void InTheNightSkyTheEquatorialGridShows()
	{
		SSS3Engine engine = StartSss3PastLogin();
		NightSky("buttonEquatorialGrid");
		var grid = engine.view.addons.sphereGrid.gridElement;
		Assert.NotNull(grid.view);
		Assert.True(grid.linesEquatorial.gameObject.activeInHierarchy);
		Assert.NotEmpty(grid.linesEquatorial.lines);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	// the date screen's minute, hour and month arrows, year cells and day cell, each clicked until the engine's local date is this one (paused)
	static void EnterDate(SSS3Engine engine, System.DateTime date)
	{
		string screen = Screens + "dateTime/";
		Click(Screens + "sceneView/controls/timePanel/buttonTime", 30);
		// Each arrow loop is bounded by the number of values the field can take: 60 minutes, 24
		// hours, 12 months. A field that never matches therefore ends in the assert below rather
		// than in an endless loop.
		for (int i = 0; i < 60 && engine.date.dateLocal.Minute != date.Minute; i++) Click(screen + "valueArrows/arrowMinute/buttonRight", 1);
		for (int i = 0; i < 24 && engine.date.dateLocal.Hour != date.Hour; i++) Click(screen + "valueArrows/arrowHour/buttonRight", 1);
		for (int i = 0; i < 12 && engine.date.dateLocal.Month != date.Month; i++) Click(screen + "valueArrows/arrowMonth/buttonRight", 1);
		// Clicks the year cell one step toward the target year, then waits a frame. Years up to
		// 100 apart can be reached.
		for (int i = 0; i < 100 && engine.date.dateLocal.Year != date.Year; i++)
			Click(screen + "yearsList/CellYear" + (engine.date.dateLocal.Year + System.Math.Sign(date.Year - engine.date.dateLocal.Year)), 1);
		// The day is clicked last, once the month and year are in place.
		Click(screen + "calendar/CellDay" + date.Day);
		// Seconds and smaller ticks are dropped before comparing: a local time of 22:00:37
		// compares as 22:00:00.
		Assert.Equal(date, engine.date.dateLocal.AddTicks(-(engine.date.dateLocal.Ticks % System.TimeSpan.TicksPerMinute)));
		Click(screen + "buttonClose", 30);
	}

	// the night sky of 2024 June 15, 22:00 local time (entered in the date screen), turned round the horizon by the pointer: every
	// planet and the Moon whose place is in the frame shows there (at realistic sizes as its point of light); Saturn is met on the way round
	[Fact]
	public void InTheNightSkyThePlanetsInTheFrameShow()
	{
		SSS3Engine engine = StartSss3PastLogin();
		EnterDate(engine, new System.DateTime(2024, 6, 15, 22, 0, 0));
		NightSky();
		var seen = new System.Collections.Generic.HashSet<string>();
		// Nine turns. Each is a 400-pixel drag across the screen's middle, then 20 frames.
		for (int turn = 0; turn < 9; turn++)
		{
			foreach (string id in new[] { "moon", "mercury", "venus", "mars", "jupiter", "saturn", "uranus", "neptune" })
			{
				Body body = Body(id);
				// Bodies whose negated view position is off screen are skipped. Only bodies in the
				// frame must show.
				if (!engine.view.camera.CheckOnScreen(-body.viewPosition.vector)) continue;
				Assert.True(body.gameObject.activeInHierarchy, id);
				Assert.NotEqual(DrariFen.Body.DisplayType.None, body.displayType);
				seen.Add(id);
			}
			Program.Run(new System.IO.StringReader("drag 300 360 700 360\nframes 20\n"), System.IO.TextWriter.Null);
		}
		Assert.Contains("saturn", seen);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheVRSolarSystemPointShowsThePlanetsPathLines()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VROrbiter, out SolarSystemScene scene);
		Program.Run(new System.IO.StringReader("frames 300\nkey Mouse0\nframes 300\n"), System.IO.TextWriter.Null);
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		foreach (string id in new[] { "mercury", "earth", "mars", "jupiter" })
			Assert.NotNull(SolarSystemScene.Find(scene, id).body.pathLine.view);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void ASelectedPlanetDraggedOffTheScreenShowsTheSearchPointerAtTheScreensEdge()
	{
		SSS3Engine engine = StartSss3PastLogin();
		// Three 800-pixel drags to the right first. The two after the selection push Jupiter past
		// the right edge.
		for (int i = 0; i < 3; i++) Program.Drag(new Vector2(300, 600), new Vector2(1100, 600));
		GameObject jupiter = Program.Find("Engine/Elements/jupiter/Model");
		Program.Click(Program.ScreenPoint(jupiter));
		PlayerLoop.Frames(10);
		Assert.Equal("jupiter", engine.view.pointerEvents.GetElementSel().GetID());
		GameObject pointer = engine.view.addons.searchPointer.pointerElement.gameObject;
		Assert.False(pointer.activeInHierarchy);
		for (int i = 0; i < 2; i++) Program.Drag(new Vector2(300, 600), new Vector2(1100, 600));
		PlayerLoop.Frames(5);
		Vector2 target = Program.ScreenPoint(jupiter), at = Program.ScreenPoint(pointer);
		Assert.True(target.x > Screen.width);
		Assert.True(pointer.activeInHierarchy);
		// The pointer sits within one pixel of the screen's right edge.
		Assert.Equal(Screen.width, at.x, 1f);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheRealisticSizesOptionDimsTheAutoAmbient()
	{
		SSS3Engine engine = StartSss3PastLogin();
		Assert.Equal(Color.white, RenderSettings.ambientLight);
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(View + "schematicSizesButtonRealistic", 120);
		// The realistic sizes set the size schematizing to 0, and the ambient becomes the auto
		// ambient's realistic maximum. The large sizes give back white.
		Assert.Equal(0f, engine.view.addons.schematizer.schematizeSizes);
		Assert.NotEqual(Color.white, RenderSettings.ambientLight);
		Assert.Equal(engine.view.addons.autoAmbient.colorMaxRealistic, RenderSettings.ambientLight);
		Click(View + "schematicSizesButtonLarge", 120);
		Assert.Equal(Color.white, RenderSettings.ambientLight);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}
}
