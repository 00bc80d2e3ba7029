/*
 * Sizes and orients a quad against its camera on each pending view update: scale is ScreenSizeMult
 * times ScreenSizePX divided by CameraControl.CameraQuadSizePX at the current camera distance, and
 * rotation copies the camera's. Setters flag an update only when a value actually changes.
 */
using System;
using UnityEngine;

public class QuadParticle : ObjectViewUpdater {
	public float ScreenSizePX = DefaultQuadSize;
	[NonSerialized]
	public float ScreenSizeMult = 1;
	private static float DefaultQuadSize = 8;
	private void Awake() {
		// This forces a scale on the first LateUpdate even if nothing moved.
		updatePending = true;
	}
	public void SetScreenSize(float _ScreenSize) {
		if (ScreenSizePX == _ScreenSize)
			return;
		ScreenSizePX = _ScreenSize;
		updatePending = true;
	}
	public void SetScreenSizeMult(float _ScreenSizeMult) {
		if (ScreenSizeMult == _ScreenSizeMult)
			return;
		ScreenSizeMult = _ScreenSizeMult;
		updatePending = true;
	}
	public void SetDefaultScreenSizes() {
		ScreenSizePX = DefaultQuadSize;
		updatePending = true;
	}
	protected override void UpdateOnChange() {
		float distance = Vector3.Distance(transform.position, camera.transform.position);
		// Clamping keeps a zero distance out of the size calculation when the quad sits on the
		// camera.
		if (distance < 0.001f)
			distance = 0.001f;
		transform.localScale = Vector3.one * ScreenSizeMult * (ScreenSizePX / CameraControl.CameraQuadSizePX(camera, distance));
		transform.rotation = camera.transform.rotation;
	}
}
