using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DrariFen.Stars;

namespace DrariFen.ViewAddons.ScreenTopics {
	/**
	DrariFen - Screen Topics Addon - Constellation Topic
	Displays the topic's text at the calculated center position of the constellation.
	*/
	public class ConstellationTopic : ElementTopicGeneric<ConstellationTopic, int> {

		[System.NonSerialized]
		public StarsGroup starsGroup;
		/// <summary>
		/// The id is an index into the constellations array and must be within its length.
		/// </summary>
		public Constellation constellation { get { return starsGroup.constellations.data.constellations[id]; } }

		/**
		Fetch and build Text from the target element.
		*/
		public override void UpdateTargetName() {
			text.text = constellation.GetCurrentName();
		}

		/**
		Update targetPosition and targetDistance according to the target element.
		*/
		public override void UpdateTargetPosition() {
			// Setting topic at the calculated center position with the center depth
			targetPosition = constellation.lineStarsApparentCenter * constellation.lineStarsCenterM16.magnitude; //to put the topic at center depth (for VR)
			// This is the straight-line distance to the label position.
			targetDistance = targetPosition.magnitude;
		}

	}
}
