/*
 * Scales a Unity canvas from the screen size, the screen DPI and a user multiplier, and writes the
 * result into the CanvasScaler on the same object. It recomputes on the first frame or enable
 * after the screen size differs from the last one seen. It also recomputes whenever manualScale
 * raises its change event, which Awake subscribes to.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasScalerAdvanced : MonoBehaviour {
	public float						baseScale = 0.7f;
	public float						baseReferenceDPI = 130;

	public ActionValue<float>			manualScale => _manualScale;
	public ActionValue<float>			screenScale => _screenScale;
	public ActionValue<float>			_manualScale = new ActionValue<float>(1);
	private ActionValue<float>			_screenScale = new ActionValue<float>(1);

	private float						screenWidth;
	private float						screenHeight;

	private void Awake () {
		manualScale.change += UpdateCanvasScale;
	}

	private void Update () {
		if (screenWidth != Screen.width || screenHeight != Screen.height) {
			UpdateCanvasScale();
		}
	}

	private void OnEnable () {
		if (screenWidth != Screen.width || screenHeight != Screen.height) {
			UpdateCanvasScale();
		}
	}

	public void UpdateCanvasScale () {
		screenWidth = Screen.width;
		screenHeight = Screen.height;

		float scale = 1;
		float dpiScale = 1;

		float dpi = Screen.dpi;
		// A DPI below 96, including the 0 Unity reports when DPI is unknown, counts as 96, so
		// dpiScale is never below 1.
		if (dpi < 96) {
			dpi = 96;
		}

		// Example: on a 1600x900 screen the ratio is min(2.0, 1.8) = 1.8, which is clamped to 1.1.
		// At 192 DPI dpiScale is 2, so with manual scale 1 screenScale is 2.2 and scaleFactor is
		// 0.7 * 2.2 = 1.54.
		scale = Mathf.Min(screenWidth / 800.0f, screenHeight / 500.0f);
		scale = Mathf.Clamp(scale, 0.7f, 1.1f);
		dpiScale = dpi / 96.0f;

		_screenScale.v = scale * dpiScale * _manualScale.v;

		float _scaleFactor = baseScale * _screenScale.v;
		// This divides by the clamped size scale and the manual scale but not by DPI, and it is
		// capped at 200 below.
		float _referencePixelsPerUnit = baseReferenceDPI / (scale * _manualScale.v);

		if (_referencePixelsPerUnit > 200) {
			_referencePixelsPerUnit = 200;
		}

		CanvasScaler canvasScaler = GetComponent<CanvasScaler>();
		canvasScaler.scaleFactor = _scaleFactor;
		canvasScaler.referencePixelsPerUnit = _referencePixelsPerUnit;
	}
}
