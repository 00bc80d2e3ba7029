using DrariFen;
using Player;
using UnityEngine;
using Xunit;

// The proxy start, through the builder that the player uses.
public class EngineTests : SceneTest
{
	[Fact]
	public void EnginePlacesTheEarthAndTheMoon()
	{
		SolarSystemScene scene = ProxyScene.Start();
		PlayerLoop.Frames(5);
		Element earth = SolarSystemScene.Find(scene, "earth");
		Element moon = SolarSystemScene.Find(scene, "moon");
		Assert.InRange(earth.position.GetSize(11) / MDist.AuToM11, 0.98f, 1.02f);
		Assert.InRange(moon.position.GetSize(3), 356000f, 407000f);
	}

	[Fact]
	public void ProxyBaseTurnsWithItsGroundAndIsTheFocus()
	{
		SolarSystemScene scene = ProxyScene.Start();
		PlayerLoop.Frames(5);
		ProxyElement baseElement = ((DrariFen.ProxyProject.ProxyProjectEngine)scene.engine).baseElement;
		Assert.True(scene.view.target.focus.Equals(baseElement));
		Assert.InRange(Quaternion.Angle(baseElement.rotation, baseElement.position.GetSphereGroundRotation()), 0f, 0.01f);
	}
}
