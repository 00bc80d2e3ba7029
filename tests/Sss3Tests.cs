using com.kleberswf.lib.core;
using DrariFen;
using DrariFen.SSS3;
using Player;
using UnityEngine;
using Xunit;

// The SSS3 edition through its start (Sss3Scene.Start): SSS3Engine active, the intro, the licence prompt, the main menu.
public class Sss3Tests : SceneTest
{
	/// <summary>
	/// Every path below is relative to the SSS3 screens root.
	/// </summary>
	const string Screens = Sss3Scene.ScreensPath;

	[Fact]
	public void StartsWithTheIntroAndTheMainMenuOpensFromItsButton()
	{
		Sss3Scene.Start();
		// The start needs these frames before the engine and its first screen are set.
		PlayerLoop.Frames(150);
		SolarSystemScene scene = Sss3Scene.Current;
		SSS3Engine engine = (SSS3Engine)scene.engine;
		// Only one of the switcher's three engines is enabled, and Engine.Instance must be that
		// one.
		Assert.Same(engine, Engine.Instance);
		Assert.True(engine.isActiveAndEnabled);
		Assert.False(Program.Find("VREngine").GetComponent<Engine>().isActiveAndEnabled);
		Assert.False(Program.Find("ProxyProjectEngine").GetComponent<Engine>().isActiveAndEnabled);
		// a first start has no saved options: the intro runs over the scene
		Assert.Same(engine.ui.intro, engine.ui.screen);
		Assert.True(engine.intro.isActiveAndEnabled);

		// a click on the intro ends it; the licence stays in force: the desktop login asks first
		Program.Click(Program.Find(Screens + "intro/backgroundCloser"));
		PlayerLoop.Frames(10);
		Assert.False(engine.intro.isActiveAndEnabled);
		// The licence check comes before any screen past the intro, so an unlocked status would
		// skip the login checked next.
		Assert.False(Singleton<UnlockDesktop>.Instance.status.unlocked);
		Assert.Same(engine.ui.desktopLogin, engine.ui.screen);
		Assert.True(Program.Find(Screens + "desktopLogin").activeInHierarchy);

		// the user tries it (the app's timed trial), back on the scene view
		Program.Click(Program.Find(Screens + "desktopLogin/contentFirstSelect/buttonTryIt"));
		Program.Click(Program.Find(Screens + "desktopLogin/contentTryStart/buttonTryIt"));
		PlayerLoop.Frames(30);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Assert.False(Program.Find(Screens + "mainMenu").activeInHierarchy);

		// the logo button opens the main menu (its version line shows) and closes the scene view; its close button goes back
		Program.Click(Program.Find(Screens + "sceneView/trButtons/buttonMainMenu"));
		PlayerLoop.Frames(30);
		Assert.Same(engine.ui.mainMenu, engine.ui.screen);
		Assert.True(Program.Find(Screens + "mainMenu").activeInHierarchy);
		Assert.False(Program.Find(Screens + "sceneView").activeInHierarchy);
		// The version line is "v " followed by Application.version.
		Assert.Contains("v " + Application.version, Program.Print(Program.Find(Screens + "mainMenu")));
		Program.Click(Program.Find(Screens + "mainMenu/buttonClose"));
		PlayerLoop.Frames(30);
		Assert.Same(engine.ui.sceneView, engine.ui.screen);
		Assert.False(Program.Find(Screens + "mainMenu").activeInHierarchy);
	}
}
