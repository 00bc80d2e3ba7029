/*
 * Static helpers that report whether the pointer is over UI and which UI object is under it, for
 * mouse or touch and for VR. The pointer mode is either fixed through SetPointerPositionType or
 * AutoVR, which is resolved from XR settings on every query. Raycast results live in one shared
 * list that is refreshed at most once per frame for each resolved mode. EventSystem mode raycasts
 * at the mouse position and ScreenCenterVR at the centre of the eye texture. The Oculus controller
 * mode only clears the list here. GetPointerRaycasts hands out that shared list, which the next
 * refresh clears.
 */
using System.Collections.Generic;
using DrariFen.VR;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace DrariFen.UI
{
	public class CanvasUtils : MonoBehaviour
	{

		public CanvasUtils_Scaler canvasScaler;
		private static GameObject _pointerObject;
		private static List<Canvas> worldSpaceCanvases;
		
		private static PointerPositionType pointerPositionType = PointerPositionType.AutoVR;
		private static PointerPositionType pointerPositionTypeFinal = PointerPositionType.AutoVR;
		private static int pointerRaycastsFrame = -1;
		private static List<RaycastResult> _pointerRaycasts = new List<RaycastResult>();

		public static void SetPointerPositionType(PointerPositionType _pointerPositionType) {
			if (pointerPositionType == _pointerPositionType) return;
			pointerPositionType = _pointerPositionType;
			// Resetting the cached frame makes the next query raycast again under the new mode,
			// even within the same frame.
			pointerRaycastsFrame = -1;
		}


		private static void UpdatePointerRaycasts() {
			
			PointerPositionType type = pointerPositionType;
			if (type == PointerPositionType.AutoVR) {

				// With XR on, AutoVR becomes the Oculus controller mode when VREngine reports
				// Oculus, or screen-centre VR otherwise. Without XR it becomes EventSystem.
				if (UnityEngine.XR.XRSettings.enabled)
					type = VREngine.IsVRModeOculus() ? PointerPositionType.OculusVRController : PointerPositionType.ScreenCenterVR;
				else type = PointerPositionType.EventSystem;
			}

			// The cache key is frame plus resolved mode, so a mode switch mid-frame still forces a
			// fresh raycast.
			if (pointerRaycastsFrame == Time.frameCount && pointerPositionTypeFinal == type) return; 
			pointerRaycastsFrame = Time.frameCount;
			pointerPositionTypeFinal = type;
			// The list is cleared before the early exit below, so a pointer that is not over UI
			// leaves zero results rather than last frame's.
			_pointerRaycasts.Clear();

			//fast check for eventsystem
			if (pointerPositionTypeFinal == PointerPositionType.EventSystem && !IsPointerOverGameObject_EventSystem())
				return;
			
			PointerEventData pointer;
			switch (pointerPositionTypeFinal) {

				case PointerPositionType.EventSystem:
					pointer = new PointerEventData(EventSystem.current);
					pointer.position = Input.mousePosition;
					EventSystem.current.RaycastAll(pointer, _pointerRaycasts);
					break;

				case PointerPositionType.ScreenCenterVR:
					pointer = new PointerEventData(EventSystem.current);
					pointer.position = new Vector3(UnityEngine.XR.XRSettings.eyeTextureWidth / 2f, UnityEngine.XR.XRSettings.eyeTextureHeight / 2f, 0);
					EventSystem.current.RaycastAll(pointer, _pointerRaycasts);
					break;
			}
		}

		public static bool IsPointerOverGameObject(bool isMultiTouch) {

			PointerPositionType type = pointerPositionType;
			if (type == PointerPositionType.AutoVR)
				type = UnityEngine.XR.XRSettings.enabled ? PointerPositionType.ScreenCenterVR : PointerPositionType.EventSystem;

			switch (type) {
				case PointerPositionType.EventSystem:
					return IsPointerOverGameObject_EventSystem(isMultiTouch);

				case PointerPositionType.OculusVRController:
				case PointerPositionType.ScreenCenterVR:
					{
						UpdatePointerRaycasts();
						// True when the raycast found at least one UI hit.
						return _pointerRaycasts.Count > 0;
					}
			}

			return false;
		}

		public static bool IsPointerOverGameObject_EventSystem(bool isMultiTouch) {

			if (isMultiTouch) {
				// Multi-touch checks only the first touch's finger id; with no touches it reports
				// false.
				if (Input.touchCount > 0) {
					return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
				}

				return false;
			}

			return EventSystem.current.IsPointerOverGameObject();
		}

		public static bool IsPointerOverGameObject_EventSystem() {
			return IsPointerOverGameObject_EventSystem(false);
		}

		public static GameObject GetPointerGameObject() {

			UpdatePointerRaycasts();
			// Takes the first result, which EventSystem.RaycastAll sorts as the front-most hit.
			return _pointerRaycasts.Count > 0 ? _pointerRaycasts[0].gameObject : null;
		}

		public static List<RaycastResult> GetPointerRaycasts() {

			UpdatePointerRaycasts();
			return _pointerRaycasts;
		}

		public static T GetPointerGameObject<T>() where T : MonoBehaviour {

			UpdatePointerRaycasts();
			if (_pointerRaycasts.Count == 0) return null;

			T component = _pointerRaycasts[0].gameObject.GetComponent<T>();
			// Falls back to the parents of the hit object, so a click on a child graphic still
			// finds the component on its parent.
			if (component == null) component = _pointerRaycasts[0].gameObject.GetComponentInParent<T>();

			return component;
		}



		/* TYPES */

		public enum PointerPositionType {
			AutoVR,
			EventSystem,
			ScreenCenterVR,
			OculusVRController
		}
	}
}
