using DrariFen;
using DrariFen.VR;
using Player;
using UnityEngine;
using Xunit;

// The VR editions (VR and VROrbiter) through their start (VrScene.Start): no headset, so the non-VR mode.
public class VrTests : SceneTest
{
	const string UI = VrScene.UIPath + "/CanvasOffset/";

	[Fact]
	public void StartsInNonVRModeAndTheUserChoosesTheView()
	{
		SolarSystemScene scene = VrScene.Start(ProjectSwitcher.Project.VROrbiter);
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

		// non-VR mode: VROrbiter opens at the solar system view point: the view leaves the Earth for the Sun's system, seen from a few AU
		Program.Click(Program.Find(UI + "SelectMode/buttonNonVRMode"));
		PlayerLoop.Frames(300);
		Assert.False(UnityEngine.XR.XRSettings.enabled);
		Element focus = scene.view.target.focus.GetElementOrCreatedGroupKeyElement();
		Assert.True(focus == scene.stars || focus.keyElementGroup == scene.stars); // the stars group or its Sun
		Assert.InRange(scene.view.target.position.GetSize(11) / MDist.AuToM11, 2.5f, 6f);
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
}
