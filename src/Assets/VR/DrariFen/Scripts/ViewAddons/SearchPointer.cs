using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

namespace DrariFen.ViewAddons.SearchPointer {
	/**
	DrariFen - Search Pointer - Element
	Shows a pointer to the end of the screen to the given source Element.
	*/

	public class SearchPointerElement : Element {
		
		public float scaleMutiply = 1.0f;
		public GameObject arrowMesh = null;
		public float arrowOffset = 0.1f;

		public Element.TargetIncludingConstellation target = new Element.TargetIncludingConstellation(); // Target to focus the camera

		private Plane[] frustumPlanes = new Plane[4];

		/**
		Enables the pointer only when its position could be updated, then attaches it to the view.
		*/
		public override void AttachAsViewChild(ref List<Element> __elements, ref List<Element> __lightSources, View __view) {
			// Toggle pointer
			enableElement = UpdatePointerElement(__view);
			base.AttachAsViewChild(ref __elements, ref __lightSources, __view);
		}

		public bool UpdatePointerElement(View __view) {
			// Update self's viewPosition
			__view.target.FindElementViewPositonAndRotation(target, ref _position, double.NaN);

			float __radius = target.GetRadius(_position.space);
			// Clear radius if it possibly covers the camera
			if (target.IsConstellation() || _position.vector.magnitude < __radius || (__view.camera.QuadScreenSizePer(_position.vector.magnitude) * __radius < 1f)) {
				__radius = 0f;
			}
			// Check if target is in camera frustrum then disable yourself
			if (InFrustup(_position.vector)) {
				return false;
			}
			Vector3 __vectorToCamera = _position.vector;
			// A target behind the camera is mirrored in front, so it can be clipped against the
			// frustum planes below.
			if (__vectorToCamera.z > 0f) { // To insert the reversed vector as vectorToCamera cap from the calculation below
				__vectorToCamera.z = -__vectorToCamera.z;
			}
			// The ray origin sits on the camera axis at the vector's depth, so clipping moves the
			// point sideways only.
			Vector3 __vectorFromCamera = new Vector3(0f, 0f, __vectorToCamera.z);
			bool __vectorInFrustum = true;
			for (int __i=0; __i < frustumPlanes.Length; __i++) {
				// Each failing plane clips the point to its intersection, and later planes test
				// the already clipped point.
				if (!frustumPlanes[__i].GetSide(__vectorToCamera)) { // Check it vector is behind any of the planes
					Ray __ray = new Ray(__vectorFromCamera, (__vectorToCamera - __vectorFromCamera).normalized);
					float d;
					if (frustumPlanes[__i].Raycast(__ray, out d)) { // Find the intersection between vector ray with that frustum plane
						__vectorToCamera = __ray.GetPoint(d); // Get the intersection that is in front of camera
					}
					__vectorInFrustum = false; // Will have to go though the next calculation as the final vector is not in any frustum planes.
				}
			}
			// A target behind the camera whose mirror lands inside the frustum would get an arrow
			// mid-screen. It is pushed to the nearest plane instead.
			if (_position.vector.z > 0f && __vectorInFrustum) { // Final cap as we don't want to display any pointers in front of the camera as the objects never disappeared.
				int __nearestPlan = -1;
				float __nearestDistance = 0f;
				Vector3 __nearestVector = Vector3.zero;
				for (int __i=0; __i < frustumPlanes.Length; __i++) {
					Ray __ray = new Ray(__vectorFromCamera, (__vectorToCamera - __vectorFromCamera).normalized);
					float d;
					if (frustumPlanes[__i].Raycast(__ray, out d)) {
						Vector3 __nearestVectorNew = __ray.GetPoint(d); // Find the intersection between vector ray with that frustum plane
						float __nearestDistanceNew = Vector3.SqrMagnitude(__nearestVectorNew - __vectorToCamera);
						if (__nearestPlan == -1 || __nearestDistance > __nearestDistanceNew) { // Find nearest intersection
							__nearestPlan = __i;
							__nearestDistance = __nearestDistanceNew;
							__nearestVector = __nearestVectorNew;
						}
					}
				}
				if(__nearestPlan != -1) { // Use new hit (nearest from the last)
					__vectorToCamera = __nearestVector;
				}
			}

			// Update self's radius to keep a constant size on screen
			_radius.space = _position.space;
			// Size grows with depth, so the on-screen size stays constant. For example, tan 0.5,
			// |z| 10, scale 1 and a DPI scale of 0.1 give 0.5 × 2 × 10 × 1 × 1 = 10.
			_radius.size = __view.camera.tan * 2f * Mathf.Abs(_position.vector.z) * scaleMutiply * (__view.textDPIScreenScale * 10f);

			if (_position.vector.z < 0f) { // Edge hiding only needed when the target is in front of the camera.
				if (!View.Camera.SphereEdge(_position.vector, __radius, Vector3.back, out Vector3 __edgeVector)) {
					return false;
				}
				// The edge point is scaled to the pointer's depth before distances are compared.
				__edgeVector *= __vectorToCamera.z / __edgeVector.z;
				Vector3 __edgeVectorToCamera = __edgeVector - __vectorFromCamera;
				float __padding = arrowOffset * _radius.GetSize(_position.space); // Add requested padding to pont the pointer
				__edgeVectorToCamera -= __edgeVectorToCamera.normalized * __padding;
				Vector3 __elementVectorToCamera = __vectorToCamera - __vectorFromCamera;
				if (__edgeVectorToCamera.magnitude < __elementVectorToCamera.magnitude) { // Don't display if it's closer to camera than the searched object
					return false;
				}
			}
			
			_position.vector = __vectorToCamera;
			// This is the roll about the view axis that points the arrow along its on-screen
			// offset. A point straight to +x gives atan2(0, 1) = 0, so the roll is 90 degrees.
			_rotation = Quaternion.AngleAxis(90f - (Mathf.Atan2(-(__vectorToCamera.y - __vectorFromCamera.y), __vectorToCamera.x - __vectorFromCamera.x) * Mathf.Rad2Deg), Vector3.forward);
			return true;
		}

		protected override void FinalizeView_Layer() {
			base.gameObject.layer = viewGroup.layer;
			arrowMesh.gameObject.layer = viewGroup.layer;
		}

		/// <summary>
		/// Four planes through the camera origin and each pair of neighbouring negated corners. The
		/// corners must arrive in winding order, four entries.
		/// </summary>
		public void UpdateFrustumPlanes(Vector3[] worldCorners) {
			frustumPlanes[0].Set3Points(Vector3.zero, -worldCorners[0], -worldCorners[1]);
			frustumPlanes[1].Set3Points(Vector3.zero, -worldCorners[1], -worldCorners[2]);
			frustumPlanes[2].Set3Points(Vector3.zero, -worldCorners[2], -worldCorners[3]);
			frustumPlanes[3].Set3Points(Vector3.zero, -worldCorners[3], -worldCorners[0]);
		}

		private bool InFrustup(Vector3 vector) {
			return (
				vector.z < 0f
				&& frustumPlanes[0].GetSide(vector)
				&& frustumPlanes[1].GetSide(vector)
				&& frustumPlanes[2].GetSide(vector)
				&& frustumPlanes[3].GetSide(vector)
			);
		}

		private bool InFrustup(Vector3 center, float radius) {
			if(center.magnitude < radius) {
				return true;
			}
			return (
				(center.z - radius) < 0f
				&& frustumPlanes[0].GetSide(center + frustumPlanes[0].normal * radius)
				&& frustumPlanes[1].GetSide(center + frustumPlanes[1].normal * radius)
				&& frustumPlanes[2].GetSide(center + frustumPlanes[2].normal * radius)
				&& frustumPlanes[3].GetSide(center + frustumPlanes[3].normal * radius)
			);
		}

	}


}
