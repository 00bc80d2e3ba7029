/*
 * Keeps a pointer element among the view's children while the pointer UI area is visible and
 * something is selected, and passes it that area's four corners as a frustum. Before elements
 * attach on each view update, the selected element, including constellations, is read into the
 * pointer element's target. If the area is inactive or the target is empty, the element is removed
 * and hidden; otherwise it is added once and handed adjusted corners. Unregistering also removes
 * and hides it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DrariFen.ViewAddons.SearchPointer {
	public class SearchPointerAddon : ViewAddon {

		public RectTransform pointerArea;
		public RectTransform canvasArea;
		public SearchPointerElement pointerElement;
		/// <summary>
		/// Reused four-corner buffer that GetWorldCorners refills on each update, so no array is
		/// allocated per frame.
		/// </summary>
		private Vector3[] pointerAreaWorldCorners = new Vector3[4];

		protected override void Register () {
			base.Register ();
			view.onUpdateView_BeforeElementsAttach += BeforeElementsAttach;
		}

		protected override void Unregister () {
			base.Unregister ();
			view.onUpdateView_BeforeElementsAttach -= BeforeElementsAttach;
			view.target.childs.Remove (pointerElement as Element);
			pointerElement.gameObject.SetActive (false);
		}

		private void BeforeElementsAttach () {

			view.pointerEvents.GetSelElementIncludingConstellation (ref pointerElement.target); 

			if (!pointerArea.gameObject.activeInHierarchy || pointerElement.target.IsEmpty ()) {
				view.target.childs.Remove (pointerElement);
				pointerElement.gameObject.SetActive (false);
			} else {
				if (!view.target.childs.Contains (pointerElement)) {
					view.target.childs.Add (pointerElement);
				}


				pointerArea.GetWorldCorners(pointerAreaWorldCorners);
				// Outside XR with a field of view other than 60, each corner's x and y are scaled
				// by the current tan over the 60-degree tan, leaving z; a ratio of 0.5 halves
				// them.
				if (!UnityEngine.XR.XRSettings.enabled && view.camera.fov != 60f)
				{
					var f = view.camera.tan / View.Camera.tan60;
					pointerAreaWorldCorners[0].x *= f;
					pointerAreaWorldCorners[0].y *= f;
					pointerAreaWorldCorners[1].x *= f;
					pointerAreaWorldCorners[1].y *= f;
					pointerAreaWorldCorners[2].x *= f;
					pointerAreaWorldCorners[2].y *= f;
					pointerAreaWorldCorners[3].x *= f;
					pointerAreaWorldCorners[3].y *= f;
				}
				// With an off-center camera, corners are first projected onto the z = 1 plane by
				// dividing x and y by z, then shifted by tanh times the x offset and tan times the
				// y offset.
				if (view.camera.centerPoint.x != 0 || view.camera.centerPoint.y != 0) {
					pointerAreaWorldCorners[0] = new Vector3 (pointerAreaWorldCorners[0].x / pointerAreaWorldCorners[0].z, pointerAreaWorldCorners[0].y / pointerAreaWorldCorners[0].z, 1f);
					pointerAreaWorldCorners[1] = new Vector3 (pointerAreaWorldCorners[1].x / pointerAreaWorldCorners[1].z, pointerAreaWorldCorners[1].y / pointerAreaWorldCorners[1].z, 1f);
					pointerAreaWorldCorners[2] = new Vector3 (pointerAreaWorldCorners[2].x / pointerAreaWorldCorners[2].z, pointerAreaWorldCorners[2].y / pointerAreaWorldCorners[2].z, 1f);
					pointerAreaWorldCorners[3] = new Vector3 (pointerAreaWorldCorners[3].x / pointerAreaWorldCorners[3].z, pointerAreaWorldCorners[3].y / pointerAreaWorldCorners[3].z, 1f);
					if (view.camera.centerPoint.x != 0) {
						pointerAreaWorldCorners[0].x += view.camera.tanh * view.camera.centerPoint.x;
						pointerAreaWorldCorners[1].x += view.camera.tanh * view.camera.centerPoint.x;
						pointerAreaWorldCorners[2].x += view.camera.tanh * view.camera.centerPoint.x;
						pointerAreaWorldCorners[3].x += view.camera.tanh * view.camera.centerPoint.x;
					}
					if (view.camera.centerPoint.y != 0) {
						pointerAreaWorldCorners[0].y += view.camera.tan * view.camera.centerPoint.y;
						pointerAreaWorldCorners[1].y += view.camera.tan * view.camera.centerPoint.y;
						pointerAreaWorldCorners[2].y += view.camera.tan * view.camera.centerPoint.y;
						pointerAreaWorldCorners[3].y += view.camera.tan * view.camera.centerPoint.y;
					}
				}
				pointerElement.UpdateFrustumPlanes(pointerAreaWorldCorners);
			}

		}

	}

}
