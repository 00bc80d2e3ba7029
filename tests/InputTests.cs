using DrariFen;
using DrariFen.SSS3;
using Player;
using UnityEngine;
using Xunit;

// The pointer through Unity's Input, as the player's commands set it: the SSS3 edition past its intro, in its trial.
public class InputTests : SceneTest
{
	const string Screens = Sss3Scene.ScreensPath;

	[Fact]
	public void AClickAtAPlanetsScreenPointSelectsAndMarksItAndItsMenuOpens()
	{
		StartSss3PastLogin();
		SolarSystemScene scene = Sss3Scene.Current;
		// Tried in this order; the first on the screen and not under the UI is clicked.
		string id = ClickABody("mercury", "venus", "mars", "jupiter", "saturn", "uranus", "neptune");
		Assert.True(scene.view.pointerEvents.GetElementSel().Equals(SolarSystemScene.Find(scene, id)));
		// the selection box marks it
		var box = scene.view.addons.selectionBox.elementSel;
		Assert.True(box.gameObject.activeInHierarchy);
		Assert.Same(scene.view, box.view);
		Assert.Equal(id, box.target.GetID());
		// a plain click leaves the view where it was (the planet stays under the pointer for a second click)
		Assert.True((Program.ScreenPoint(Program.Find("Engine/Elements/" + id + "/Model")) - (Vector2)Input.mousePosition).magnitude < 5f);
		// the selection panel's button opens the planet's menu
		Program.Click(Program.Find(Screens + "sceneView/controls/selPanel/button"));
		PlayerLoop.Frames(30);
		Assert.True(Program.Find(Screens + "sceneView/planetMenu").activeInHierarchy);
		Assert.DoesNotContain("Exception: ", log.ToString());
	}

	[Fact]
	public void DraggingTheTimePlaySliderChangesThePlaySpeed()
	{
		StartSss3PastLogin();
		SolarSystemScene scene = Sss3Scene.Current;
		Program.Click(Program.Find(Screens + "sceneView/controls/timePanel/buttonPlay"));
		PlayerLoop.Frames(30);
		// The play button alone does not leave the date in Play.
		Assert.NotEqual(Date.PlayType.Play, scene.date.playType);
		// from the middle (paused) to the right: forwards
		Vector2 middle = Program.ScreenPoint(Program.Find(Screens + "timePlay/timePlaySlider"));
		// 30 px to the right of the slider's middle.
		Program.Drag(middle, middle + new Vector2(30f, 0f));
		Assert.Equal(Date.PlayType.Play, scene.date.playType);
		Assert.True(scene.date.playSpeed > 0f);
	}
}
