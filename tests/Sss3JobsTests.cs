using System.Collections.Generic;
using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.SSS3;
using Player;
using UnityEngine;
using Xunit;
using SphereGridLines = DrariFen.ViewAddons.SphereGrid.SphereGridLines;

// The SSS3 edition's jobs (issue 8), each from the start (Sss3Scene.Start: the preloader, then the engine's scene) with
// the player's commands, past the intro and the login's trial; no exception may be logged on the way.
public class Sss3JobsTests : SceneTest
{
	const string Screens = Sss3Scene.ScreensPath;
	readonly System.IO.StringWriter log = new System.IO.StringWriter();

	public Sss3JobsTests()
	{
		Debug.Writer = log;
	}

	// the start, the intro closed by its closer, the app's own trial started from the login: the scene view
	SSS3Engine StartPastLogin()
	{
		Sss3Scene.Start();
		PlayerLoop.Frames(150);
		Program.Click(Program.Find(Screens + "intro/backgroundCloser"));
		PlayerLoop.Frames(10);
		Program.Click(Program.Find(Screens + "desktopLogin/contentFirstSelect/buttonTryIt"));
		Program.Click(Program.Find(Screens + "desktopLogin/contentTryStart/buttonTryIt"));
		PlayerLoop.Frames(30);
		SSS3Engine engine = (SSS3Engine)Sss3Scene.Current.engine;
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Assert.False(Program.Find(Screens + "loading").activeSelf);
		return engine;
	}

	void Click(string path, int frames = 10)
	{
		Program.Click(Program.Find(path));
		PlayerLoop.Frames(frames);
	}

	[Fact]
	public void ThePreloaderAdvancesItsBarAndPlanetThenLoadsTheEngineScene()
	{
		Sss3Scene.Start();
		PlayerLoop.Frames(2);
		Assert.Null(Sss3Scene.Current);
		Assert.Contains("0%", Program.Print(Program.Find("PreloaderCanvas")));
		Assert.NotEqual(DesktopVersionCheck.Status.None, Singleton<DesktopVersionCheck>.Instance.status);

		// the planet grows in while the bar advances; then the engine's scene replaces the preloader's
		PlayerLoop.Frames(40);
		Assert.True(Program.Find("Cameras/CameraScene").activeSelf);
		Assert.NotNull(Program.Find("Cameras/CameraScene/PreloaderPlanet/Side0").GetComponent<Renderer>().sharedMaterial.mainTexture);
		Assert.DoesNotContain("texts=[0%]", Program.Print(Program.Find("PreloaderCanvas")));
		PlayerLoop.Frames(60);
		Assert.Null(GameObject.Find("PreloaderCanvas"));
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
		Assert.True(Program.Find("Engine/Elements/mars").activeSelf);
		Click(view + "buttonPlanetsHide");
		Click(view + "buttonEquatorialGrid");
		Click(view + "schematicSizesButtonRealistic", 60);
		Assert.False(Program.Find("Engine/Elements/mars").activeSelf);
		Assert.Equal(SphereGridLines.Type.FullSphereGrid, engine.view.addons.sphereGrid.gridElement.linesEquatorial.type);
		Assert.Equal(0f, engine.view.addons.schematizer.schematizeSizes);

		Click(view + "buttonSave");
		Assert.Contains("showPlanets=False", PlayerPrefs.GetString("SavedOptions"));

		// a lower quality restarts the scene through the preloader; the options come back, the intro is skipped
		Click(Screens + "options/buttonSystemSettings");
		Click(Screens + "options/contentSystemSettings/buttonQualityFast", 80);
		Assert.NotNull(Program.Find("PreloaderCanvas"));
		PlayerLoop.Frames(150);
		engine = (SSS3Engine)Sss3Scene.Current.engine;
		Assert.Same(engine, Engine.Instance);
		Assert.Equal(0, engine.GetCurrentQuality());
		Assert.False(engine.intro.isActiveAndEnabled);
		Assert.False(Program.Find("Engine/Elements/mars").activeSelf);
		Assert.Equal(SphereGridLines.Type.FullSphereGrid, engine.view.addons.sphereGrid.gridElement.linesEquatorial.type);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void ASavedOptionThatFailsToParseKeepsItsDefault()
	{
		PlayerPrefs.SetString("SavedOptions", "showPlanets=perhaps|showComets=True");
		SSS3Engine engine = StartPastLogin();
		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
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
		System.DateTime start = engine.date.dateLocal;
		string screen = Screens + "dateTime/";
		Click(screen + "yearsList/CellYear" + (start.Year - 1));
		Click(screen + "valueArrows/arrowHour/buttonRight");
		Click(screen + "valueArrows/arrowMonth/buttonLeft");
		Click(screen + "calendar/CellDay15");
		System.DateTime entered = engine.date.dateLocal;
		Assert.Equal(Date.PlayType.Pause, engine.date.playType);
		Assert.Equal(start.AddYears(-1).AddHours(1).AddMonths(-1).Year, entered.Year);
		Assert.Equal(start.AddYears(-1).AddHours(1).AddMonths(-1).Month, entered.Month);
		Assert.Equal(15, entered.Day);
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
		Assert.Equal(49.2505f, engine.geo.lat, 3);
		Assert.Equal(-123.1119f, engine.geo.lon, 3);

		// no location service here: the find ends in its error, which the button shows for a while, then it offers a find again
		Program.Click(Program.Find(Screens + "geo/buttonFindMyPlace"));
		Assert.Equal(GeoFind.Status.Error, Singleton<GeoFind>.Instance.status);
		Assert.True(Program.Find(Screens + "geo/buttonFindMyPlace/T_Error").activeSelf);
		Assert.False(Program.Find(Screens + "geo/buttonFindMyPlace/T_Found").activeSelf);
		PlayerLoop.Frames(70);
		Assert.True(Program.Find(Screens + "geo/buttonFindMyPlace/T_Find").activeSelf);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void TheAudioPlayerListsItsSongsPlaysPausesSkipsAndMutes()
	{
		StartPastLogin();
		AudioMusic music = Singleton<AudioManager>.Instance.music;
		Click(Screens + "sceneView/trButtons/buttonAudio", 60);
		string main = Screens + "audioPlayer/contentMain/";
		string first = music.song.titleSong;
		Assert.Contains(first, Program.Print(Program.Find(main + "rowSong")));
		Click(main + "rowButtons/buttonPlayNext", 60);
		Assert.NotEqual(first, music.song.titleSong);
		Assert.Contains(music.song.titleSong, Program.Print(Program.Find(main + "rowSong")));
		Click(main + "rowButtons/buttonPlayPrev", 60);
		Assert.Equal(first, music.song.titleSong);

		bool playing = music.isPlayingEnabled;
		Click(main + "rowButtons/buttonPlayPauseSwitch");
		Assert.NotEqual(playing, music.isPlayingEnabled);
		Assert.Equal(!music.isPlayingEnabled, Program.Find(main + "rowButtons/buttonPlayPauseSwitch/iconPlay").activeSelf);

		Click(main + "rowVolume/rowVolumeMusic/buttonMute");
		Assert.True(music.mute);
		Assert.Equal(0f, Program.Find(main + "rowVolume/rowVolumeMusic/volume").GetComponent<UnityEngine.UI.Slider>().value);

		Click(main + "rowPlaylist/buttonPlaylist", 30);
		string songs = Program.Print(Program.Find(Screens + "audioPlayer/contentSongs"));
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
		foreach (Resolution mode in Screen.resolutions) Assert.Contains(mode.width + " x " + mode.height, list);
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
		Click(Screens + "sceneView/controls/leftPanel/buttonFind", 30);
		string input = Screens + "search/searchInput/";
		Program.Type(Program.Find(input + "inputFieldCell/inputField"), "M");
		PlayerLoop.Frames(40);
		Assert.Empty(engine.ui.search.searchInput.items);
		Assert.True(Program.Find(input + "infoHolder").activeSelf);

		Program.Type(Program.Find(input + "inputFieldCell/inputField"), "Mars");
		PlayerLoop.Frames(40);
		Assert.Contains("mars", Program.Print(Program.Find(input + "SearchCell(Clone)")).ToLower());
		Click(input + "SearchCell(Clone)", 30);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Assert.Equal("mars", engine.view.pointerEvents.GetElementSel().GetElement().id);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void CometsShownInTheNearStarsViewAndTheEarthsTexturesLoadedFromItsBundle()
	{
		SSS3Engine engine = StartPastLogin();
		PlayerLoop.Frames(60);
		ModelPlanet earth = Program.Find("Engine/Elements/earth").GetComponent<Body>().modelPlanet;
		Assert.NotNull(earth.GetLoadQueue());
		Assert.NotNull(earth.GetLoadQueue().GetTex6("earth", BodyBundleLoader.Tex6.Type.Diffuse));

		Click(Screens + "sceneView/controls/leftPanel/buttonOptions");
		Click(Screens + "options/contentViewSettings/buttonCometsShow");
		Click(Screens + "options/buttonOK", 30);
		Click(Screens + "sceneView/controls/leftPanel/buttonView", 30);
		Click(Screens + "viewSelectList/viewsList/buttonNearStars", 300);
		Assert.Equal(ViewPresets.Type.NearStars, engine.viewPresets.current);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}
}
