/*
 * Checks the engine's jobs by starting the proxy scene, stepping the simulated player loop with
 * PlayerLoop.Frames and reading back body positions, the date and the view's target. Each test
 * inherits SceneTest, which resets the player loop before and after it, so no scene carries over
 * between tests. Date tests drive scene.date (Play, Pause, SetDate) and compare Earth's position
 * with its own calc. View tests switch the interaction through view.addons or feed the pointer
 * through Input's setters, mostly via Drag, and then give the animation enough frames to settle.
 * The path-line test reads PathLine's private datePoints by reflection.
 */
using System;
using System.Reflection;
using DrariFen;
using Player;
using UnityEngine;
using Xunit;

// The engine's jobs, each through the proxy start that the player uses (ProxyScene.Start, SolarSystemScene.Build).
public class EngineTests : SceneTest
{
	/// <summary>
	/// A fixed UTC date, so Earth's expected position does not depend on the day the tests run.
	/// </summary>
	static readonly DateTime Day2020 = new DateTime(2020, 3, 1, 0, 0, 0, DateTimeKind.Utc);

	static SolarSystemScene Start()
	{
		SolarSystemScene scene = ProxyScene.Start();
		// Five frames let the start-up updates place the bodies before any test reads them.
		PlayerLoop.Frames(5);
		return scene;
	}

	[Fact]
	public void EngineStartsAndPlacesTheBodiesByTheirCalcs()
	{
		SolarSystemScene scene = Start();
		Assert.Same(scene.engine, Engine.Instance);
		// GetSize(11) divided by MDist.AuToM11 gives AU; 0.98 to 1.02 covers Earth's perihelion
		// (about 0.983) and aphelion (about 1.017). The Moon's size is read in kilometres, between
		// its perigee and apogee.
		Assert.InRange(SolarSystemScene.Find(scene, "earth").position.GetSize(11) / MDist.AuToM11, 0.98f, 1.02f);
		Assert.InRange(SolarSystemScene.Find(scene, "moon").position.GetSize(3), 356000f, 407000f);
	}

	[Fact]
	public void PlayMovesTheBodiesWithTheDate()
	{
		SolarSystemScene scene = Start();
		Element earth = SolarSystemScene.Find(scene, "earth");
		scene.date.Play(Kepler.DAY_S); // a day a second
		scene.date.SetDate(Day2020);
		PlayerLoop.Frames(1);
		MSpace expected = new MSpace();
		// The expected position comes from Earth's own calc at the scene's current Julian date,
		// and only the directions are compared.
		earth.body.calc.CalcJDPosition(scene.date.jd, expected);
		Assert.InRange(Vector3.Angle(earth.position.vector, expected.vector), 0f, 0.01f);
		Vector3 before = earth.position.vector;
		PlayerLoop.Frames(60);
		// Earth moves about 0.986 degrees a day, so the 0.9 to 1.1 range expects 60 frames to
		// advance about one day at a day a second.
		Assert.InRange(Vector3.Angle(before, earth.position.vector), 0.9f, 1.1f);
	}

	[Fact]
	public void PauseHoldsTheDateAndTheBodies()
	{
		SolarSystemScene scene = Start();
		Element earth = SolarSystemScene.Find(scene, "earth");
		scene.date.Play(Kepler.DAY_S);
		// Two frames of play first, so that pausing stops a date that is actually moving.
		PlayerLoop.Frames(2);
		scene.date.Pause();
		Vector3 paused = earth.position.vector;
		DateTime pausedDate = scene.date.date;
		PlayerLoop.Frames(30);
		Assert.Equal(pausedDate, scene.date.date);
		Assert.Equal(paused, earth.position.vector);
	}

	[Fact]
	public void IsonSelectedRefusesADatePastItsPerihelion()
	{
		// ISON's orbit ends at its perihelion (2013-11-28): with ISON selected a date past it is refused
		SolarSystemScene scene = Start();
		DateTime beforePerihelion = new DateTime(2013, 6, 1, 0, 0, 0, DateTimeKind.Utc);
		scene.date.SetDate(beforePerihelion);
		scene.view.Select(SolarSystemScene.Find(scene, "ison").selfTarget);
		scene.date.SetDate(new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		// The refused date leaves the earlier one in place; once ISON is deselected, the same 2014
		// date is accepted.
		Assert.Equal(beforePerihelion, scene.date.date);
		scene.view.pointerEvents.Deselect();
		scene.date.SetDate(new DateTime(2014, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		Assert.Equal(2014, scene.date.date.Year);
	}

	[Fact]
	public void FirstPersonMovesForward()
	{
		View view = Start().view;
		view.addons.SetInteract(view.addons.interactFirstPerson);
		PlayerLoop.Frames(2);
		Vector3 position = view.target.position.vector;
		view.addons.interactFirstPerson.MoveStart();
		PlayerLoop.Frames(30);
		view.addons.interactFirstPerson.MoveStop();
		// about 0.3 m: half a second at up to 1 m/s, after a 0.3 s start
		Assert.InRange(MSpace.ConvertVector(view.target.position.vector - position, view.target.position.space, 0).magnitude, 0.2f, 0.5f);
	}

	[Fact]
	public void MoveToABodyFocusesItThenOrbitsIt()
	{
		SolarSystemScene scene = Start();
		View view = scene.view;
		Element earth = SolarSystemScene.Find(scene, "earth");
		view.addons.SetInteract(view.addons.interactMove);
		view.addons.interactMove.MoveFromCurrentToElementScreenSize(earth.selfTarget, 0.5f);
		// 600 frames give the move time to finish; afterwards the focus must be Earth and the
		// orbit interaction active.
		PlayerLoop.Frames(600);
		Assert.True(view.target.focus.Equals(earth));
		Assert.True(view.addons.interactOrbit.gameObject.activeSelf);
	}

	[Fact]
	public void OrbitDragTurnsThePositionAroundTheFocus()
	{
		View view = Start().view; // the proxy edition orbits its base
		Vector3 position = view.target.position.vector;
		float distance = view.target.position.size;
		Drag(new Vector2(400f, 300f), new Vector2(700f, 300f));
		PlayerLoop.Frames(60);
		// A 300-pixel horizontal drag must keep the distance within 0.1% while turning the
		// position by at least 5 degrees.
		Assert.InRange(view.target.position.size / distance, 0.999f, 1.001f);
		Assert.InRange(Vector3.Angle(position, view.target.position.vector), 5f, 180f);
	}

	[Fact]
	public void ScrollWheelChangesTheOrbitDistance()
	{
		View view = Start().view;
		float logBefore = view.target.position.GetLogSize();
		Drag(new Vector2(400f, 300f), new Vector2(400f, 300f)); // a click: the view listens to the pointer from the first one
		Input.SetAxis("Mouse ScrollWheel", -0.1f);
		PlayerLoop.Frames(3);
		Input.SetAxis("Mouse ScrollWheel", 0f);
		PlayerLoop.Frames(60);
		// A negative scroll must raise the log distance by more than 0.05, so the view moves out.
		Assert.True(view.target.position.GetLogSize() > logBefore + 0.05f);
	}

	[Fact]
	public void LookDragTurnsTheRotationAndKeepsThePosition()
	{
		View view = Start().view;
		view.addons.SetInteract(view.addons.interactLook);
		PlayerLoop.Frames(2);
		Vector3 position = view.target.position.vector;
		Quaternion rotation = view.target.rotation;
		Drag(new Vector2(400f, 300f), new Vector2(400f, 400f));
		PlayerLoop.Frames(60);
		Assert.InRange(Quaternion.Angle(rotation, view.target.rotation), 5f, 180f);
		// The position must be exactly unchanged, not just close.
		Assert.Equal(position, view.target.position.vector);
	}

	[Fact]
	public void SelectAndLookAtTurnsTheViewToTheMoon()
	{
		SolarSystemScene scene = Start();
		Quaternion rotation = scene.view.target.rotation;
		Element moon = SolarSystemScene.Find(scene, "moon");
		scene.view.SelectAndLookAt(moon.selfTarget);
		PlayerLoop.Frames(120);
		Assert.True(scene.view.pointerEvents.GetElementSel().Equals(moon));
		Assert.InRange(Quaternion.Angle(rotation, scene.view.target.rotation), 1f, 180f);
	}

	/// <summary>
	/// Presses at from and waits a frame, then moves to to in ten equal steps of one frame each,
	/// then releases; with from equal to to, this is a click.
	/// </summary>
	static void Drag(Vector2 from, Vector2 to)
	{
		Input.SetMousePosition(from);
		Input.SetMouseButton(0, true);
		PlayerLoop.Frames(1);
		for (int i = 1; i <= 10; i++)
		{
			Input.SetMousePosition(Vector2.Lerp(from, to, i / 10f));
			PlayerLoop.Frames(1);
		}
		Input.SetMouseButton(0, false);
		PlayerLoop.Frames(1);
	}

	[Fact]
	public void EarthsPathLineLiesBetweenPerihelionAndAphelion()
	{
		SolarSystemScene scene = ProxyScene.Start();
		PlayerLoop.Frames(5);
		Body earth = SolarSystemScene.Find(scene, "earth").body;
		earth.enablePathLine = true; // the proxy edition starts without path lines
		PlayerLoop.Frames(5);
		Assert.NotNull(earth.pathLine);
		// Reflection on the private datePoints and its points and space members; renaming any of
		// them breaks this test.
		object datePoints = typeof(PathLine).GetField("datePoints", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(earth.pathLine);
		Vector3[] points = (Vector3[])datePoints.GetType().GetField("points").GetValue(datePoints);
		int space = (int)datePoints.GetType().GetProperty("space").GetValue(datePoints);
		Assert.True(points.Length > 30);
		MSpace point = new MSpace();
		foreach (Vector3 p in points)
		{
			point.Clear();
			// Each path point is rebuilt in its space to measure it, and it must lie between
			// Earth's perihelion and aphelion.
			point.AddVector(p, space);
			Assert.InRange(point.GetSize(11) / MDist.AuToM11, 0.982f, 1.018f);
		}
	}

	[Fact]
	public void SatellitesMakerPlacesTheISSAboveTheEarth()
	{
		SolarSystemScene scene = ProxyScene.Start();
		PlayerLoop.Frames(30);
		Element iss = null;
		// Inactive children are searched too; if several elements have the id iss, the last one
		// wins.
		foreach (Element e in scene.satellitesMaker.GetComponentsInChildren<Element>(true)) if (e.id == "iss") iss = e;
		Assert.NotNull(iss);
		Assert.True(iss.parentTarget.Equals(SolarSystemScene.Find(scene, "earth")));
		scene.date.Pause();
		scene.date.SetDate(new DateTime(2014, 1, 21, 0, 0, 0, DateTimeKind.Utc));
		PlayerLoop.Frames(2);
		Assert.InRange(iss.position.GetSize(3) - 6378.14f, 400f, 430f); // km above the Earth's surface
	}

	[Fact]
	public void ProxyBaseTurnsWithItsGroundAndIsTheFocus()
	{
		SolarSystemScene scene = ProxyScene.Start();
		PlayerLoop.Frames(5);
		ProxyElement baseElement = ((DrariFen.ProxyProject.ProxyProjectEngine)scene.engine).baseElement;
		Assert.True(scene.view.target.focus.Equals(baseElement));
		scene.date.Play(3600f); // an hour a second
		PlayerLoop.Frames(2);
		// The base's rotation must match its ground rotation on the sphere within 0.01 degrees,
		// both before and after time runs.
		Assert.InRange(Quaternion.Angle(baseElement.rotation, baseElement.position.GetSphereGroundRotation()), 0f, 0.01f);
		// its turn in the Sun's frame: the Earth's turn under its ground, 15 degrees an hour
		Element earth = SolarSystemScene.Find(scene, "earth");
		Quaternion before = earth.rotation * baseElement.rotation;
		PlayerLoop.Frames(60);
		// At an hour a second, 60 frames are expected to be one hour, and the base's combined
		// rotation turns by 15 degrees.
		Assert.InRange(Quaternion.Angle(before, earth.rotation * baseElement.rotation), 14.5f, 15.5f);
		Assert.InRange(Quaternion.Angle(baseElement.rotation, baseElement.position.GetSphereGroundRotation()), 0f, 0.01f);
	}
}
