using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DrariFen.DeepSpace;

namespace DrariFen.ViewAddons.ScreenTopics {
	/**
	DrariFen - Screen Topics Addon - Deep Sky Object(DSO) Topic
	Displays the topic's text above the related body with radius offset.
	*/
	public class DSOTopic : ElementTopicGeneric<DSOTopic, DSO> {


		private static MSpace viewPosition = new MSpace();


		/**
		Fetch and build Text from the target element.
		*/
		public override void UpdateTargetName() {
			string name = id.GetLocalizedNameIncludingGalacticCenter();
			// Names without a space are shown as they are.
			if(!name.Contains(" ")) {
				text.text = name;
				return;
			}
			// Parse long names into three rows
			string[] nameSplitted = name.Split(new char[] {' '});
			string nameParsed = nameSplitted[0];
			for(int i=1; i < nameSplitted.Length; i++) {
				nameParsed += ((nameSplitted[i].Length > 3) ? "\n" : " ") + nameSplitted[i];
			}
			text.text = nameParsed;
		}

		/**
		Update targetPosition and targetDistance according to the target element.
		*/
		public override void UpdateTargetPosition() {
			// Get viewPosition from target's view or calculation
			if(id.view!=null) {
				targetPosition = id.transformPosition;
				targetDistance = targetPosition.magnitude;
				// The radius is taken in the same space as the position, here the view group's
				// space. Below, the computed position's space is used.
				targetRadius = id.radius.GetSize(id.viewGroup.space);
			} else {
				view.target.FindElementViewPositonAndRotation(id.selfTarget, ref viewPosition, double.NaN);
				targetPosition = -viewPosition.vector; // Update target position relative to target (invert the position from the camera.
				targetDistance = targetPosition.magnitude;
				targetRadius = id.radius.GetSize(viewPosition.space);
			}
		}

	}
}
