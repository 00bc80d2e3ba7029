using DrariFen;
using DrariFen.VR;
using Player;
using UnityEngine;
using Xunit;

// The VR editions (VR and VROrbiter) through their start (VrScene.Start): no headset, so the non-VR mode.
public class VrTests : SceneTest
{
	const string UI = VrScene.UIPath + "/CanvasOffset/";

	[Theory]
	[InlineData(ProjectSwitcher.Project.VR)]
	[InlineData(ProjectSwitcher.Project.VROrbiter)]
	public void StartsInNonVRModeAndTheUserChoosesTheView(ProjectSwitcher.Project project)
	{
		SolarSystemScene scene = VrScene.Start(project);
		VREngine engine = (VREngine)scene.engine;
		PlayerLoop.Frames(60);
		// VREngine runs, the other two engines of the switcher do not; the select mode screen asks for the mode
		Assert.Same(engine, Engine.Instance);
		Assert.True(engine.isActiveAndEnabled);
		Assert.False(Program.Find("SSS3Engine").GetComponent<Engine>().isActiveAndEnabled);
		Assert.False(Program.Find("ProxyProjectEngine").GetComponent<Engine>().isActiveAndEnabled);
		Assert.False(UnityEngine.XR.XRSettings.enabled);
		Assert.Same(engine.ui.screenSelectMode, engine.ui.screen);
		Element earth = SolarSystemScene.Find(scene, "earth");
		Assert.True(scene.view.target.focus.Equals(earth));

		// non-VR mode: VR opens with its intro over the solar system, VROrbiter at the solar system view point;
		// either way the view leaves the Earth for the Sun's system, seen from a few AU
		Program.Click(Program.Find(UI + "SelectMode/buttonNonVRMode"));
		PlayerLoop.Frames(300);
		Assert.False(UnityEngine.XR.XRSettings.enabled);
		Element focus = scene.view.target.focus.GetElementOrCreatedGroupKeyElement();
		Assert.True(focus == scene.stars || focus.keyElementGroup == scene.stars); // the stars group or its Sun
		Assert.InRange(scene.view.target.position.GetSize(11) / MDist.AuToM11, 2.5f, 6f);
		if (project == ProjectSwitcher.Project.VR)
		{
			Assert.True(engine.intro.isActiveAndEnabled);
			return;
		}
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);

		// the view select screen: the ISS is locked (no purchase), the night sky opens on the Earth's ground
		Program.Click(Program.Find(UI + "ControlsNonVR/buttonSwitchView"));
		Assert.Same(engine.ui.screenViewSelect, engine.ui.screen);
		Program.Click(Program.Find(UI + "ViewSelect/buttonISS"));
		PlayerLoop.Frames(120);
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		Program.Click(Program.Find(UI + "ViewSelect/buttonNightSky"));
		PlayerLoop.Frames(120);
		Assert.Equal(VRPoints.VRPointType.Nightsky, engine.points.pointType);
		Assert.Same(engine.points.terrainEarth, scene.view.target.focus.GetElement());
		Assert.InRange(scene.view.target.position.GetSize(0), 1.6f, 1.8f);
		Assert.Same(engine.ui.screenControlsNonVR, engine.ui.screen);
	}

	// the player's own commands (key Mouse0 is a tap: the mouse button down for a frame)
	static void Player(string commands)
	{
		Program.Run(new System.IO.StringReader(commands), System.IO.TextWriter.Null);
	}

	static VREngine StartNonVR(ProjectSwitcher.Project project, out SolarSystemScene scene)
	{
		scene = VrScene.Start(project);
		PlayerLoop.Frames(60);
		Program.Click(Program.Find(UI + "SelectMode/buttonNonVRMode"));
		PlayerLoop.Frames(300);
		return (VREngine)scene.engine;
	}

	[Fact]
	public void TheIntroPlaysItsStepsAndATapEndsIt()
	{
		VREngine engine = StartNonVR(ProjectSwitcher.Project.VR, out SolarSystemScene scene);
		// the first step circles the solar system, closing in from 5 AU; after its 9 s the Earth's orbit, on 2018 June 22
		Assert.True(engine.intro.isActiveAndEnabled);
		Assert.InRange(scene.view.target.position.GetSize(11) / MDist.AuToM11, 4f, 4.9f);
		PlayerLoop.Frames(420);
		Assert.Equal("earth", scene.view.target.focus.GetElement().id);
		Assert.Equal(new System.DateTime(2018, 6, 22), engine.date.date.Date);

		// a tap ends it: the pending view point (the solar system) starts, with the help first
		Player("key Mouse0\nframes 300\n");
		Assert.False(engine.intro.isActiveAndEnabled);
		Assert.Equal(VRPoints.VRPointType.SolarSystem, engine.points.pointType);
		Assert.Same(engine.ui.screenHelpNonVR, engine.ui.screen);
		Assert.Equal(3f, scene.view.target.position.GetSize(11) / MDist.AuToM11, 2);
		Assert.Equal(Date.PlayType.Actual, engine.date.playType);
	}
}
