using DrariFen;
using DrariFen.VR;
using Player;
using UnityEngine;
using Xunit;

// The VR editions (VR and VROrbiter) through their start (VrScene.Start): no headset, so the non-VR mode.
public class VrTests : SceneTest
{
	/// <summary>
	/// Every path below is relative to the canvas offset under the VR UI root.
	/// </summary>
	const string UI = VrScene.UIPath + "/CanvasOffset/";

	[Fact]
	public void StartsInNonVRModeAndTheUserChoosesTheView()
	{
		VREngine engine = Start(ProjectSwitcher.Project.VROrbiter, out SolarSystemScene scene);
		// VREngine runs, the other two engines of the switcher do not; the select mode screen asks for the mode
		Assert.Same(engine, Engine.Instance);
		Assert.True(engine.isActiveAndEnabled);
		Assert.False(Program.Find("SSS3Engine").GetComponent<Engine>().isActiveAndEnabled);
		Assert.False(Program.Find("ProxyProjectEngine").GetComponent<Engine>().isActiveAndEnabled);
		// With no headset, XR stays off in every test here.
		Assert.False(UnityEngine.XR.XRSettings.enabled);
		Assert.Same(engine.ui.screenSelectMode, engine.ui.screen);
		Element earth = SolarSystemScene.Find(scene, "earth");
		// Before a mode is chosen, the view is focused on the Earth.
		Assert.True(scene.view.target.focus.Equals(earth));

		// non-VR mode: VROrbiter opens at the solar system view point: the view leaves the Earth for the Sun's system, seen from a few AU
		Program.Click(Program.Find(UI + "SelectMode/buttonNonVRMode"));
		// These frames let the move to the solar system point finish before the view is checked.
		PlayerLoop.Frames(300);
		Assert.False(UnityEngine.XR.XRSettings.enabled);
		Element focus = scene.view.target.focus.GetElementOrCreatedGroupKeyElement();
		// The focus may resolve to the stars group itself or to a member of that group.
		Assert.True(focus == scene.stars || focus.keyElementGroup == scene.stars); // the stars group or its Sun
		// GetSize(11) divided by MDist.AuToM11 gives the distance in AU. For example, 3 AU falls
		// inside the 2.5 to 6 range.
		Assert.InRange(scene.view.target.position.GetSize(11) / MDist.AuToM11, 2.5f, 6f);
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);

		// the view select screen: the ISS is locked (no purchase), the night sky opens on the Earth's ground
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonSwitchView"));
		Assert.Same(engine.ui.screenViewSelect, engine.ui.screen);
		Program.Click(Program.Find(UI + "ViewSelect/buttonISS"));
		PlayerLoop.Frames(120);
		// The point type staying SolarSystem is what shows that the locked ISS button did nothing.
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		Program.Click(Program.Find(UI + "ViewSelect/buttonNightSky"));
		PlayerLoop.Frames(120);
		Assert.Equal(VRPoints.VRPointType.Nightsky, engine.points.pointType);
		Assert.Same(engine.points.terrainEarth, scene.view.target.focus.GetElement());
		// At scale 0 the size is the height above the ground; a later test expects 1.7 to three
		// places.
		Assert.InRange(scene.view.target.position.GetSize(0), 1.6f, 1.8f);
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);
	}

	// the player's own commands (click X Y is a tap on the screen: the mouse button down for a frame there, then up)
	static void Player(string commands)
	{
		// The player's output is dropped; only its effects on the scene are checked.
		Program.Run(new System.IO.StringReader(commands), System.IO.TextWriter.Null);
	}

	// what the log shows while the object at the path is clicked
	string ClickLogged(string path)
	{
		Program.Click(Program.Find(path));
		return log.ToString();
	}

	// the start, up to the select mode screen
	static VREngine Start(ProjectSwitcher.Project project, out SolarSystemScene scene)
	{
		// 60 frames bring the start to the select mode screen, which every test here begins from.
		scene = VrScene.Start(project);
		PlayerLoop.Frames(60);
		return (VREngine)scene.engine;
	}

	static VREngine StartNonVR(ProjectSwitcher.Project project, out SolarSystemScene scene)
	{
		VREngine engine = Start(project, out scene);
		// 300 frames let the non-VR start reach its view point, as in the first test.
		Program.Click(Program.Find(UI + "SelectMode/buttonNonVRMode"));
		PlayerLoop.Frames(300);
		return engine;
	}

	[Fact]
	public void TheIntroPlaysItsStepsAndATapEndsIt()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VR, out SolarSystemScene scene);
		// the first step circles the solar system, closing in from 5 AU; after its 9 s the Earth's orbit, on 2018 June 22
		Assert.True(engine.intro.isActiveAndEnabled);
		// Early in the intro the view is still closing in, so it is between 4 and 4.9 AU.
		Assert.InRange(scene.view.target.position.GetSize(11) / MDist.AuToM11, 4f, 4.9f);
		PlayerLoop.Frames(420);
		Assert.Equal("earth", scene.view.target.focus.GetElement().id);
		Assert.Equal(new System.DateTime(2018, 6, 22), engine.date.date.Date);

		// a tap ends it: the pending view point (the solar system) starts, with the help first
		Player("click 640 360\nframes 300\n");
		Assert.False(engine.intro.isActiveAndEnabled);
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		Assert.Same(engine.ui.screenHelpNonVR, engine.ui.screen);
		// A precision of 2 decimals means 3 AU within 0.005 AU.
		Assert.Equal(3f, scene.view.target.position.GetSize(11) / MDist.AuToM11, 2);
		Assert.Equal(Date.PlayType.Actual, engine.date.playType);
	}

	[Fact]
	public void SelectModeVRGoesThroughTheInteractModeAndItsHelpToTheVRNotAvailablePopup()
	{
		VREngine engine = Start(ProjectSwitcher.Project.VR, out _);
		Program.Click(Program.Find(UI + "SelectMode/buttonVRMode"));
		Assert.Same(engine.ui.screenChooseVRInteractMode, engine.ui.screen);
		Program.Click(Program.Find(UI + "ChooseVRInteractMode/buttonVRInteractClick"));
		Assert.Same(engine.ui.screenHelpVRClick, engine.ui.screen);
		// its close starts VR mode: no headset, so the popup says so and its button leads back to the select mode
		Program.Click(Program.Find(UI + "HelpVRClick/buttonClose"));
		// Closing the help starts VR mode, which without a headset goes to the popup, not to a VR
		// screen.
		Assert.Same(engine.ui.screenPopup, engine.ui.screen);
		Assert.True(Program.Find(UI + "Popup/contentVRModeNotAvailable").activeInHierarchy);
		Assert.False(UnityEngine.XR.XRSettings.enabled);
		Program.Click(Program.Find(UI + "Popup/contentVRModeNotAvailable/buttonConfirm"));
		Assert.Same(engine.ui.screenSelectMode, engine.ui.screen);
	}

	[Fact]
	public void EachViewPointPlacesTheViewerWithItsDateAndWhatItShows()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VROrbiter, out SolarSystemScene scene);
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonSwitchView"));
		// Curiosity and Apollo 11 are locked while unpaid
		foreach (string locked in new[] { "buttonCuriosityRover", "buttonApollo11" })
		{
			// The Locked child being shown is the sign that the view point is unpaid; clicking it
			// must leave the point type unchanged.
			Assert.True(Program.Find(UI + "ViewSelect/" + locked + "/Locked").activeInHierarchy);
			Program.Click(Program.Find(UI + "ViewSelect/" + locked));
			PlayerLoop.Frames(60);
			Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		}
		// the night sky: on the Earth's ground at eye height, now, the constellations drawn, no path lines
		Program.Click(Program.Find(UI + "ViewSelect/buttonNightSky"));
		PlayerLoop.Frames(120);
		Assert.Same(engine.points.terrainEarth, scene.view.target.focus.GetElement());
		Assert.True(engine.points.terrainEarth.enableElement);
		// A precision of 3 decimals means eye height 1.7 within 0.0005.
		Assert.Equal(1.7f, scene.view.target.position.GetSize(0), 3);
		Assert.Equal(Date.PlayType.Actual, engine.date.playType);
		// The date is set to the current UTC time, with 5 minutes either way allowed for the run.
		Assert.InRange((engine.date.date - System.DateTime.UtcNow).TotalMinutes, -5, 5);
		Assert.True(scene.stars.constellations.enableAsterismLines);
		Assert.True(scene.view.addons.screenTopics.constellationTopics.isActiveAndEnabled);
		Assert.False(scene.view.addons.schematizer.isActiveAndEnabled);
		// The night sky turns the path lines off; the solar system point turns them back on.
		Assert.False(SolarSystemScene.Find(scene, "mars").GetComponent<Body>().enablePathLine);

		// the solar system: 3 AU from the Sun, now, the path lines and schematic sizes and belts, no ground
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonSwitchView"));
		Program.Click(Program.Find(UI + "ViewSelect/buttonSolarSystem"));
		PlayerLoop.Frames(120);
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		Assert.Equal(3f, scene.view.target.position.GetSize(11) / MDist.AuToM11, 2);
		Assert.Equal(Date.PlayType.Actual, engine.date.playType);
		Assert.False(engine.points.terrainEarth.enableElement);
		Assert.False(scene.stars.constellations.enableAsterismLines);
		Assert.True(SolarSystemScene.Find(scene, "mars").GetComponent<Body>().enablePathLine);
		Assert.True(scene.view.addons.schematizer.isActiveAndEnabled);
		Assert.True(scene.view.addons.schematizer.enableAsteroidBelt);
	}

	[Fact]
	public void TheHelpAboutControlsAndViewSelectOpenAndTheirButtonsAct()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VR, out SolarSystemScene scene);
		Player("click 640 360\nframes 300\n");
		Assert.Same(engine.ui.screenHelpNonVR, engine.ui.screen);
		Program.Click(Program.Find(UI + "HelpNonVR/buttonClose"));
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);
		// the logo opens about, whose homepage button opens the homepage; a background click goes back
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonLogo"));
		Assert.Same(engine.ui.screenAbout, engine.ui.screen);
		Assert.Contains("open url: " + VREngine.Link_SSS_Homepage, ClickLogged(UI + "About/contentPrileVioVR/buttonSolarHomepage"));
		Program.Click(Program.Find(UI + "Background"));
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);
		// the device orientation is asked for: none here, its popup's own button leads back
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonOrientationAuto"));
		Assert.True(Program.Find(UI + "Popup/contentDeviceOrientationNotAvailable").activeInHierarchy);
		Program.Click(Program.Find(UI + "Popup/contentDeviceOrientationNotAvailable/buttonConfirm"));
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonSwitchView"));
		Assert.Same(engine.ui.screenViewSelect, engine.ui.screen);
		Program.Click(Program.Find(UI + "Background"));
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonBack"));
		Assert.Same(engine.ui.screenSelectMode, engine.ui.screen);
	}

	[Fact]
	public void AtTheSolarSystemPointTheMoveButtonHeldMovesTheViewerOnTowardsTheSun()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VR, out SolarSystemScene scene);
		Player("click 640 360\nframes 300\n");
		Program.Click(Program.Find(UI + "HelpNonVR/buttonClose"));
		// the step is worked out in the view group of the focus, the Sun's: the stars group is not in the view (the skybox is)
		float before = scene.view.target.position.GetSize(11);
		Program.Hold(Program.Find(UI + "ControlsNonVR/buttonMove"), 60);
		// 60 frames of holding must bring the viewer closer, but by less than 1%. From 3 AU, for
		// example, it must end between 2.97 and 2.99997 AU.
		Assert.InRange(scene.view.target.position.GetSize(11), before * 0.99f, before * 0.99999f);
	}

	[Fact]
	public void VROrbitersAboutHasItsOwnButtons()
	{
		VREngine engine = Start(ProjectSwitcher.Project.VROrbiter, out _);
		Program.Click(Program.Find(UI + "SelectMode/buttonAboutApp_BeforeUpgrade"));
		Assert.Same(engine.ui.screenAbout, engine.ui.screen);
		// VROrbiter's about shows its own content, and the VR edition's content stays hidden.
		Assert.False(Program.Find(UI + "About/contentPrileVioVR").activeInHierarchy);
		Assert.Contains("open url: " + VREngine.Link_SSS_Homepage, ClickLogged(UI + "About/contentPlanetOrbiterVR/buttonSolarHomepage"));
	}

	[Fact]
	public void EscapeOpensTheExitPopup()
	{
		VREngine engine = Start(ProjectSwitcher.Project.VR, out _);
		// Escape on the select mode screen opens the exit popup; its cancel button returns to that
		// screen.
		Player("key Escape\n");
		Assert.Same(engine.ui.screenPopup, engine.ui.screen);
		Assert.True(Program.Find(UI + "Popup/contentExitApp").activeInHierarchy);
		Program.Click(Program.Find(UI + "Popup/contentExitApp/buttonCancel"));
		Assert.Same(engine.ui.screenSelectMode, engine.ui.screen);
	}

	[Fact]
	public void InGazeModeThePointerHeldOverAButtonSelectsItAfterItsTime()
	{
		VREngine engine = Start(ProjectSwitcher.Project.VR, out _);
		Program.Click(Program.Find(UI + "SelectMode/buttonVRMode"));
		// Choosing gaze sets VRUIButton.interactType, which is a static.
		Program.Click(Program.Find(UI + "ChooseVRInteractMode/buttonVRInteractGaze"));
		Program.Click(Program.Find(UI + "HelpVRGaze/buttonClose"));
		Vector2 confirm = Program.ScreenPoint(Program.Find(UI + "Popup/contentVRModeNotAvailable/buttonConfirm"));
		// The pointer rests away from any button first, so the gaze time starts only when it
		// reaches the confirm button. The 50 frames that follow are not enough for the gaze to
		// select it.
		Player("pointer 5 5\nframes 60\npointer " + confirm.x + " " + confirm.y + "\nframes 50\n");
		Assert.Same(engine.ui.screenPopup, engine.ui.screen);
		Player("frames 20\n"); // past its second (VRUIButton.InteractGazeTimeTrigger) the gaze clicks it
		Assert.Same(engine.ui.screenSelectMode, engine.ui.screen);
		DrariFen.VR.UI.VRUIButton.interactType = DrariFen.VR.UI.VRUIButton.InteractType.Click; // a static the next test would find
	}
}
