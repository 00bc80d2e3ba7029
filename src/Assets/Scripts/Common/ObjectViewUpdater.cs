/*
 * Refreshes a component's view after its transform moves, its layer changes, or one of its cameras
 * appears in Control.A.camera.CamerasBaseUpdate. A pending flag collects these triggers during
 * LateUpdate. The flag is consumed only when the chosen camera is active and enabled; then
 * UpdateOnChange runs, followed by OnUpdateView. The camera list is rebuilt from the object via
 * Control.A.camera.GetObjectCameras whenever the layer changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectViewUpdater : MonoBehaviour {
	[NonSerialized]
	private Camera _camera;
	/// <summary>
	/// The getter returns the first match in this order: the explicitly set camera, the first
	/// active listed camera, the first listed camera, then null.
	/// </summary>
	public Camera camera {
		get {
			if (_camera != null)
				return _camera;
			foreach (Camera c in cameras)
				if (c.isActiveAndEnabled)
					return c;
			if (cameras.Count > 0)
				return cameras[0];
			return null;
		}
		set {
			_camera = value;
			UpdateCameras();
		}
	}
	[NonSerialized]
	public List<Camera> cameras = new List<Camera>();
	[NonSerialized]
	private int lastLayer = -1;
	[NonSerialized]
	public Camera cameraNearestClipPlane;
	protected bool updatePending = false;
	public delegate void OnUpdateEventHandler();
	public event OnUpdateEventHandler OnUpdateView;
	public void UpdateCameras() {
		lastLayer = gameObject.layer;
		cameras = Control.A.camera.GetObjectCameras(gameObject);
		// The explicitly set camera stays in the list even if the layer lookup omits it, so the
		// nearest-clip search and the trigger check include it.
		if (_camera != null && cameras.IndexOf(_camera) == -1)
			cameras.Add(_camera);
		cameraNearestClipPlane = null;
		foreach (Camera C in cameras)
			if (cameraNearestClipPlane == null || C.nearClipPlane < cameraNearestClipPlane.nearClipPlane)
				cameraNearestClipPlane = C;
	}
	protected virtual void LateUpdate() {
		if (transform.hasChanged)
			updatePending = true;
		// Resetting hasChanged here means the next frame only reports movement made after this
		// point.
		transform.hasChanged = false;
		Camera cam = camera;
		if (lastLayer != gameObject.layer || cameras == null) {
			UpdateCameras();
			cam = camera;
			updatePending = true;
		} else if (!updatePending) {
			if (Control.A.camera.CamerasBaseUpdate.IndexOf(cam) != -1) {
				updatePending = true;
			}
			else {
				foreach (Camera C in cameras) {
					if (Control.A.camera.CamerasBaseUpdate.IndexOf(C) != -1) {
						updatePending = true;
						break;
					}
				}
			}
		}
		// Without an active camera the flag stays set, so the update runs on the first frame a
		// camera becomes active.
		if (updatePending && cam != null && cam.isActiveAndEnabled) {
			updatePending = false;
			UpdateOnChange();
			if (OnUpdateView != null)
				OnUpdateView();
		}
	}
	protected virtual void UpdateOnChange() {

	}
}
