using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.XR;

namespace DrariFen.ViewAddons.ScreenTopics {
	/**
	DrariFen - Screen Topics Addon - Body Topic
	Displays the topic's text next to the related body.
	*/
	public class BodyTopic : ElementTopicGeneric<BodyTopic, Body> {

		public bool debugActive;

		/// <summary>
		/// Shared scratch buffer for every BodyTopic. It is only read right after
		/// FindElementViewPositonAndRotation fills it, so it avoids allocating an MSpace per call.
		/// </summary>
		private static MSpace viewPosition = new MSpace();

		/**
		Fetch and build Text from the target element.
		*/
		public override void UpdateTargetName() {
			// Stars take a distance-dependent combined name from the star data. Every other body
			// type uses its plain localized name.
			if(id.type == Body.BodyType.Star) {
				text.text = view.elementsAll.starsGroup.stars.data.GetStarNameCombinedBasedOnDistance(id);
			} else {
				text.text = id.GetLocalizedName();
			}
		}
		
		/**
		Update targetPosition and targetDistance according to the target element.
		*/
		public override void UpdateTargetPosition() {
			// Get viewPosition from target's view or calculation
			if(id.view!=null) {
				targetPosition = id.transformPosition;
			} else {
				// A body without a view has no transform to read, so its position is computed from
				// the target.
				view.target.FindElementViewPositonAndRotation(id.selfTarget, ref viewPosition, double.NaN);
				targetPosition = -viewPosition.vector; // Update target position relative to target (invert the position from the camera.
			}
			// This is the straight-line distance to the target, e.g. a targetPosition of (3, 4, 0)
			// gives 5.
			targetDistance = targetPosition.magnitude;
		}

		void OnDisable() {
			if(debugActive) {
				Debug.Log("OnDisable : Frame[" + Time.frameCount + "]");
			}
		}
		void OnEnable() {
			if(debugActive) {
				Debug.Log("OnEnable : Frame[" + Time.frameCount + "]");
			}
		}

		/**
		Update location to the desired position near the element and beside the element for offset.
		*/
		public override void UpdatePositionAndScaleFromTarget() {
			switch(align) {
				case Align.Bottom:
				case Align.Top:
					// Calculate offset to position itself at the top or the bottom of the element
					float offset = GetMinOffset(view, targetDistance);

					// Align Vertically above/below square, based on immidiate/overrided display type
					Vector3 dirOffset = (align == Align.Bottom) ? Vector3.down : Vector3.up;
					// In XR the up and down offset is rotated by the inverse headset rotation, so
					// the label sits above or below the body as seen from the headset.
					if (XRSettings.enabled) {
						ScreenTopicsAddon.UpdateVRCameraVectors();
						dirOffset = ScreenTopicsAddon.vrRotationInv * dirOffset;
					}
					Vector3 totalOffset = dirOffset * offset;
					// Only bodies that have both a planet model and a view, and are drawn as a
					// model, snap to the mesh edge. The rest keep the plain offset.
					if(id.modelPlanet != null && id.view != null) { // Move the topic to edge of the mesh (above or below) if it's the object being focused or selected.
						if(id.displayType==Body.DisplayType.Model || id.displayType==Body.DisplayType.ModelAndParticle) {
							Vector3 edgePosition;
							if(id.GetNearestPointOnEdgeFromRay(targetPosition + totalOffset, out edgePosition)) {
								totalOffset = edgePosition - targetPosition;
								// A mesh edge closer than the minimum offset would put the text on
								// top of the body. The offset is lengthened to at least that
								// minimum, e.g. an edge 0.2 away with an offset of 0.5 gives 0.5
								// along the same direction.
								if(totalOffset.magnitude < offset) {
									totalOffset = totalOffset.normalized * offset;
								}
							}
						}
					}

					// Align text towards the element
					text.alignment = (align == Align.Bottom) ? TextAlignmentOptions.Top : TextAlignmentOptions.Bottom;
					// Set position in the view hierarchy
					transform.localPosition = targetPosition + totalOffset;
					break;
				case Align.Center:
					transform.position = targetPosition;
					text.alignment = TextAlignmentOptions.CenterGeoAligned;
					break;
				default:
					break;
			}

			// Keep position straight with up vector of scene
			transform.localRotation = XRSettings.enabled ? Quaternion.LookRotation(transform.localPosition, ScreenTopicsAddon.vrRotationUpInv) : Quaternion.identity;

			// Calculate and set scale according to distance (root), set globally by root
			transform.localScale = Vector3.one * (baseScale * GetTopicScaleSizeOne(targetPosition));
			// Runs after localScale is set, since it starts from the scale computed above.
			UpdateScaleFromPosition();
		}

	}
}
