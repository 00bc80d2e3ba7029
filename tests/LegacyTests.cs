using System;
using System.Collections.Generic;
using com.kleberswf.lib.core;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The older edition through its start (LegacyScene.Start): the preloader's scene loads the Control scene.
public class LegacyTests : SceneTest
{
	[Fact]
	public void PreloaderLoadsTheControlSceneItsCometDatesAndTheLoginOpensOnAClick()
	{
		LegacyScene.Start();
		Assert.Equal(LegacyScene.PreloaderScene, SceneManager.GetActiveScene().name);
		PlayerLoop.Frames(120);

		// the Control scene is loaded; the intro plays until the user's first key, then the heliocentric view shows,
		// under the desktop login screen (the licence is locked)
		Assert.Equal(LegacyScene.ControlScene, SceneManager.GetActiveScene().name);
		ControlSSS3 sss3 = LegacyScene.Scene.sss3;
		Assert.Same(sss3, ControlSSS3.A);
		Assert.Equal(ControlSSS3.Status.Intro, sss3.status);
		Program.Run(new System.IO.StringReader("key Escape\nframes 10\n"), Console.Out);
		Assert.Same(sss3.view_heliocentric, ViewConstruct.Current.v);
		Assert.True(sss3.view_heliocentric.gameObject.activeInHierarchy);
		Assert.False(sss3.view_nightsky.gameObject.activeInHierarchy);
		Assert.Equal(ControlSSS3.Status.Login, sss3.status);
		Assert.Equal(ControlUI.UIScreen.DesktopLoginScreen, sss3.ui.Screen.v);
		Assert.False(Singleton<UnlockDesktop>.Instance.status.unlocked);

		// the comets' dates that CometDatesCreator made, through Control.A.solarSystem
		SCSolarSystem ss = Control.A.solarSystem;
		CometDatesList halley = ss.CometHalley.GetComponent<CometDatesList>();
		Assert.Equal(new DateTime(1986, 2, 9), halley.GetDateOfType(CometDatesList.Date.Type.PerihelionLast).utc.Date);
		Assert.Equal(new DateTime(2012, 9, 21), ss.CometISON.GetComponent<CometDatesList>().GetDateOfType(CometDatesList.Date.Type.Discovery).utc.Date);
		// Halley's next perihelion found from its orbit: 2061 (July 28)
		Assert.Equal(2061, halley.GetDateOfType(CometDatesList.Date.Type.PerihelionNext).utc.Year);

		// a click on "Unlock" opens the login table
		GameObject login = Program.Find("UI/ScreenDesktopLogin/cntLoginTable");
		Assert.False(login.activeInHierarchy);
		Program.Click(Program.Find("UI/ScreenDesktopLogin/cntFirstSelect_btnUnlock"));
		Assert.True(login.activeInHierarchy);
		Assert.False(Program.Find("UI/ScreenDesktopLogin/cntFirstSelect").activeInHierarchy);
	}

	// from the start to the app running in the trial: the intro ended by a key, "Try it", then "Try it" again
	static ControlSSS3 StartTrial()
	{
		LegacyScene.Start();
		PlayerLoop.Frames(120);
		Program.Run(new System.IO.StringReader("key Escape\nframes 10\nclick UI/ScreenDesktopLogin/cntFirstSelect_btnTryIt\nclick UI/ScreenDesktopLogin/cntTryIt_btnTryIt\nframes 10\n"), Console.Out);
		return ControlSSS3.A;
	}

	[Fact]
	public void TheTrialRunsTheAppAndItsEndBringsTheLoginBackWithTryMore()
	{
		ControlSSS3 sss3 = StartTrial();
		UnlockDesktop unlock = Singleton<UnlockDesktop>.Instance;
		Assert.True(unlock.trial.running);
		Assert.Equal(ControlSSS3.Status.Running, sss3.status);
		Assert.Equal(ControlUI.UIScreen.Heliocentric, sss3.ui.Screen.v);
		Assert.False(unlock.status.unlocked);

		// the first trial lasts 59 s of the app's time (frames of a second here, the host's choice to keep the test short)
		PlayerLoop.deltaTime = 1f;
		try { PlayerLoop.Frames(61); } finally { PlayerLoop.deltaTime = 1f / 60f; }
		Assert.False(unlock.trial.running);
		Assert.Equal(ControlSSS3.Status.Login, sss3.status);
		Assert.Equal(ControlUI.UIScreen.DesktopLoginScreen, sss3.ui.Screen.v);
		Assert.True(Program.Find("UI/ScreenDesktopLogin/cntTryFinish").activeInHierarchy);
		Assert.True(Program.Find("UI/ScreenDesktopLogin/cntTryFinish_btnTryItMore").activeInHierarchy);

		// "try more" runs it again
		Program.Click(Program.Find("UI/ScreenDesktopLogin/cntTryFinish_btnTryItMore"));
		Assert.True(unlock.trial.running);
		Assert.Equal(2, unlock.trial.count);
		Assert.Equal(ControlSSS3.Status.Running, sss3.status);
		Assert.Equal(ControlUI.UIScreen.Heliocentric, sss3.ui.Screen.v);
	}

	[Fact]
	public void TheNightSkyFollowsThePlaceAndTheEarthsTurn()
	{
		ControlSSS3 sss3 = StartTrial();
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonView"));
		Program.Click(Program.Find("UI/ScreenViewSelect/contentBase/buttonNightsky"));
		Assert.Same(sss3.view_nightsky, ViewConstruct.Current.v);
		Transform observer = sss3.view_nightsky.observerTopoRotationAndOffset.transform;
		Transform stars = Control.A.camera.Camera_Stars.transform;

		// a city chosen in the place page, another one, then an hour later (the time screen's hour arrow)
		foreach (string step in new[] { "Vienna", "Johannesburg", "hour" })
		{
			Quaternion before = stars.rotation;
			if (step == "hour")
			{
				Program.Click(Program.Find("UI/CoreBottomPanel/ButtonTime"));
				Program.Click(Program.Find("UI/ScreenDateTime/hourMinArrows/arrowHour/ButtonRight"));
			}
			else
			{
				Program.Click(Program.Find("UI/CoreLeftPanel/ButtonOptions"));
				Program.Click(Program.Find("UI/ScreenOptions/ButtonLocation"));
				Program.Click(Program.Find("UI/ScreenOptions/ContentLocation/cities/buttonsParent/" + step));
			}
			PlayerLoop.Frames(2);
			Assert.NotEqual(before, stars.rotation);
			// the observer stands on the Earth, its zenith at right ascension = local sidereal time, declination = latitude
			GeoControl geo = Control.A.geo;
			double lst = 280.46061837 + 360.98564736629 * (Control.A.date.JDate - 1.5) + geo.lon;
			Vector3 zenith = StarInfo.CalcPos3D((float)(((lst % 360) + 360) % 360 / 15), geo.lat);
			Assert.True(Vector3.Angle(zenith, observer.up) < 0.5f);
			Assert.True(Vector3.Distance(observer.position, Control.A.solarSystem.Earth.transform.position) < 0.01f);
			Program.Click(Program.Find(step == "hour" ? "UI/ScreenDateTime/ButtonClose" : "UI/ScreenOptions/ButtonClose"));
		}
		Assert.Equal(-26.204103f, Control.A.geo.lat);
	}

	[Fact]
	public void TheNightSkyShowsTheConstellationsNamesAndTheCardinalPointsAndOrionSearchedIsSelected()
	{
		ControlSSS3 sss3 = StartTrial();
		Run("click UI/CoreLeftPanel/ButtonView\nclick UI/ScreenViewSelect/contentBase/buttonNightsky\nframes 30");
		// the 88 constellations' names; the cardinal points on the observer's horizon, North towards the celestial pole
		Assert.Equal(88, Array.FindAll(Program.Find("Control/Stars/ConstellationTopics").GetComponentsInChildren<TMPro.TextMeshPro>(), t => t.text.Length > 0).Length);
		Transform observer = sss3.view_nightsky.observerTopoRotationAndOffset.transform;
		GameObject north = Program.Find("ControlSSS3/ViewNightsky/observerGeo/observerTopoRotation/observerTopoRotationAndOffset/topics/Topic_north");
		Assert.Equal("North", north.GetComponent<TMPro.TextMeshPro>().text);
		Assert.True(north.activeInHierarchy);
		Vector3 pole = StarInfo.CalcPos3D(0f, 90f);
		Assert.True(Vector3.Angle(north.transform.position - observer.position, pole - Vector3.Dot(pole, observer.up) * observer.up) < 1f);

		// Orion searched and picked (the date set directly to 2000-01-01 04:30 UTC: 10° above the default place's horizon): selected, its name shown where the camera turned
		Control.A.date.Pause();
		Control.A.date.SetDate(new DateTime(2000, 1, 1, 4, 30, 0, DateTimeKind.Utc));
		Program.Click(Search("orion").Find(cell => cell.result.type == SearchNames.Result.Type.Constellation).button.gameObject);
		PlayerLoop.Frames(120);
		Assert.Equal("Orion", Control.A.stars.selection.constSel.v.nameLatin);
		GameObject orion = Program.Find("Control/Stars/ConstellationTopics/Topic_Orion");
		Assert.True(orion.activeInHierarchy);
		Assert.True(Vector2.Distance(new Vector2(Screen.width / 2f, Screen.height / 2f), Program.ScreenPoint(orion)) < 50f);
		// the view dragged round until Orion is behind the camera: the search pointer points to its side
		Run("drag 340 360 940 360\nframes 60");
		Vector3 behind = Control.A.camera.Camera_Stars.transform.InverseTransformPoint(Control.A.stars.selection.constSel.v.LineStarsCenterN);
		Transform pointer = Program.Find("UI/searchPointer/PointerGraphics").transform;
		Assert.True(behind.z < 0 && pointer.gameObject.activeInHierarchy);
		Assert.True(Vector3.Angle(new Vector3(pointer.localPosition.x, pointer.localPosition.y), new Vector3(behind.x, behind.y)) < 45f);
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void TheNearStarsViewShowsTheStarsNamesAndTheirDistanceLines()
	{
		StartTrial();
		Run("click UI/CoreLeftPanel/ButtonView\nclick UI/ScreenViewSelect/contentBase/buttonNearStars\nframes 60");
		// the names of its list's stars, the Sun's first
		string names = Program.Print(Program.Find("Control/Stars/StarsTopics"));
		Assert.Contains("texts=[Sun | Betelgeuse", names);
		// the list's brightest picks and the stars' sizes go by the stars' brightness: never less for a brighter star
		StarInfo[] byMagnitude = (StarInfo[])StarsList.Stars.Clone();
		Array.Sort(byMagnitude, (star0, star1) => star0.AMag.CompareTo(star1.AMag));
		for (int i = 1; i < byMagnitude.Length; i++) Assert.True(byMagnitude[i - 1].AMagP >= byMagnitude[i].AMagP, byMagnitude[i - 1].Name);
		// their distance lines (Vectrosity's, at the scene's root on the stars' layer), gone with their option
		int lines = StarsLines();
		Run("click UI/CoreLeftPanel/ButtonOptions\nclick UI/ScreenOptions/ContentStarsNear/show_majorstars_lines/button\nclick UI/ScreenOptions/ButtonClose\nframes 10");
		Assert.True(lines - StarsLines() >= 5);
		// shown again: Betelgeuse, picked from the search's stars and not in the list, gets a line of its own, gone with the view
		Run("click UI/CoreLeftPanel/ButtonOptions\nclick UI/ScreenOptions/ContentStarsNear/show_majorstars_lines/button\nclick UI/ScreenOptions/ButtonClose\nframes 10");
		Run("click UI/CoreLeftPanel/ButtonFind\nframes 20\nclick UI/ScreenSearch/panelsHolder/BaseStarsNear/scroller/Container/stars/button\nframes 20\nclick UI/ScreenSearch/panelsHolder/Stars/scroller/Container/Betelgeuse/button\nframes 60");
		Assert.Equal("Betelgeuse", ControlSSS3.A.view_starsNear.starLines.lineSel.star.Name);
		Run("click UI/CoreLeftPanel/ButtonView\nclick UI/ScreenViewSelect/contentBase/buttonSolarSystem\nframes 30");
		Assert.Equal(0, StarsLines());
		Assert.DoesNotContain("Exception", log.ToString());
	}

	static int StarsLines() => Array.FindAll(SceneManager.GetActiveScene().GetRootGameObjects(), go => go.layer == LayerMask.NameToLayer("Stars") && go.GetComponent<RectTransform>() != null).Length;

	const string ManualSearch = "UI/ScreenSearch/searchManualHolder/searchManual";

	// the search screen's name typed; the result cells that it lists, best first
	static List<ControlUI_SearchManualCell> Search(string name)
	{
		if (!Program.Find("UI/ScreenSearch").activeInHierarchy) Program.Click(Program.Find("UI/CoreLeftPanel/ButtonFind"));
		Program.Type(Program.Find(ManualSearch + "/inputField"), name);
		PlayerLoop.Frames(40);
		List<ControlUI_SearchManualCell> cells = new List<ControlUI_SearchManualCell>();
		foreach (Transform cell in Program.Find(ManualSearch + "/cellsHolder").transform)
			if (cell.gameObject.activeSelf) cells.Add(cell.GetComponent<ControlUI_SearchManualCell>());
		return cells;
	}

	[Fact]
	public void ANameSearchedSelectsItMarkedByTheSelectionBoxAndPointerAndTheCameraTurnsToIt()
	{
		ControlSSS3 sss3 = StartTrial();
		SolarBody mars = Control.A.solarSystem.Mars;
		// F opens the search too, its close button closes it
		Run("key F\nframes 2");
		Assert.True(Program.Find("UI/ScreenSearch").activeInHierarchy);
		Run("click UI/ScreenSearch/buttonClose\nframes 2");
		Assert.False(Program.Find("UI/ScreenSearch").activeInHierarchy);
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.Empty(Search("m"));
		// Mars, the planet, and the star Marsic (kappa Herculis), whose name begins with it, as near
		List<ControlUI_SearchManualCell> found = Search("mars");
		ControlUI_SearchManualCell planet = found.Find(cell => cell.result.type == SearchNames.Result.Type.Body);
		Assert.Same(mars, Control.A.solarSystem.Bodies[planet.result.id]);
		Assert.Contains(found, cell => cell.result.type == SearchNames.Result.Type.Star && StarsList.Stars[cell.result.id].Name == "Marsic");

		Program.Click(planet.button.gameObject);
		PlayerLoop.Frames(120);
		Assert.Same(mars, Control.A.sel.selBody.v);
		Assert.False(Program.Find("UI/ScreenSearch").activeInHierarchy);
		Transform circSel = Program.Find("Control/SelectionBox/CircSel").transform;
		Assert.True(circSel.gameObject.activeInHierarchy);
		Assert.Equal(mars.transform.position, circSel.position);
		Assert.True(Program.Find("UI/searchPointer").activeInHierarchy);
		// the heliocentric camera has turned to it from its ground
		Transform orbit = sss3.view_heliocentric.orbitMotion.transform;
		Assert.True(Vector3.Angle(orbit.forward, mars.transform.position - orbit.parent.position) < 1f);
	}

	[Fact]
	public void TheViewSelectOpensTheNightSkyAndAPlanetsSystemAndEscapeGoesBackThroughThem()
	{
		ControlSSS3 sss3 = StartTrial();
		Run("click UI/CoreLeftPanel/ButtonView");
		Assert.Equal("<size=70%>Night</size>\nsky", Program.Find("UI/ScreenViewSelect/contentBase/buttonNightsky/buttonTopic").GetComponent<TMPro.TextMeshProUGUI>().text);
		Run("click UI/ScreenViewSelect/contentBase/buttonNightsky\nframes 10");
		Assert.True(sss3.view_nightsky.gameObject.activeInHierarchy);
		Assert.False(sss3.view_heliocentric.gameObject.activeInHierarchy);

		// the planet system's list: Mars, the second
		Run("click UI/CoreLeftPanel/ButtonView\nclick UI/ScreenViewSelect/contentBase/buttonPlanetSystem\nframes 5\nclick UI/ScreenViewSelect/contentPlanets/gridParent/row0/cell1/button/buttonMain\nframes 30");
		Assert.True(sss3.view_planetSystem.gameObject.activeInHierarchy);
		Assert.Same(Control.A.solarSystem.Mars, sss3.view_planetSystem.body.v);
		Assert.False(sss3.view_nightsky.gameObject.activeInHierarchy);

		Run("key Escape\nframes 30");
		Assert.True(sss3.view_nightsky.gameObject.activeInHierarchy);
		Assert.False(sss3.view_planetSystem.gameObject.activeInHierarchy);
		Run("key Escape\nframes 30");
		Assert.True(sss3.view_heliocentric.gameObject.activeInHierarchy);
	}

	[Fact]
	public void TheLogoOpensTheMainMenuOnItsNewsItsButtonsShowTheirPagesAndACreditOpensItsLink()
	{
		ControlSSS3 sss3 = StartTrial();
		const string Menu = "UI/ScreenMainMenu/";
		Run("click UI/TRButtons/buttonLogo");
		Assert.Equal(ControlUI.UIScreen.MainMenu, sss3.ui.Screen.v);
		Assert.True(Program.Find(Menu + "CntNews/CntBtnSpaceLab").activeInHierarchy);
		Run("click " + Menu + "BtnCredits");
		Assert.False(Program.Find(Menu + "CntNews").activeInHierarchy);
		Run("click " + Menu + "CntCredits/CntBtnBrarevan");
		Assert.Contains("open url: https://soundcloud.com/composer-one", log.ToString());
		Run("click " + Menu + "ButtonClose");
		Assert.False(Program.Find("UI/ScreenMainMenu").activeInHierarchy);
	}

	[Fact]
	public void TheOptionsQuitOpensTheExitPopupAndItsCancelClosesIt()
	{
		ControlSSS3 sss3 = StartTrial();
		Run("click UI/CoreLeftPanel/ButtonOptions\nclick UI/ScreenOptions/ButtonQuit\nframes 2");
		Assert.Equal(ControlUI_PopupScreen.Preset.ExitApp, sss3.ui.ScreenPopup.preset);
		Assert.True(Program.Find("UI/ScreenPopup/cntExitApp").activeInHierarchy);
		Assert.False(Program.Find("UI/ScreenPopup/cntLoadingWithCancel").activeInHierarchy);
		Run("click UI/ScreenPopup/cntExitApp/buttonCancel\nframes 10");
		Assert.False(Program.Find("UI/ScreenPopup").activeInHierarchy);
		Assert.True(Program.Find("UI/ScreenOptions").activeInHierarchy);
	}

	[Fact]
	public void TheZoombarsSliderPressedAtItsMiddleZoomsTheViewThere()
	{
		ControlSSS3 sss3 = StartTrial();
		CameraOrbitMotion orbit = sss3.view_heliocentric.orbitMotion;
		Assert.True(orbit.Zoom < 0.1f);
		Run("hold UI/CoreZoomBar/sliderControl 1\nframes 60");
		Assert.Equal(0.5f, orbit.ZoomFinal);
		Assert.Equal(0.5f, orbit.Zoom, 2);
	}

	[Fact]
	public void AClickOnABodySelectsItADragOrbitsTheCameraAndTheWheelZooms()
	{
		ControlSSS3 sss3 = StartTrial();
		SolarBody mars = Control.A.solarSystem.Mars;
		ClickAt(mars.screenPosition);
		Assert.Same(mars, Control.A.sel.selBody.v);

		CameraOrbitMotion orbit = sss3.view_heliocentric.orbitMotion;
		Vector2 rotation = orbit.Rotation;
		Run("drag 20 20 120 20\nframes 30");
		Assert.True(orbit.Rotation.x - rotation.x > 10f);

		float zoom = orbit.Zoom;
		Run("scroll 1\nframes 30");
		Assert.True(orbit.Zoom < zoom);
	}

	[Fact]
	public void APlanetsStructureOpensItsLayersAndLeavingItClearsIt()
	{
		ControlSSS3 sss3 = StartTrial();
		SolarBody mars = Control.A.solarSystem.Mars;
		SC_PlanetStructure structure = Control.A.planetStructure;
		Assert.True(structure.HasBody(mars));
		Program.Click(Search("mars").Find(cell => cell.result.type == SearchNames.Result.Type.Body).button.gameObject);
		Program.Click(Program.Find("UI/CoreSelBodyPanel/button"));
		Assert.Equal(ControlUI.UIScreen.PlanetMenu, sss3.ui.Screen.v);
		Program.Click(Program.Find("UI/PlanetViewMenu/ButtonViewStructure"));
		PlayerLoop.Frames(180);

		Assert.Same(sss3.view_planetStructure, ViewConstruct.Current.v);
		Assert.Equal(ControlUI.UIScreen.PlanetMenuStructure, sss3.ui.Screen.v);
		SC_PlanetStructure_Body body = structure.structureBody;
		Assert.Same(mars, body.BodySource);
		Assert.True(body.gameObject.activeInHierarchy);
		Assert.True(Control.A.camera.Camera_PlanetSystem.gameObject.activeInHierarchy);
		// its layers opened: the inner layers' second halves turned from 180° to their open angle
		SC_PlanetStructure_Layer layer = body.Layers[1];
		Assert.Equal(body.layerRotations[1], Deg.normalize180(layer.HalfSphereB.transform.localRotation.eulerAngles.y), 1);
		Assert.False(body.BodySphereB.gameObject.activeSelf);

		Program.Click(Program.Find("UI/PlanetViewMenu/ButtonBack"));
		PlayerLoop.Frames(30);
		Assert.False(sss3.view_planetStructure.gameObject.activeInHierarchy);
		Assert.Null(structure.structureBody);
		Assert.False(body.gameObject.activeInHierarchy);
	}

	[Fact]
	public void APlanetsEncyclopediaShowsItsEquatorialDiameter()
	{
		StartTrial();
		// Mars from the planet explore list, then its menu's encyclopedia: the equatorial diameter, not the mean
		Run("click UI/CoreLeftPanel/ButtonView\nclick UI/ScreenViewSelect/contentBase/buttonPlanetExplore\nframes 5\nclick UI/ScreenViewSelect/contentPlanets/gridParent/row1/cell3/button/buttonMain\nframes 60\nclick UI/PlanetViewMenu/ButtonViewEncyclopedia\nframes 60");
		Assert.Contains("Equatorial diameter | 6 792 km", Program.Print(Program.Find("UI/PlanetViewMenu/EncyclopediaTexts")));
	}

	[Fact]
	public void AStarSearchedInTheNightSkyIsSelectedTheCameraTurnsToItAndOneClickedWhenTheOptionAllows()
	{
		ControlSSS3 sss3 = StartTrial();
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonView"));
		Program.Click(Program.Find("UI/ScreenViewSelect/contentBase/buttonNightsky"));
		List<ControlUI_SearchManualCell> found = Search("sirius");
		Assert.Equal(SearchNames.Result.Type.Star, found[0].result.type);
		StarInfo sirius = StarsList.Stars[found[0].result.id];
		Assert.Equal("Sirius", sirius.Name);

		Program.Click(found[0].button.gameObject);
		PlayerLoop.Frames(120);
		Assert.Same(sirius, Control.A.sel.selStar.v);
		// its name shown turned to the observer
		Transform name = Control.A.stars.starsTopics.GetTopic(sirius.key).transform;
		Assert.True(Vector3.Angle(name.forward, name.position - name.parent.position) < 1f);
		Assert.True(Program.Find("Control/SelectionBox/CircSel").activeInHierarchy);
		Assert.Equal(sirius.Pos3D, Program.Find("Control/SelectionBox/CircSel").transform.position);
		// the observer's camera looks at it
		Camera camera = Control.A.camera.Camera_Stars;
		Assert.True(Vector3.Angle(camera.transform.forward, sirius.Pos3D) < 1f);

		// with the view's option "selectable stars" switched on in the options screen, a click on another star in view selects it
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonOptions"));
		Assert.True(Program.Find("UI/ScreenOptions/ContentNightsky").activeInHierarchy);
		Program.Click(Program.Find("UI/ScreenOptions/ContentNightsky/selectable_stars/button"));
		Assert.True(sss3.view_nightsky.options.selectable_stars.v);
		Program.Click(Program.Find("UI/ScreenOptions/ButtonClose"));
		Assert.False(Program.Find("UI/ScreenOptions").activeInHierarchy);
		StarInfo other = Array.Find(StarsList.Stars, star => star != sirius && star.key != 0 && InView(camera, star.Pos3D));
		ClickAt(camera.WorldToScreenPoint(other.Pos3D));
		Assert.Same(other, Control.A.sel.selStar.v);
	}

	// the UI canvas' scale at 1280 x 720 and the UI size 100% (CanvasScalerAdvanced: its base 0.7 times min(1280 / 800, 720 / 500)
	// held to at most 1.1): a 100 px part is 77 px on the screen
	const float UIScale = 0.77f;

	// the player's commands
	static void Run(string commands) => Program.Run(new System.IO.StringReader(commands), Console.Out);

	// the pointer moved over the point, then a click there
	static void ClickAt(Vector2 point) => Run(FormattableString.Invariant($"pointer {point.x} {point.y}\nclick {point.x} {point.y}\nframes 2"));

	static bool InView(Camera camera, Vector3 point)
	{
		Vector3 p = camera.WorldToScreenPoint(point);
		return p.z > 0 && p.x > 50 && p.y > 50 && p.x < Screen.width - 50 && p.y < Screen.height - 50;
	}

	[Fact]
	public void TheBodiesArePlacedForTheDateAndMoveAsItPlaysWithTheAsteroidBeltBetweenMarsAndJupiter()
	{
		StartTrial();
		SCSolarSystem ss = Control.A.solarSystem;
		DateControl date = Control.A.date;
		// DateControl set to J2000.0 directly (the time screen reaches it only in many steps of its year list, months and hours)
		date.Pause();
		date.SetDate(new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc));
		PlayerLoop.Frame();
		// the Earth at J2000.0: heliocentric longitude 100.46°, 0.9833 AU (ViewHeliocentric.AU_SIZE a unit of 10)
		Vector3 earth = ss.Earth.transform.position;
		Assert.Equal(100.46f, Mathf.Atan2(earth.z, earth.x) * Mathf.Rad2Deg, 0);
		Assert.Equal(9.833f, earth.magnitude, 1);
		Assert.True(ss.Mars.Orbit.isActiveAndEnabled);

		// the belt's asteroids between Mars' and Jupiter's distances
		SCSolarSystemAsteroidBeltComposite belt = ss.asteroidBelt;
		Assert.True(belt.isActiveAndEnabled);
		float mars = ss.Mars.transform.position.magnitude, jupiter = ss.Jupiter.transform.position.magnitude;
		Assert.NotEmpty(belt.Asteroids);
		Assert.All(belt.Asteroids, a => Assert.InRange(a.OrbitDistance, mars, jupiter));

		// the time play screen's play, at the speed last set (12 h a second, which the login set): after 2 s the Earth has gone
		// on a day's way (1.019° near its perihelion in early January) and the belt aged a day
		Program.Click(Program.Find("UI/CoreBottomPanel/ButtonPlay"));
		Program.Click(Program.Find("UI/ScreenTimePlay/ButtonPlay"));
		Assert.Equal(DateControl.PlayType.Play, date.playType);
		Assert.Equal(43200f, date.playSpeed);
		earth = ss.Earth.transform.position;
		float age = belt.Age;
		PlayerLoop.Frames(120);
		Assert.Equal(1.019f, Vector3.Angle(earth, ss.Earth.transform.position), 2);
		Assert.Equal(1f / 365.2422f, belt.Age - age, 4);
	}

	[Fact]
	public void ThePreloadersBarGoesThroughItsStepsToTheControlSceneAndAClickEndsTheIntro()
	{
		LegacyScene.Start();
		ControlPreloader preloader = Program.Find("ControlPreloader").GetComponent<ControlPreloader>();
		TMPro.TextMeshProUGUI percent = preloader.loaderBar.topicPercent;
		List<ControlPreloader.Step> steps = new List<ControlPreloader.Step>();
		List<string> percents = new List<string>();
		for (int i = 0; i < 120 && SceneManager.GetActiveScene().name == LegacyScene.PreloaderScene; i++)
		{
			if (!steps.Contains(preloader.step)) steps.Add(preloader.step);
			if (!percents.Contains(percent.text)) percents.Add(percent.text);
			PlayerLoop.Frame();
		}
		Assert.Equal(new[] { ControlPreloader.Step.None, ControlPreloader.Step.LoadingData, ControlPreloader.Step.LoadingAssets, ControlPreloader.Step.LoadingScene, ControlPreloader.Step.Loaded }, steps);
		// the bar rises from 0% (its tween is still on the way when the scene is loaded)
		Assert.Equal("0%", percents[1]);
		for (int i = 2; i < percents.Count; i++) Assert.True(int.Parse(percents[i].TrimEnd('%')) > int.Parse(percents[i - 1].TrimEnd('%')));
		Assert.True(percents.Count > 3);
		Assert.Equal(LegacyScene.ControlScene, SceneManager.GetActiveScene().name);

		// the intro plays until the pointer is pressed and let go
		PlayerLoop.Frames(10);
		ControlSSS3 sss3 = ControlSSS3.A;
		Assert.Equal(ControlSSS3.Status.Intro, sss3.status);
		Run("click 10 10\nframes 10");
		Assert.Equal(ControlSSS3.Status.Login, sss3.status);
		Assert.False(sss3.intro.gameObject.activeInHierarchy);
	}

	[Fact]
	public void InTheNightSkyTheTimePlayScreensActualKeepsTheDateActualAndItsSliderPlays()
	{
		ControlSSS3 sss3 = StartTrial();
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonView"));
		Program.Click(Program.Find("UI/ScreenViewSelect/contentBase/buttonNightsky"));
		Program.Click(Program.Find("UI/CoreBottomPanel/ButtonPlay"));
		DateControl date = Control.A.date;
		Program.Click(Program.Find("UI/ScreenTimePlay/ButtonPlay"));
		Assert.Equal(DateControl.PlayType.Play, date.playType);
		Program.Click(Program.Find("UI/ScreenTimePlay/ButtonActual"));
		Assert.Equal(DateControl.PlayType.Actual, date.playType);

		// the screen's slider clicked at three quarters of its 100 px (the builder's size; 77 px at the UI's scale, see UIScale): forwards at the night sky's top speed (a day a second) to the power 2 of a half
		ControlUI_ScreenTimePlaySlider slider = sss3.view_nightsky.playSpeedSlider;
		Assert.Same(Program.Find("UI/ScreenTimePlay").transform, slider.transform.parent);
		Run("click 659.25 360");
		Assert.Equal(DateControl.PlayType.Play, date.playType);
		Assert.Equal(Kepler.DAY_S * 0.25f, date.playSpeed, 1);
	}

	[Fact]
	public void AViewsOptionSwitchedInTheOptionsScreenChangesWhatTheViewShows()
	{
		ControlSSS3 sss3 = StartTrial();
		SolarBody mars = Control.A.solarSystem.Mars;
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonOptions"));
		Assert.Equal(ControlUI.UIScreen.OptionsView, sss3.ui.Screen.v);
		Assert.True(Program.Find("UI/ScreenOptions/ContentHeliocentric").activeInHierarchy);
		Assert.False(Program.Find("UI/ScreenOptions/ContentNightsky").activeInHierarchy);

		Assert.True(mars.gameObject.activeInHierarchy);
		Program.Click(Program.Find("UI/ScreenOptions/ContentHeliocentric/show_planets/button"));
		Assert.False(sss3.view_heliocentric.options.show_planets.v);
		Assert.False(mars.gameObject.activeInHierarchy);
		Program.Click(Program.Find("UI/ScreenOptions/ContentHeliocentric/show_planets/button"));
		Assert.True(mars.gameObject.activeInHierarchy);
	}

	[Fact]
	public void TheNightSkysOptionsTellThatNoDeviceOrientationIsHadAndItsSensorsSwitchesSetTheInput()
	{
		ControlSSS3 sss3 = StartTrial();
		const string Page = "UI/ScreenOptions/ContentNightsky/";
		Run("click UI/CoreLeftPanel/ButtonView\nclick UI/ScreenViewSelect/contentBase/buttonNightsky\nframes 10\nclick UI/CoreLeftPanel/ButtonOptions\nframes 2");
		Assert.True(Program.Find(Page + "deviceOrientationSupported/showObjectIfNotSupported").activeSelf);
		Assert.False(Program.Find(Page + "deviceOrientationSupported/showObjectIfSupported").activeSelf);
		Assert.Contains("gyro not-supported", Program.Print(Program.Find(Page + "accGyro")));
		Run("click " + Page + "accGyro/ButtonGyro\nframes 2");
		Assert.Equal(CameraDeviceOrientation.InputType.Gyroscope, sss3.view_nightsky.deviceOrientation.inputType);
	}

	[Fact]
	public void TheSystemPagesLanguageAndResolutionListsSetTheLanguageAndTheScreen()
	{
		StartTrial();
		const string Options = "UI/ScreenOptions/";
		Run("click UI/CoreLeftPanel/ButtonOptions\nclick " + Options + "ButtonSystem\nclick " + Options + "ContentSystem/ButtonLanguage\nframes 2");
		Assert.Equal(3, Program.Find(Options + "ContentTableHolder/scrollRect/ContentLanguage/buttonsParent").transform.childCount);
		Run("click " + Options + "ContentTableHolder/scrollRect/ContentLanguage/buttonsParent/Button_Spanish\nframes 10");
		Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);
		Assert.Equal("Elige un idioma", Program.Find(Options + "T_sideTopic").GetComponent<TMPro.TextMeshProUGUI>().text);

		Run("click " + Options + "ButtonClose\nclick " + Options + "ContentSystem/ButtonResolution\nframes 2\nclick " + Options + "ContentTableHolder/scrollRect/ContentResolution/buttonsParent/Button_1600 x 900 @ 60Hz\nframes 2");
		Assert.Equal(1600, Screen.width);
		Assert.True(Screen.fullScreen);
		// the first button, the resizable window (named by the smallest resolution, which it takes)
		Run("click " + Options + "ContentTableHolder/scrollRect/ContentResolution/buttonsParent/Button_1280 x 720 @ 60Hz\nframes 2");
		Assert.False(Screen.fullScreen);
		Assert.Equal(1280, Screen.width);
	}

	[Fact]
	public void TheSystemPagesSlidersSetTheUISizeAndTheTextureQualityThatControlSSS3Allows()
	{
		ControlSSS3 sss3 = StartTrial();
		const string System = "UI/ScreenOptions/ContentSystem/";
		Run("click UI/CoreLeftPanel/ButtonOptions\nclick UI/ScreenOptions/ButtonSystem\nframes 2");
		// the UI size slider dragged to about 70% of its way from 50% to 150% (the slider grows under the pointer as the UI does):
		// the UI grows with it, the stars count slider 200 px below the page's middle at the UI's scale times the size; then its auto button
		Transform starsCount = Program.Find(System + "sliderStarsCount").transform;
		Assert.Equal(360f - 200f * UIScale, Program.ScreenPoint(starsCount.gameObject).y, 1);
		Run("drag 630 360 658.5 360\nframes 2");
		float size = sss3.ui.canvasScaler.manualScale.v;
		Assert.InRange(size, 1.18f, 1.22f);
		Assert.Equal(Mathf.RoundToInt(size * 100f) + "%", Program.Find(System + "sliderUISize/slider/handle/T_sliderHandleText").GetComponent<TMPro.TextMeshProUGUI>().text);
		Assert.Equal(360f - 200f * UIScale * size, Program.ScreenPoint(starsCount.gameObject).y, 1);
		Run("click " + System + "sliderUISize/buttonAuto");
		Assert.Equal(1f, sss3.ui.canvasScaler.manualScale.v);
		Assert.Equal(360f - 200f * UIScale, Program.ScreenPoint(starsCount.gameObject).y, 1);

		// the texture quality slider pressed at its middle: the mid quality, no longer auto
		TextureQuality quality = Singleton<TextureQuality>.Instance;
		Assert.NotEqual(TextureQuality.Type.Mid, quality.type.v);
		Run("hold " + System + "sliderTextureQuality 2");
		Assert.Equal(TextureQuality.Type.Mid, quality.type.v);
		Assert.False(quality.auto.v);
	}

	[Fact]
	public void ACityOrAPointOnTheWorldMapSetsThePlaceAndTheActualLocationSaysWhenThereIsNone()
	{
		ControlSSS3 sss3 = StartTrial();
		GeoControl geo = Control.A.geo;
		const string page = "UI/ScreenOptions/ContentLocation";
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonOptions"));
		Program.Click(Program.Find("UI/ScreenOptions/ButtonLocation"));
		Assert.Equal(ControlUI.UIScreen.OptionsLocation, sss3.ui.Screen.v);
		Assert.True(Program.Find(page).activeInHierarchy);

		Program.Click(Program.Find(page + "/cities/buttonsParent/Tokyo"));
		Assert.Equal(35.685f, geo.lat);
		Assert.Equal(139.75139f, geo.lon);

		// the map's middle is latitude 0, longitude 0
		Program.Click(Program.Find(page + "/worldMap"));
		Assert.Equal(0f, geo.lat, 1);
		Assert.Equal(0f, geo.lon, 1);

		// no location service here: the actual location button looks for it and says it found none
		UIGeoActualLocationButton actual = Program.Find(page + "/cities/buttonsParent/buttonActualLocation").GetComponent<UIGeoActualLocationButton>();
		Program.Click(actual.gameObject);
		PlayerLoop.Frames(30);
		Assert.Equal(UIGeoActualLocationButton.Type.Error, actual.type);
		Assert.True(actual.T_Error.gameObject.activeInHierarchy);
		Assert.Equal(0f, geo.lat, 1);
	}

	[Fact]
	public void AGMTOffsetChosenInItsTableBecomesTheDatesAndAutoGoesBack()
	{
		ControlSSS3 sss3 = StartTrial();
		DateControl date = Control.A.date;
		Program.Click(Program.Find("UI/CoreBottomPanel/ButtonTime"));
		Program.Click(Program.Find("UI/ScreenDateTime/ButtonGMT"));
		Assert.Equal(ControlUI.UIScreen.GMT, sss3.ui.Screen.v);
		const string table = "UI/ScreenGMT/gmtTable";

		ControlUI_GMTTableCell cell = Program.Find(table + "/cellsParent/GMTTable_Row_[1]->[6]/GMTTable_Cell_[3]").GetComponent<ControlUI_GMTTableCell>();
		Program.Click(cell.gameObject);
		Assert.Equal(DateControl.GMTType.Manual, date.gmtType);
		Assert.Equal(3f, date.GetGMTOffset());
		Assert.Equal(date.Date.AddHours(3), date.DateLocal);
		Assert.True(cell.stats.sel.v);

		Program.Click(Program.Find(table + "/buttonAuto"));
		Assert.Equal(DateControl.GMTType.Auto, date.gmtType);
		Assert.True(Program.Find(table + "/buttonAuto").GetComponent<UI_Stats_Element>().stats.sel.v);
	}

	[Fact]
	public void ADayAYearAndAnHourPickedInTheTimeScreenBecomeTheDatesAndActualTimeComesBack()
	{
		ControlSSS3 sss3 = StartTrial();
		DateControl date = Control.A.date;
		Program.Click(Program.Find("UI/CoreBottomPanel/ButtonTime"));
		Assert.Equal(ControlUI.UIScreen.DateTime, sss3.ui.Screen.v);
		UICalendar calendar = Program.Find("UI/ScreenDateTime/calendarControl/calendar").GetComponent<UICalendar>();
		DateTime local = date.DateLocal;
		int day = local.Day == 15 ? 16 : 15;
		UICalendarCell cell = Array.Find(calendar.cellsDays, c => c.day == day && c.month == local.Month);
		Program.Click(cell.gameObject);
		Assert.Equal(DateControl.PlayType.Pause, date.playType);
		Assert.Equal(new DateTime(local.Year, local.Month, day, local.Hour, local.Minute, local.Second), date.DateLocal, TimeSpan.FromSeconds(5));
		Assert.True(cell.stats.sel.v);

		Program.Click(Program.Find("UI/ScreenDateTime/hourMinArrows/arrowHour/ButtonRight"));
		Assert.Equal(local.Hour == 23 ? 0 : local.Hour + 1, date.DateLocal.Hour);

		// the year list's last cell: two years on
		Program.Click(Program.Find("UI/ScreenDateTime/yearList/YearCell_4"));
		Assert.Equal(local.Year + 2, date.DateLocal.Year);

		Program.Click(Program.Find("UI/ScreenDateTime/buttonActualTime"));
		Assert.Equal(DateControl.PlayType.Actual, date.playType);
		Assert.True(Math.Abs((date.Date - DateTime.UtcNow).TotalMinutes) < 1);
	}

	[Fact]
	public void ACometsDatesListAndChoosingOneSetsTheDate()
	{
		ControlSSS3 sss3 = StartTrial();
		SolarBody halley = Control.A.solarSystem.CometHalley;
		// the wheel over the sky (clear of the panels) zooms out until the comet is in view, then a click on it selects it
		Run("pointer 400 300");
		for (int i = 0; i < 40 && !InView(Control.A.camera.Camera_SolarSystem, halley.transform.position); i++) Run("scroll -1\nframes 10");
		ClickAt(halley.screenPosition);
		Assert.True(InView(Control.A.camera.Camera_SolarSystem, halley.transform.position));
		Assert.Same(halley, Control.A.sel.selBody.v);
		Program.Click(Program.Find("UI/CoreSelBodyPanel/button"));
		Assert.Equal(ControlUI.UIScreen.CometDates, sss3.ui.Screen.v);

		CometDatesList.Date perihelion = halley.GetComponent<CometDatesList>().GetDateOfType(CometDatesList.Date.Type.PerihelionLast);
		Program.Click(Program.Find("UI/ScreenCometDates/buttonsParent/Button_" + perihelion.name));
		Assert.Equal(DateControl.PlayType.Pause, Control.A.date.playType);
		Assert.Equal(perihelion.utc, Control.A.date.Date);
		Assert.Same(halley, Control.A.sel.selBody.v);
	}

	[Fact]
	public void TheAudioScreenPlaysPausesGoesToTheNextSongSetsTheVolumeAndPlaysASongFromItsList()
	{
		ControlSSS3 sss3 = StartTrial();
		AudioMusic music = AudioManager.Instance.music;
		const string main = "UI/ScreenAudio/contentMain";
		Program.Click(Program.Find("UI/TRButtons/buttonAudio"));
		Assert.Equal(ControlUI.UIScreen.Audio, sss3.ui.Screen.v);
		PlayerLoop.Frames(10);
		string first = music.song.baseName;
		Assert.Contains(music.song.titleSong, Program.Print(Program.Find(main + "/rowSong")));

		bool playing = music.isPlayingEnabled;
		Program.Click(Program.Find(main + "/rowButtons/buttonPlayPauseSwitch"));
		Assert.NotEqual(playing, music.isPlayingEnabled);
		Program.Click(Program.Find(main + "/rowButtons/buttonPlayNext"));
		Assert.NotEqual(first, music.song.baseName);

		// the music's volume slider pressed at its middle
		Assert.NotEqual(0.5f, music.volume);
		Run("hold " + main + "/rowVolume/rowVolumeMusic/slider 1");
		Assert.Equal(0.5f, music.volume);

		// the songs page lists every song; a song picked there plays
		Program.Click(Program.Find(main + "/rowPlaylist/buttonPlaylist"));
		PlayerLoop.Frames(2);
		ControlUI_SongsListItem[] items = Program.Find("UI/ScreenAudio/contentSongs/songs").GetComponentsInChildren<ControlUI_SongsListItem>();
		Assert.Equal(music.songs.Count, items.Length);
		Program.Click(items[items.Length - 1].button.gameObject);
		Assert.Equal(items[items.Length - 1].baseName, music.song.baseName);
	}

	[Fact]
	public void TheQualityRestartKeepsTheViewItsOptionsAndTheTrial()
	{
		StartTrial();
		Program.Click(Program.Find("UI/CoreLeftPanel/ButtonOptions"));
		Program.Click(Program.Find("UI/ScreenOptions/ContentHeliocentric/show_planets/button"));
		Program.Click(Program.Find("UI/ScreenOptions/ButtonSystem"));
		Program.Click(Program.Find("UI/ScreenOptions/ContentSystem/ButtonQualityBest"));
		// the loading topic while it loads
		Assert.True(Program.Find("UI/loadingTopic").activeInHierarchy);
		Assert.Equal("Loading...", Program.Find("UI/loadingTopic/topic").GetComponent<TMPro.TextMeshProUGUI>().text);
		PlayerLoop.Frames(200);

		// the scene was loaded again through the preloader, with the best quality (level 5)
		ControlSSS3 sss3 = ControlSSS3.A;
		Assert.Equal(LegacyScene.ControlScene, SceneManager.GetActiveScene().name);
		Assert.Same(sss3, Program.Find("ControlSSS3").GetComponent<ControlSSS3>());
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.Equal(ControlSSS3.Status.Running, sss3.status);
		Assert.Same(sss3.view_heliocentric, ViewConstruct.Current.v);
		Assert.Equal(ControlUI.UIScreen.OptionsSystem, sss3.ui.Screen.v);
		Assert.False(sss3.view_heliocentric.options.show_planets.v);
		Assert.False(Control.A.solarSystem.Mars.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AClickAtAZoombarTopicZoomsTheViewToItsShare()
	{
		ControlSSS3 sss3 = StartTrial();
		CameraOrbitMotion orbit = sss3.view_heliocentric.orbitMotion;
		ControlUI_Zoombar_Topic outer = sss3.ui.CoreZoomBar.topics.topics[1];
		Assert.False(outer.sel);
		ClickAt(Program.ScreenPoint(outer.gameObject));
		Run("frames 120");
		Assert.True(outer.sel);
		Assert.InRange(orbit.ZoomFinal, 0.5f, 1f);
		Assert.Equal(orbit.ZoomFinal, orbit.Zoom, 2);
	}

	[Fact]
	public void TheStarsCountSliderSetsHowManyStarsTheParticlesShowAndAutoPutsItBack()
	{
		StartTrial();
		const string Slider = "UI/ScreenOptions/ContentSystem/sliderStarsCount/";
		ParticleSystem particles = Control.A.stars.particles.particleSystem;
		Run("click UI/CoreLeftPanel/ButtonOptions\nclick UI/ScreenOptions/ButtonSystem\nframes 2");
		// auto: 3000 at the desktop's quality; the slider dragged to 90% of its way from 1500 to the catalogue's 5048 stars, at the UI's scale (its 100 px at 601.5 to 678.5, 200 px below the middle at 206)
		Assert.Equal(5048, StarsList.Stars.Length);
		Assert.Equal(3000, particles.main.maxParticles);
		Run("drag 609.2 206 670.8 206\nframes 2");
		Assert.Equal(4693, StarsList.LimitCount.v);
		Assert.False(StarsList.LimitCountAuto.v);
		Assert.Equal(4693, particles.main.maxParticles);
		Assert.Equal("4693", Program.Find(Slider + "slider/handle/T_sliderHandleText").GetComponent<TMPro.TextMeshProUGUI>().text);
		Run("click " + Slider + "buttonAuto\nframes 2");
		Assert.Equal(3000, particles.main.maxParticles);
		Assert.Equal("3000", Program.Find(Slider + "slider/handle/T_sliderHandleText").GetComponent<TMPro.TextMeshProUGUI>().text);
	}
}
