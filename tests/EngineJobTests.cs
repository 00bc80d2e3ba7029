using System;
using System.Reflection;
using DrariFen;
using DrariFen.ViewAddons;
using Player;
using UnityEngine;
using Xunit;

// Issue 3's jobs, each through the proxy start that the player uses (ProxyScene.Start, SolarSystemScene.Build).
public class EngineJobTests : SceneTest
{
	static readonly DateTime Day2020 = new DateTime(2020, 3, 1, 0, 0, 0, DateTimeKind.Utc);

	[Fact]
	public void EngineStartsPlacesTheBodiesAndPlaysTheDate()
	{
		SolarSystemScene scene = ProxyScene.Start();
		PlayerLoop.Frames(5);
		Assert.Same(scene.engine, Engine.Instance);
		foreach (string id in new[] { "earth", "mercury", "venus", "mars", "jupiter", "saturn", "uranus", "neptune", "ceres", "moon", "io", "phobos", "halley", "ison", "m31", "m13" })
			Assert.NotNull(SolarSystemScene.Find(scene, id));

		// placed by its calc for the date
		Element earth = SolarSystemScene.Find(scene, "earth");
		scene.date.Play(86400f); // a day a second
		scene.date.SetDate(Day2020);
		PlayerLoop.Frames(1);
		MSpace expected = new MSpace();
		earth.body.calc.CalcJDPosition(scene.date.jd, expected);
		Assert.InRange(Vector3.Angle(earth.position.vector, expected.vector), 0f, 0.01f);
		Vector3 before = earth.position.vector;
		PlayerLoop.Frames(60);
		Assert.InRange(Vector3.Angle(before, earth.position.vector), 0.9f, 1.1f);

		scene.date.Pause();
		Vector3 paused = earth.position.vector;
		DateTime pausedDate = scene.date.date;
		PlayerLoop.Frames(30);
		Assert.Equal(pausedDate, scene.date.date);
		Assert.Equal(paused, earth.position.vector);

		// ISON's orbit ends at its perihelion (2013-11-28): with ISON selected a date past it is refused
		Element ison = SolarSystemScene.Find(scene, "ison");
		DateTime beforePerihelion = new DateTime(2013, 6, 1, 0, 0, 0, DateTimeKind.Utc);
		scene.date.SetDate(beforePerihelion);
		scene.view.Select(ison.selfTarget);
		scene.date.SetDate(new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		Assert.Equal(beforePerihelion, scene.date.date);
		scene.view.pointerEvents.Deselect();
		scene.date.SetDate(new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		Assert.Equal(2014, scene.date.date.Year);
	}
}
