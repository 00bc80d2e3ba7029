using UnityEngine;

namespace DrariFen.Stars {

	// This ConstellationsControl class controls the starsGroup's element
	// it acquires touch on starsGroup element and uses that data to update the view's touch data
	public class ConstellationsControl : MonoBehaviour {
		/// <summary>
		/// Assigned StarsGroup; FinalizeView and FinalizeStats read its view and pointer events
		/// without a null check.
		/// </summary>
		public StarsGroup        starsGroup;        // StarsGroup may contain the constellation data
		public ConstellationsData data;             // you can make an mod data of constellations and apply them here
		public ConstellationAsterismLines3D     asterismLines3D;    // asterism lines in 3D to show constellations when close
		public ConstellationAsterismLinesSphere asterismLinesSphere;// asterism lines in spherical to show constellations when far / whole sky

		public ConstellationBoundaryLines boundaryLines;    // boundary lines between constellations
		
		public bool enableAsterismLines  = true;            // local enable flags
		public bool enableBoundaryLines  = true;            // local enable flags

		public bool       enableLinesAsterisSwitch2DTo3D = true;    // Auto switch between 3D and 2D asterism lines
		public MDist      linesAsterisSwitch2DTo3DDistance = new MDist();      // Set Distance value to switch to 3D

		public enum EnableType {            // Global constellation enabling
			None,
			All,
			StatsOnly,                      // Enabling 'StatsOnly' mode allow for finding the constellation 
			                                // ID while the constellation lines are disabled, allowing making 
			                                // other visual changes in reaction to hover/down/click etc states
		}

		public EnableType enableType = EnableType.All; // Global constellation enabling

		// constellation stats like position over, position down, position sel in the view
		private int pointerConstellationID = -1;
		[System.NonSerialized]
		public int constellationIDOver = -1;
		[System.NonSerialized]
		public int constellationIDDown = -1;
		[System.NonSerialized]
		public int constellationIDSel = -1;

		
		public void FinalizeView() {
			// Reset on every call so that an ID from an earlier call does not survive when pointer
			// events are not processed.
			pointerConstellationID = -1; // begin with no pointer on constellation
			
			// if pointer events are to be processed...
			if (starsGroup.view != null &&
			    starsGroup.enableFindingPointerObject ==
			    StarsGroup.EnableFindingPointerObject.Constellation &&
			    starsGroup.view.pointerEvents.listeningElements) {
				// ...calc the click position on the constellation's sphere...
				//    (so we need to take the rotation of the star's sphere into account)
				Vector2 positionSphere2D =
					StarsData.ConvertPosition3DToRaDe(
						Quaternion.Inverse(starsGroup.viewRotation) *
						starsGroup.view.pointerEvents.positionRay);

				// ...then find constellation at that position
				pointerConstellationID = data.FindConstellationIDFromRaDe(positionSphere2D);

				starsGroup.view.pointerEvents.ProcessElementHit(starsGroup, 0.5f);
			}
		}
		
		private int finalizeStatsFrame = -1;

		/// <summary>
		/// Derives the over, selected and down constellation IDs from the view's pointer states.
		/// Order matters: the selection step reads constellationIDDown before the down step below
		/// updates it for this call.
		/// </summary>
		public void FinalizeStats() {
			// a single frame in Unity has numerous steps; Update, LateUpdate, FixedUpdate,
			// each update of the start groups must occur in a certain frame and cannot be
			// retriggered within the same frame.
			if (finalizeStatsFrame == Time.frameCount) return;
			// Recording the frame first makes any second call in the same frame return at once, so
			// the latched down and selected IDs advance only once per frame.
			finalizeStatsFrame = Time.frameCount;

			bool viewOver = false;
			bool viewDown = false;
			bool viewSel  = false;
			bool viewClick= false;
			
			if (starsGroup.view != null) {
				viewOver = IsTargetConstellation(starsGroup.view.pointerEvents.GetElementOver());
				viewDown = IsTargetConstellation(starsGroup.view.pointerEvents.GetElementDown());
				viewSel  = IsTargetConstellation(starsGroup.view.pointerEvents.GetElementSel());
				viewClick= IsTargetConstellation(starsGroup.view.pointerEvents.GetElementClick());
			}
			
			// over stats
			constellationIDOver = -1;
			// While a press holds a recorded down ID, hover stays on that ID instead of following
			// the pointer. The pointer ID is used only when not pressed, or when no down ID has
			// been latched yet.
			if (viewOver && (!viewDown || constellationIDDown == -1)) {
				constellationIDOver = pointerConstellationID;
			} else if (viewDown) {
				constellationIDOver = constellationIDDown;
			}
			
			// select stats
			if (viewSel) {
				if (viewClick) {
					// Selection changes only on a click; while the group stays selected without a
					// click, the previous selected ID is kept.
					constellationIDSel = constellationIDDown;
				}
			} else {
				constellationIDSel = -1;
			}
			
			// down stats
			if (viewDown) {
				// The down ID latches the first hover ID of a press and keeps it until the press
				// ends, even if the pointer crosses into another constellation.
				if (constellationIDDown == -1) {
					constellationIDDown = constellationIDOver;
				}
			} else {
				constellationIDDown = -1;
			}
		}

		// Helper function to detect whether the pointer target is the constellations' stars group element
		private bool IsTargetConstellation(Element.Target target) {
			// Only a target of type Element that is this stars group counts; any other target type
			// or element is not a constellation hit.
			return starsGroup != null &&
			       target.GetTypeValue() == Element.Target.Type.Element &&
			       target.GetElement() == starsGroup;
		}
		
	}
}
