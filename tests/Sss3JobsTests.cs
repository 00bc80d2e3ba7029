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
	readonly List<string> exceptions = new List<string>();

	public Sss3JobsTests()
	{
		Application.logMessageReceived += (condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); };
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
		Assert.DoesNotContain("texts=[0%]", Program.Print(Program.Find("PreloaderCanvas")));
		PlayerLoop.Frames(60);
		Assert.Null(GameObject.Find("PreloaderCanvas"));
		Assert.Same(Sss3Scene.Current.engine, Engine.Instance);
		Assert.True(Sss3Scene.Current.engine.isActiveAndEnabled);
		Assert.Empty(exceptions);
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
		Assert.Empty(exceptions);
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
}
