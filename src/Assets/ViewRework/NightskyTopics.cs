/*
 * Builds the four compass labels at 90 degree steps around the vertical axis, each with a
 * localized key. It points the list at the observer camera and then runs the base topic creation.
 */
using UnityEngine;

public class NightskyTopics : ScreenTopicList {
	ScreenTopic[] textCardinal;

	public override void CreateTopics () {
		textCardinal = new ScreenTopic[4];
		string[] angTexts = new string[4] {
			"North",
			"East",
			"South",
			"West"
		};
		for(int i=0; i<angTexts.Length; i++) {
			// Step i turns forward by i×90° about up, so i=1 points along +X. This matches the
			// North, East, South, West order of the keys below.
			textCardinal[i] = Add("", Quaternion.AngleAxis(i * 90.0f, Vector3.up) * Vector3.forward, -1);
		}
		textCardinal[0].SetLocalizedText("basics/dirs/north");
		textCardinal[1].SetLocalizedText("basics/dirs/east");
		textCardinal[2].SetLocalizedText("basics/dirs/south");
		textCardinal[3].SetLocalizedText("basics/dirs/west");
		camera = Control.A.camera.Camera_Observer;
		base.CreateTopics();
	}
}
