/*
 * Runs the SSS3 edition end to end through the scripted player, one fact per job, each started
 * fresh from the preloader. StartPastLogin, Click and Search are thin wrappers over Program's
 * Find, Click and Type and PlayerLoop's frame stepping. Every step clicks an object by its
 * hierarchy path and then runs enough frames for the screen change or load it starts to finish
 * before anything is asserted. Facts read engine state through the SSS3Engine that StartPastLogin
 * returns, and most end by checking the log for exceptions. Tests that change static state
 * (PlayerLoop.deltaTime, Application.version) put it back in a finally block, and PlayerPrefs
 * written by one step are read back by a later step.
 */
using System.Collections.Generic;
using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.SSS3;
using Player;
using UnityEngine;
using Xunit;
using SphereGridLines = DrariFen.ViewAddons.SphereGrid.SphereGridLines;

// The SSS3 edition's jobs, each from the start (Sss3Scene.Start: the preloader, then the engine's scene) with
// the player's commands, past the intro and the login's trial; no exception may be logged on the way.
public class Sss3JobsTests : SceneTest
{
	/// <summary>
	/// Every screen path in the file is this prefix followed by a relative path that has no leading
	/// separator, such as "sceneView/...". Search's return value and the path variables in the
	/// facts are built the same way.
	/// </summary>
	const string Screens = Sss3Scene.ScreensPath;

	// the start, the intro closed by its closer, the app's own trial started from the login: the scene view
	SSS3Engine StartPastLogin()
	{
		SSS3Engine engine = StartSss3PastLogin();
		// Each fact relies on the scene view being the current screen and the loading overlay
		// being hidden, so that its first click lands on the scene view's controls rather than on
		// a screen still fading in.
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Assert.False(Program.Find(Screens + "loading").activeSelf);
		return engine;
	}

	/// <summary>
	/// The frame count after the click is the time the UI gets to react. Ten frames is enough for a
	/// toggle, while callers pass 30 to 300 frames where a screen opens, a view preset moves the
	/// camera or content loads.
	/// </summary>
	void Click(string path, int frames = 10)
	{
		Program.Click(Program.Find(path));
		PlayerLoop.Frames(frames);
	}

	// the search opened from the left panel, the name typed: the search input's path, whose cells list the matches
	string Search(string name)
	{
		// The search screen needs 30 frames to open before its input field can take typed text.
		Click(Screens + "sceneView/controls/leftPanel/buttonFind", 30);
		Program.Type(Program.Find(Screens + "search/searchInput/inputFieldCell/inputField"), name);
		// Forty frames let the list of matches rebuild, so callers can read or click the result
		// cells straight after this returns.
		PlayerLoop.Frames(40);
		// The trailing slash lets callers append child names such as "infoHolder" or
		// "SearchCell(Clone)" directly.
		return Screens + "search/searchInput/";
	}

	[Fact]
	public void ThePreloaderAdvancesItsBarAndPlanetThenLoadsTheEngineScene()
	{
		Sss3Scene.Start();
		PlayerLoop.Frames(2);
		// After two frames the engine's scene has not loaded yet, so there is no current Sss3Scene
		// and the bar still reads 0%.
		Assert.Null(Sss3Scene.Current);
		Assert.Contains("0%", Program.Print(Program.Find("PreloaderCanvas")));
		// The desktop version check has already left its None status while the preloader is still
		// on screen.
		Assert.NotEqual(DesktopVersionCheck.Status.None, Singleton<DesktopVersionCheck>.Instance.status);

		// the planet grows in while the bar advances; then the engine's scene replaces the preloader's
		PlayerLoop.Frames(40);
		Assert.True(Program.Find("Cameras/CameraScene").activeSelf);
		// The preloader planet's side has been given a texture by this point, which shows the
		// grow-in has started.
		Assert.NotNull(Program.Find("Cameras/CameraScene/PreloaderPlanet/Side0").GetComponent<Renderer>().sharedMaterial.mainTexture);
		// The bar has moved on from 0%, which shows progress is updated between frames.
		Assert.DoesNotContain("texts=[0%]", Program.Print(Program.Find("PreloaderCanvas")));
		PlayerLoop.Frames(60);
		// After 102 frames in all, the engine's scene has replaced the preloader and its canvas no
		// longer exists.
		Assert.Null(GameObject.Find("PreloaderCanvas"));
		// The partner banner has been written under the persistent data path during the load, and
		// the log has no local-path failure.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "resources/Banners/partner_banner_a.png")));
		Assert.DoesNotContain("could not retrieve local path", log.ToString());
		// The scene's engine and the global Engine.Instance must be the same object, because the
		// rest of the file reads state through either one.
		Assert.Same(Sss3Scene.Current.engine, Engine.Instance);
		Assert.True(Sss3Scene.Current.engine.isActiveAndEnabled);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void OptionsChangeTheViewAreSavedAndARestartThroughThePreloaderLoadsThem()
	{
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		string view = Screens + "options/contentViewSettings/";
		// This is the baseline: Mars is shown before the hide button is pressed, so the later
		// False proves the option took effect.
		Assert.True(Program.Find("Engine/Elements/mars").activeSelf);
		Click(view + "buttonPlanetsHide");
		Click(view + "buttonEquatorialGrid");
		// The realistic sizes option is given 60 frames to settle, and it shows as schematizeSizes
		// 0.
		Click(view + "schematicSizesButtonRealistic", 60);
		Assert.False(Program.Find("Engine/Elements/mars").activeSelf);
		Assert.Equal(SphereGridLines.Type.FullSphereGrid, engine.view.addons.sphereGrid.gridElement.linesEquatorial.type);
		Assert.Equal(0f, engine.view.addons.schematizer.schematizeSizes);

		Click(view + "buttonSave");
		// Saving writes the options to the "SavedOptions" key in PlayerPrefs as name=value
		// entries, and the hidden planets appear there as False.
		Assert.Contains("showPlanets=False", PlayerPrefs.GetString("SavedOptions"));

		// a lower quality restarts the scene through the preloader; the options come back, the intro is skipped
		Click(Screens + "options/buttonSystemSettings");
		// Choosing Fast quality restarts the scene. After 80 frames the preloader canvas is back.
		Click(Screens + "options/contentSystemSettings/buttonQualityFast", 80);
		Assert.NotNull(Program.Find("PreloaderCanvas"));
		// the restored solar system view takes its preset from its first frame: no frame in the night sky's mode
		bool nightskyMode = false;
		// Every frame is sampled, and Current is checked for null because it has no engine while
		// the preloader runs. The |= keeps a single frame spent in the night sky mode from being
		// lost.
		for (int i = 0; i < 150; i++)
		{
			PlayerLoop.Frame();
			nightskyMode |= Sss3Scene.Current != null && Sss3Scene.Current.engine.view.addons.schematizer.nightskyModeID != null;
		}
		Assert.False(nightskyMode);
		// The restart made a new engine, so the variable is taken again from the new current scene
		// before any state is checked.
		engine = (SSS3Engine)Sss3Scene.Current.engine;
		Assert.Same(engine, Engine.Instance);
		// The Fast choice shows as quality level 0. The restored options give a hidden Mars and a
		// full equatorial grid without any Load click.
		Assert.Equal(0, engine.GetCurrentQuality());
		Assert.False(engine.intro.isActiveAndEnabled);
		Assert.False(Program.Find("Engine/Elements/mars").activeSelf);
		Assert.Equal(SphereGridLines.Type.FullSphereGrid, engine.view.addons.sphereGrid.gridElement.linesEquatorial.type);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void ASavedOptionThatFailsToParseKeepsItsDefault()
	{
		// The options are seeded before the start. "perhaps" is not a boolean, while "True" is.
		PlayerPrefs.SetString("SavedOptions", "showPlanets=perhaps|showComets=True");
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		// Load reads the seeded string. The unparsable entry leaves showPlanets at its default of
		// true, so Mars stays shown, and the well-formed showComets entry still reads as true.
		Click(Screens + "options/contentViewSettings/buttonLoad", 30);
		Assert.True(engine.options.showPlanets.v);
		Assert.True(engine.options.showComets.v);
		Assert.True(Program.Find("Engine/Elements/mars").activeSelf);
	}

	[Fact]
	public void ADateAndTimeEnteredBecomeTheEnginesDate()
	{
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/timePanel/buttonTime", 30);
		// The start value is taken once the date screen is open, so every later click is measured
		// from it.
		System.DateTime start = engine.date.dateLocal;
		string screen = Screens + "dateTime/";
		// The year cell is named by number, so the cell one year before the start is clicked. The
		// hour arrow then adds one and the month arrow takes one away.
		Click(screen + "yearsList/CellYear" + (start.Year - 1));
		Click(screen + "valueArrows/arrowHour/buttonRight");
		Click(screen + "valueArrows/arrowMonth/buttonLeft");
		Click(screen + "calendar/CellDay15");
		System.DateTime entered = engine.date.dateLocal;
		// Entering a date pauses playback, so the engine date stays where the clicks left it.
		Assert.Equal(Date.PlayType.Pause, engine.date.playType);
		// The expected value applies the edits in click order. A start in March at hour 10 gives
		// February of the year before at hour 11. An hour of 23 rolls into the next day before the
		// month is taken away.
		Assert.Equal(start.AddYears(-1).AddHours(1).AddMonths(-1).Year, entered.Year);
		Assert.Equal(start.AddYears(-1).AddHours(1).AddMonths(-1).Month, entered.Month);
		Assert.Equal(15, entered.Day);
		// Only the hour is compared for time, and it wraps, so a start at hour 23 expects hour 0.
		Assert.Equal(start.AddHours(1).Hour, entered.Hour);
		Assert.Contains(entered.Year.ToString(), Program.Print(Program.Find(screen + "texts")));
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void ACityChosenSetsTheObserversPlaceAndFindMyPlaceSaysNoneIsToBeHad()
	{
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(Screens + "options/buttonGeoLocation", 30);
		Click(Screens + "geo/citiesList/enhancedScroller/Container/Cell_Vancouver_Canada");
		// The third argument compares to three decimal places, so the chosen city's stored
		// coordinates need only match that closely.
		Assert.Equal(49.2505f, engine.geo.lat, 3);
		Assert.Equal(-123.1119f, engine.geo.lon, 3);

		// no location service here: the find shows its finding, then its error for a while, then it offers a find again
		PlayerLoop.Frames(70);
		Program.Click(Program.Find(Screens + "geo/buttonFindMyPlace"));
		Assert.True(Program.Find(Screens + "geo/buttonFindMyPlace/T_Finding").activeSelf);
		// A single frame is enough for GeoFind to reach Error. While the error shows, the button
		// shows its error state and not its found state.
		PlayerLoop.Frame();
		Assert.Equal(GeoFind.Status.Error, Singleton<GeoFind>.Instance.status);
		Assert.True(Program.Find(Screens + "geo/buttonFindMyPlace/T_Error").activeSelf);
		Assert.False(Program.Find(Screens + "geo/buttonFindMyPlace/T_Found").activeSelf);
		// After 70 more frames the error state has timed out and the button offers a find again.
		PlayerLoop.Frames(70);
		Assert.True(Program.Find(Screens + "geo/buttonFindMyPlace/T_Find").activeSelf);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheAudioPlayerListsItsSongsPlaysPausesSkipsAndMutes()
	{
		StartPastLogin();
		AudioMusic music = Singleton<AudioManager>.Instance.music;
		// The audio player needs 60 frames to open and to show the current song's title in its
		// song row.
		Click(Screens + "sceneView/trButtons/buttonAudio", 60);
		string main = Screens + "audioPlayer/contentMain/";
		string first = music.song.titleSong;
		Assert.Contains(first, Program.Print(Program.Find(main + "rowSong")));
		Click(main + "rowButtons/buttonPlayNext", 60);
		// Next has to change the title and Prev has to bring back the first one, so the fact needs
		// a playlist of at least two songs.
		Assert.NotEqual(first, music.song.titleSong);
		Assert.Contains(music.song.titleSong, Program.Print(Program.Find(main + "rowSong")));
		Click(main + "rowButtons/buttonPlayPrev", 60);
		Assert.Equal(first, music.song.titleSong);

		bool playing = music.isPlayingEnabled;
		Click(main + "rowButtons/buttonPlayPauseSwitch");
		// The switch flips isPlayingEnabled. The play icon is shown exactly when music is not
		// playing, so after a pause the icon is visible.
		Assert.NotEqual(playing, music.isPlayingEnabled);
		Assert.Equal(!music.isPlayingEnabled, Program.Find(main + "rowButtons/buttonPlayPauseSwitch/iconPlay").activeSelf);

		Click(main + "rowVolume/rowVolumeMusic/buttonMute");
		Assert.True(music.mute);
		// Muting sets the music volume slider to 0 as well as setting the mute flag.
		Assert.Equal(0f, Program.Find(main + "rowVolume/rowVolumeMusic/volume").GetComponent<UnityEngine.UI.Slider>().value);

		Click(main + "rowPlaylist/buttonPlaylist", 30);
		string songs = Program.Print(Program.Find(Screens + "audioPlayer/contentSongs"));
		// The playlist page has to include every song's title from music.songs.
		foreach (var song in music.songs) Assert.Contains(song.titleSong, songs);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void AResolutionChosenFromTheListApplies()
	{
		StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(Screens + "options/buttonSystemSettings");
		Click(Screens + "options/contentSystemSettings/buttonDesktopResolution", 20);
		string list = Program.Print(Program.Find(Screens + "optionsVList"));
		// Each resolution the screen reports must appear in the list as "width x height".
		foreach (Resolution mode in Screen.resolutions) Assert.Contains(mode.width + " x " + mode.height, list);
		// The 1920x1080 cell must be among the listed resolutions. Choosing it sets the screen
		// width and full screen, and the settings page shows the chosen size.
		Click(Screens + "optionsVList/contentSelectDesktopResolution/enhancedScroller/Container/Cell_1920x1080", 20);
		Assert.Equal(1920, Screen.width);
		Assert.True(Screen.fullScreen);
		Assert.Contains("1920 x 1080", Program.Print(Program.Find(Screens + "options/contentSystemSettings")));
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TypingANameListsTheMatchesAndPickingOneSelectsItOneLetterListsNothing()
	{
		SSS3Engine engine = StartPastLogin();
		string input = Search("M");
		// A single letter lists no items and shows the info holder instead.
		Assert.Empty(engine.ui.search.searchInput.items);
		Assert.True(Program.Find(input + "infoHolder").activeSelf);

		// Typing replaces the input's text, and 40 frames give the matches time to rebuild for the
		// full name.
		Program.Type(Program.Find(input + "inputFieldCell/inputField"), "Mars");
		PlayerLoop.Frames(40);
		// the planet's cell among the matches (the star Marsic is as near a name)
		ClickSearchCell(input, "Mars | planet");
		PlayerLoop.Frames(30);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		// Element ids are lower case, so the selected planet reads "mars" while its cell reads
		// "Mars".
		Assert.Equal("mars", engine.view.pointerEvents.GetElementSel().GetElement().id);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void CometsShownInTheNearStarsViewAndTheEarthsTexturesLoadedFromItsBundle()
	{
		SSS3Engine engine = StartPastLogin();
		// The 60 extra frames let Earth's body bundle loader queue its textures, so the diffuse
		// texture can be asserted.
		PlayerLoop.Frames(60);
		ModelPlanet earth = Program.Find("Engine/Elements/earth").GetComponent<Body>().modelPlanet;
		Assert.NotNull(earth.GetLoadQueue());
		Assert.NotNull(earth.GetLoadQueue().GetTex6("earth", BodyBundleLoader.Tex6.Type.Diffuse));

		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		// Comets are turned on before the switch, so the near stars view is entered with them
		// shown. That view is given 300 frames to become the current preset.
		Click(Screens + "options/contentViewSettings/buttonCometsShow");
		Click(Screens + "options/buttonOK", 30);
		Click(Screens + "sceneView/controls/leftPanel/buttonView", 30);
		Click(Screens + "viewSelectList/viewsList/buttonNearStars", 300);
		Assert.Equal(ViewPresets.Type.NearStars, engine.viewPresets.current);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheTrialEndsAtTheLoginTryMoreGivesASecondShorterOneThenNoMore()
	{
		SSS3Engine engine = StartPastLogin();
		string finish = Screens + "desktopLogin/contentTryFinish/";
		// the trial counts Time.time: a minute at first, then half a minute; the frames step a second each meanwhile
		// (the test's choice, as a slow machine's frames would)
		float step = PlayerLoop.deltaTime;
		try
		{
			// With one second per frame, Time.time reaches 58 seconds after 58 frames, which is
			// still inside the first minute. Two more frames pass the minute and the login's
			// finish page takes over.
			PlayerLoop.deltaTime = 1f;
			PlayerLoop.Frames(58);
			Assert.Same(engine.ui.sceneView, engine.ui.screen);
			PlayerLoop.Frames(2);
			Assert.Same(engine.ui.desktopLogin, engine.ui.screen);
			Assert.True(Program.Find(finish).activeInHierarchy);
			Assert.True(Program.Find(finish + "buttonTryItMore").activeSelf);

			// This click runs no frames, so the switch back to the scene view has to happen within
			// the click itself.
			Program.Click(Program.Find(finish + "buttonTryItMore"));
			Assert.Same(engine.ui.sceneView, engine.ui.screen);
			// The second trial runs from the click: 28 one-second frames are inside it and two
			// more end it.
			PlayerLoop.Frames(28);
			Assert.Same(engine.ui.sceneView, engine.ui.screen);
			PlayerLoop.Frames(2);
		}
		finally { PlayerLoop.deltaTime = step; }
		Assert.Same(engine.ui.desktopLogin, engine.ui.screen);
		// After the second trial the try-more button is hidden, so no third trial can be started,
		// and the app stays locked.
		Assert.False(Program.Find(finish + "buttonTryItMore").activeSelf);
		Assert.False(Singleton<UnlockDesktop>.Instance.status.unlocked);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TimePlayPlaysPausesAndGoesBackToNowAndAGMTOffsetChosenSetsTheLocalTime()
	{
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/timePanel/buttonPlay", 30);
		Click(Screens + "timePlay/buttonPlay", 60);
		Assert.Equal(Date.PlayType.Play, engine.date.playType);
		// Sixty frames of play move the date more than five days ahead of real UTC.
		Assert.True((engine.date.date - System.DateTime.UtcNow).TotalDays > 5);
		Click(Screens + "timePlay/buttonPause");
		System.DateTime paused = engine.date.date;
		PlayerLoop.Frames(30);
		// While paused, thirty frames leave the date exactly where it was.
		Assert.Equal(paused, engine.date.date);
		// the same time of day: the date goes on a day at a time, as fast as it plays
		Click(Screens + "timePlay/buttonSameDateTime");
		Click(Screens + "timePlay/buttonPlay", 60);
		Assert.Equal(paused.TimeOfDay, engine.date.date.TimeOfDay);
		// In same-time mode only whole days are added, so the time of day is kept. The span is at
		// least one day and at most twice playSpeed over Kepler.DAY_S days.
		Assert.InRange((engine.date.date - paused).TotalDays, 1, engine.date.playSpeed * 2 / Kepler.DAY_S);
		Click(Screens + "timePlay/buttonActual");
		Assert.Equal(Date.PlayType.Actual, engine.date.playType);
		// Actual brings the date back to within a minute of UTC now and switches play to Actual.
		Assert.True(System.Math.Abs((engine.date.date - System.DateTime.UtcNow).TotalMinutes) < 1);
		Click(Screens + "timePlay/buttonClose", 30);

		// GMT: the date screen's button, a cell of the table, then the same cell again confirms and closes it
		Click(Screens + "sceneView/controls/timePanel/buttonTime", 30);
		Click(Screens + "dateTime/buttonGMT", 30);
		// The first click on a cell selects Manual GMT at +3. The local hour is the UTC date's
		// hour plus three, and it wraps, so 22 UTC gives 1.
		Click(Screens + "gmtSelect/gmtTable/cellsParent/CellGMT+3");
		Assert.Equal(Date.GMTType.Manual, engine.date.gmtType);
		Assert.Equal(3f, engine.date.GetGMTOffset());
		Assert.Equal(engine.date.date.AddHours(3).Hour, engine.date.dateLocal.Hour);
		// A second click on the same cell confirms the choice and returns to the date screen.
		Click(Screens + "gmtSelect/gmtTable/cellsParent/CellGMT+3", 30);
		Assert.Same(engine.ui.dateTime, engine.ui.screen);
		// Replacing "|" with spaces and padding both ends turns each printed value into a
		// space-bounded token, so hour 5 cannot match inside 15.
		Assert.Contains(" " + engine.date.dateLocal.Hour + " ", Program.Print(Program.Find(Screens + "dateTime/valueArrows")).Replace("|", " ") + " ");
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void ACometsDatesAreListedAndChoosingOneSetsTheDate()
	{
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		// Comets are shown first so that their names give results in the search that follows.
		Click(Screens + "options/contentViewSettings/buttonCometsShow");
		Click(Screens + "options/buttonOK", 30);
		// ISON's perihelion, the last date of its positions, is accepted and sets the date
		Search("ison");
		Click(Screens + "search/searchInput/SearchCell(Clone)", 30);
		// The selection panel's button opens the body's dates list, and choosing a perihelion
		// there returns to the scene view at that day.
		Click(Screens + "sceneView/controls/selPanel/button", 30);
		Click(Screens + "bodyDates/buttonsList/Button_Perihelion", 30);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Assert.Equal(new System.DateTime(2013, 11, 28), engine.date.date.Date);

		// Halley found by its name (its result cell one that the search's pool kept, named PoolItem) and picked selects it
		Search("halley");
		Program.Click(engine.ui.search.searchInput.items[0].gameObject);
		PlayerLoop.Frames(30);
		Click(Screens + "sceneView/controls/selPanel/button", 30);
		// For a comet, the selection panel button leads to the dates screen, which lists the name
		// and its perihelion dates.
		Assert.Same(engine.ui.bodyDates, engine.ui.screen);
		string dates = Program.Print(Program.Find(Screens + "bodyDates"));
		Assert.Contains("Halley's Comet", dates);
		Assert.Contains("9 february 1986", dates);
		Assert.Contains("29 may 2061", dates);

		Click(Screens + "bodyDates/buttonsList/Button_PerihelionLast", 30);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		// Choosing a date pauses playback, so the date stays on the chosen day.
		Assert.Equal(Date.PlayType.Pause, engine.date.playType);
		Assert.Equal(new System.DateTime(1986, 2, 9), engine.date.date.Date);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void AStarPickedFromTheSearchIsSelectedAndMarkedAmongTheStars()
	{
		SSS3Engine engine = StartPastLogin();
		Search("Sirius");
		// the star first, with its type; picked, it is selected and its name shows on the scene view
		Assert.Contains("[Sirius | Main sequence star]", Program.Print(Program.Find(Screens + "search/searchInput/SearchCell(Clone)")));
		Click(Screens + "search/searchInput/SearchCell(Clone)", 100);
		// A star is not an element with its own id, so the selected name is read from the stars
		// group's data through the selection's group key.
		Assert.Equal("Sirius", engine.view.elementsAll.starsGroup.stars.data.GetStarNameCombined(engine.view.pointerEvents.GetElementSel().GetElementGroupKey(), true));
		Assert.Contains("Sirius", Program.Print(Program.Find(Screens + "sceneView")));
		// its selection box is drawn in the stars' view group, not in one of its own beyond them
		Assert.Same(engine.view.elementsAll.starsGroup.viewGroup, engine.view.addons.selectionBox.elementSel.viewGroup);
		// The log must not report too many layers, which fits the selection box staying in the
		// stars' own view group.
		Assert.DoesNotContain("Too Many Layers", log.ToString());
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheSearchListsStarsConstellationsAndDeepSpaceObjectsAndItsPanelsLeadToAPlanetsMoons()
	{
		SSS3Engine engine = StartPastLogin();
		string input = Search("Andromeda");
		string found = Program.Print(Program.Find(input));
		// A single query returns both a constellation and a Messier object, each labelled with its
		// kind.
		Assert.Contains("Andromeda | constellation", found);
		Assert.Contains("Andromeda Galaxy | Messier object", found);
		// the constellation picked (as near as the galaxy): the selected constellation, the view turned to its centre, its name shown highlighted
		ClickSearchCell(input, "Andromeda | constellation");
		PlayerLoop.Frames(120);
		DrariFen.Stars.StarsGroup stars = engine.view.elementsAll.starsGroup;
		// The constellation's index is found by its current name. If no constellation matched, it
		// would be -1 and the selection check would fail.
		int id = System.Array.FindIndex(stars.constellations.data.constellations, c => c.GetCurrentName() == "Andromeda");
		Assert.Equal(id, stars.constellations.constellationIDSel);
		MSpace andromeda = new MSpace();
		engine.view.target.FindViewPositionOfConstellation(stars, id, ref andromeda);
		// The constellation's view position, negated, has to lie within one degree of
		// Vector3.forward once the 120 frames of turning are over.
		Assert.True(Vector3.Angle(-andromeda.vector, Vector3.forward) < 1f);
		var topic = engine.view.addons.screenTopics.constellationTopics.items.Find(t => t.id == id);
		Assert.True(topic.gameObject.activeInHierarchy);
		// The topic label for the selected constellation is active and drawn in white.
		Assert.Equal(Color.white, topic.text.color);
		// An empty query clears the matches, so the search shows its panels again.
		Search("");

		// the panels: planets, Jupiter (its moons' panel opens), Io, which the view then looks at
		string panel = Screens + "search/searchPanels/SearchPanel/enhancedScroller/Container/";
		Click(panel + "planets", 30);
		Click(panel + "Jupiter", 30);
		// Choosing Jupiter opens its moons' panel, which lists Io, Europa, Ganymede and Callisto
		// after the planet.
		Assert.Contains("Jupiter | moons | Io | Europa | Ganymede | Callisto", Program.Print(Program.Find(Screens + "search/searchPanels")));
		Click(panel + "Io", 200);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Assert.Equal("io", engine.view.pointerEvents.GetElementSel().GetElement().id);
		// Io is selected, and Jupiter's model is projected within two units of screen point (640,
		// 360), measured with Vector2Comparer.
		Assert.Equal(new Vector2(640f, 360f), Program.ScreenPoint(Program.Find("Engine/Elements/jupiter/Model")), new Vector2Comparer(2f));
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	/// <summary>
	/// Compares two vectors as equal when they lie within a set distance of each other, and
	/// Assert.Equal uses its Equals.
	/// </summary>
	class Vector2Comparer : IEqualityComparer<Vector2>
	{
		readonly float tolerance;
		public Vector2Comparer(float tolerance) { this.tolerance = tolerance; }
		public bool Equals(Vector2 a, Vector2 b) { return (a - b).magnitude <= tolerance; }
		/// <summary>
		/// A constant hash stays consistent with tolerant equality, because any two vectors within
		/// the tolerance must hash alike. A hash built from the coordinates could split them.
		/// </summary>
		public int GetHashCode(Vector2 v) { return 0; }
	}

	[Fact]
	public void APlanetsMenuShowsItsTableInTheChosenUnitsAndItsTexts()
	{
		StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(Screens + "options/buttonSystemSettings");
		// Miles and Fahrenheit are set before the planet is opened, so the table's values come out
		// in those units.
		Click(Screens + "options/contentSystemSettings/buttonMetricMi");
		Click(Screens + "options/contentSystemSettings/buttonMetricDegF");
		Click(Screens + "options/buttonOK", 30);
		Search("Earth");
		Click(Screens + "search/searchInput/SearchCell(Clone)", 60);
		Click(Screens + "sceneView/controls/selPanel/button", 60);
		string menu = Screens + "sceneView/planetMenu/";
		Assert.Contains("texts=[Earth | planet]", Program.Print(Program.Find(menu)));
		Click(menu + "contentPlanetMenu/buttonEncyclopedia", 30);
		string texts = Program.Print(Program.Find(menu));
		// Values use a space as the thousands separator, as in "7 926 mi".
		Assert.Contains("equatorial diameter | 7 926 mi", texts);
		Assert.Contains("mean surface temperature | 59°F", texts);
		Assert.Contains("Did you know?", texts);
		// The title button leads from the encyclopedia back to the menu's head, which shows the
		// name and kind again.
		Click(menu + "titlePlanet/button", 30);
		Assert.Contains("texts=[Earth | planet]", Program.Print(Program.Find(menu)));
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheMainMenusContentsSwitchAndItsLinksOpen()
	{
		StartPastLogin();
		Click(Screens + "sceneView/trButtons/buttonMainMenu", 30);
		string menu = Screens + "mainMenu/";
		// The menu opens on its news content. The update button is hidden because the app's
		// version is current.
		Assert.True(Program.Find(menu + "contentNews").activeSelf);
		Assert.False(Program.Find(menu + "menuButtonUpdate").activeSelf);
		Click(menu + "menuButtonCredits", 20);
		Assert.True(Program.Find(menu + "contentCredits").activeSelf);
		Assert.False(Program.Find(menu + "contentNews").activeSelf);
		Click(menu + "contentCredits/buttonCelestrak");
		// Link buttons log "open url:" with their target, so the log shows which link was opened.
		Assert.Contains("open url: https://celestrak.com/NORAD/elements/", log.ToString());
		Click(menu + "menuButtonMotivation", 20);
		Assert.True(Program.Find(menu + "contentMotivation").activeSelf);
		Click(menu + "menuButtonEmain");
		Assert.Contains("open url: mailto:", log.ToString());
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	// the exit popup's exit ends the program: the player says so and reads no command after it
	[Fact]
	public void TheExitPopupsExitEndsTheProgram()
	{
		Sss3Scene.Start();
		System.IO.StringWriter output = new System.IO.StringWriter();
		// The script steps past the intro, presses Escape for the exit popup and confirms it. It
		// ends with a print command.
		Program.Run(new System.IO.StringReader("frames 150\nclick " + Screens + "intro/backgroundCloser\nkey Escape\nframes 20\nclick "
			+ Screens + "popup/contentExitApp/buttonYes\nprint " + Screens + "popup\n"), output);
		// The trimmed output is "quit" and nothing else, so the print that follows the exit
		// produced no output.
		Assert.Equal("quit", output.ToString().Trim());
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheLoginsPopupsExitPromptAndActivationCodeWhichTheServerRefuses()
	{
		Sss3Scene.Start();
		PlayerLoop.Frames(150);
		Click(Screens + "intro/backgroundCloser");
		SSS3Engine engine = (SSS3Engine)Sss3Scene.Current.engine;
		// Escape on the login opens the exit popup. Cancel returns to the login, because no trial
		// has started yet.
		Input.SetKeyDown(KeyCode.Escape);
		PlayerLoop.Frames(20);
		Assert.Same(engine.ui.popup, engine.ui.screen);
		Assert.True(Program.Find(Screens + "popup/contentExitApp").activeSelf);
		Click(Screens + "popup/contentExitApp/buttonCancel", 20);
		Assert.Same(engine.ui.desktopLogin, engine.ui.screen);

		Click(Screens + "desktopLogin/contentFirstSelect/buttonUnlock");
		Click(Screens + "desktopLogin/contentLoginTable/buttonActivationCode", 20);
		string code = Screens + "popup/contentActivationCode/";
		Assert.True(Program.Find(code + "subcontentInput").activeSelf);
		Program.Type(Program.Find(code + "subcontentInput_fieldCode"), "ABCD-1234");
		Click(code + "subcontentInput_buttonSubmit", 20);
		// Submitting the code shows the connection error result, and the app stays locked.
		Assert.True(Program.Find(code + "subcontentResultConnectionError").activeSelf);
		Assert.False(Singleton<UnlockDesktop>.Instance.status.unlocked);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void AnOlderAppShowsTheVersionUpdateScreenWhoseDownloadOpensTheServedLink()
	{
		string version = Application.version;
		SSS3Engine engine;
		try
		{
			// the served version (desktop/version.json) is 1.0: an older build's is lower
			Application.version = "0.9";
			// Start runs inside the try, so the version is restored before any assertion can fail
			// and leave it changed for later tests.
			engine = StartSss3PastLogin();
		}
		finally { Application.version = version; }
		// The older version lands on the version update screen instead of the scene view. That
		// screen shows the served version and its text.
		Assert.Same(engine.ui.desktopVersionUpdate, engine.ui.screen);
		string screen = Program.Print(Program.Find(Screens + "desktopVersionUpdate"));
		Assert.Contains("v1.0", screen);
		Assert.Contains("The current desktop version.", screen);
		Click(Screens + "desktopVersionUpdate/buttonDownload");
		Assert.Contains("open url: https://www.skyviewer.example/download", log.ToString());
		// Later leads on to the scene view. The main menu then shows the update button, which is
		// hidden for a current version.
		Click(Screens + "desktopVersionUpdate/buttonLater", 30);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Click(Screens + "sceneView/trButtons/buttonMainMenu", 30);
		Assert.True(Program.Find(Screens + "mainMenu/menuButtonUpdate").activeSelf);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void AStarsEncyclopediaShowsItsTableAndAMessierObjectsPageItsPicture()
	{
		SSS3Engine engine = StartPastLogin();
		string menu = Screens + "sceneView/planetMenu/";
		Click(Screens + "sceneView/controls/leftPanel/buttonView", 30);
		Click(Screens + "viewSelectList/viewsList/buttonStarExplore", 30);
		// The star explore view needs 200 frames to reach Sirius before its encyclopedia can be
		// opened.
		Click(Screens + "viewSelectList/starList/enhancedScroller/Container/rowPrefab(Clone)/buttonsParent/ButtonStar_Sirius", 200);
		Click(menu + "contentPlanetMenu/buttonEncyclopedia", 30);
		// The star's table reads as one row of name, class, spectral type, size and mass relative
		// to the Sun, and temperature in both kelvin and Celsius.
		Assert.Contains("Sirius | Main sequence star | A1V | 1.71 x Sun | 2.06 x Sun | 9 410K (9 130°C)", Program.Print(Program.Find(menu + "contentStarEncyclopedia")));
		Click(menu + "buttonClose", 60);

		Click(Screens + "sceneView/controls/leftPanel/buttonView", 30);
		Click(Screens + "viewSelectList/viewsList/buttonMessier", 30);
		Click(Screens + "viewSelectList/messierList/enhancedScroller/Container/rowPrefab(Clone)/buttonsParent/ButtonMessier_1", 60);
		// Choosing a Messier object puts the planet menu into its Messier content, and that
		// content's image has a sprite loaded.
		Assert.Equal(DrariFen.SSS3.UI.Screens.Components.SceneView.PlanetMenu.ContentType.Messier, engine.ui.sceneView.planetMenu.contentType);
		Assert.NotNull(Program.Find(menu + "contentMessier/image").GetComponent<UnityEngine.UI.Image>().sprite);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	// the system settings' sliders each in a row of its own, reached by the pointer: the stars count dragged down, the UI size up,
	// the texture quality to its middle (medium, which needs no purchase)
	[Fact]
	public void TheSystemSettingsSlidersAreEachDraggedByThePointer()
	{
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(Screens + "options/buttonSystemSettings");
		string page = Screens + "options/contentSystemSettings/";
		// Screen points are read before any drag, and each drag then starts from the slider's own
		// point or a set offset from it.
		Vector2 stars = Program.ScreenPoint(Program.Find(page + "starsCountSlider"));
		Vector2 size = Program.ScreenPoint(Program.Find(page + "uiSizeSlider"));
		Vector2 maps = Program.ScreenPoint(Program.Find(page + "planetMapsSlider"));
		// Dragging from 130 units to the right back to the map slider's point sets its middle
		// value, which reads as medium quality.
		Program.Drag(maps + new Vector2(130f, 0f), maps);
		PlayerLoop.Frames(5);
		Assert.Equal(TextureQuality.Type.Mid, com.kleberswf.lib.core.Singleton<TextureQuality>.Instance.type.v);
		Assert.Contains("Medium", Program.Print(Program.Find(page + "planetMapsSlider")));
		// The stars slider is dragged leftward from right of its point to left of it, which lowers
		// the stars count below the value asserted.
		Program.Drag(stars + new Vector2(130f, 0f), stars - new Vector2(100f, 0f));
		PlayerLoop.Frames(5);
		Assert.True(engine.options.GetStarsCount() < 5048);
		// Dragging the UI size slider to the right raises the manual UI scale above the asserted
		// value.
		Program.Drag(size, size + new Vector2(130f, 0f));
		PlayerLoop.Frames(5);
		Assert.True(engine.ui.GetManualUIScale() > 1.2f);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheViewSelectListLeadsToAPlanetsSystemAPlanetsOrbitAndTheNightSky()
	{
		SSS3Engine engine = StartPastLogin();
		string list = Screens + "viewSelectList/";
		Click(Screens + "sceneView/controls/leftPanel/buttonView", 30);
		Click(list + "viewsList/buttonPlanetSystem", 30);
		// The planet system list shows six planets. Cell Row1 Col0 focuses Saturn, as the
		// assertion that follows shows.
		Assert.Contains("texts=[Earth | Mars | Jupiter | Saturn | Uranus | Neptune]", Program.Print(Program.Find(list + "planetsList")));
		Click(list + "planetsList/Cell_Row1_Col0/Button/buttonMain", 200);
		Assert.Equal("saturn", engine.view.target.focus.GetID());
		// the planet's menu opens over the controls; its close button gives them back, and the system shows its moons by name
		Assert.Contains("texts=[Saturn | planet]", Program.Print(Program.Find(Screens + "sceneView/planetMenu")));
		// Closing the planet menu gives the controls back. Titan's topic and model are then shown
		// in Saturn's system.
		Click(Screens + "sceneView/planetMenu/buttonClose", 60);
		Assert.Contains("Titan", Program.Print(Program.Find("Engine/View/Addons/ScreenTopics")));
		Assert.True(Program.Find("Engine/Elements/titan/Model").activeInHierarchy);

		Click(Screens + "sceneView/controls/leftPanel/buttonView", 30);
		Click(list + "viewsList/buttonPlanetExplore", 30);
		Click(list + "planetsList/Cell_Row2_Col0/Button/buttonMain", 200);
		// The planet explore list moves into the orbit preset, focused on Jupiter.
		Assert.Equal(ViewPresets.Type.PlanetOrbit, engine.viewPresets.current);
		Assert.Equal("jupiter", engine.view.target.focus.GetID());
		Click(Screens + "sceneView/planetMenu/buttonClose", 60);

		Click(Screens + "sceneView/controls/leftPanel/buttonView", 30);
		Click(list + "viewsList/buttonNightsky", 200);
		Assert.Equal(ViewPresets.Type.Nightsky, engine.viewPresets.current);
		// The night sky preset shows the time panel's geo button.
		Assert.True(Program.Find(Screens + "sceneView/controls/timePanel/buttonGeo").activeSelf);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}
}
