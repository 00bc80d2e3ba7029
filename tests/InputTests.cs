using DrariFen;
using DrariFen.SSS3;
using Player;
using UnityEngine;
using Xunit;

// The pointer through Unity's Input, as the player's commands set it: the SSS3 edition past its intro, in its trial.
public class InputTests : SceneTest
{
	const string Screens = Sss3Scene.ScreensPath;

	static SolarSystemScene StartTrial()
	{
		Sss3Scene.Start();
		PlayerLoop.Frames(150);
		Program.Click(Program.Find(Screens + "intro/backgroundCloser"));
		PlayerLoop.Frames(10);
		Program.Click(Program.Find(Screens + "desktopLogin/contentFirstSelect/buttonTryIt"));
		Program.Click(Program.Find(Screens + "desktopLogin/contentTryStart/buttonTryIt"));
		PlayerLoop.Frames(30);
		return Sss3Scene.Current;
	}

	[Fact]
	public void AClickAtAPlanetsScreenPointSelectsItAndItsMenuOpens()
	{
		SolarSystemScene scene = StartTrial();
		// the first planet that the view shows (the planets stand where today's date puts them) where no UI covers it
		foreach (string id in new[] { "mercury", "venus", "mars", "jupiter", "saturn", "uranus", "neptune" })
		{
			GameObject model = Program.Find("Engine/Elements/" + id + "/Model");
			Vector2 point = Program.ScreenPoint(model);
			if (!model.activeInHierarchy || !new Rect(0, 0, Screen.width, Screen.height).Contains(point)) continue;
			Input.mousePosition = point;
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) continue;

			Program.Click(point);
			PlayerLoop.Frames(10);
			Assert.True(scene.view.pointerEvents.GetElementSel().Equals(SolarSystemScene.Find(scene, id)));
			// a plain click leaves the view where it was (the planet stays under the pointer for a second click)
			Assert.True((Program.ScreenPoint(model) - point).magnitude < 5f);
			// the selection panel's button opens the planet's menu
			Program.Click(Program.Find(Screens + "sceneView/controls/selPanel/button"));
			PlayerLoop.Frames(30);
			Assert.True(Program.Find(Screens + "sceneView/planetMenu").activeInHierarchy);
			return;
		}
		Assert.Fail("no planet on the screen");
	}

	[Fact]
	public void DraggingTheTimePlaySliderChangesThePlaySpeed()
	{
		SolarSystemScene scene = StartTrial();
		Program.Click(Program.Find(Screens + "sceneView/controls/timePanel/buttonPlay"));
		PlayerLoop.Frames(30);
		Assert.NotEqual(Date.PlayType.Play, scene.date.playType);
		// from the middle (paused) to the right: forwards
		Vector2 middle = Program.ScreenPoint(Program.Find(Screens + "timePlay/timePlaySlider"));
		Program.Drag(middle, middle + new Vector2(30f, 0f));
		Assert.Equal(Date.PlayType.Play, scene.date.playType);
		Assert.True(scene.date.playSpeed > 0f);
	}
}
