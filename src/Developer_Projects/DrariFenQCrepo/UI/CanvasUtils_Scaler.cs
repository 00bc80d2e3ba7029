/*
 * Computes a CanvasScaler scale factor from screen size, screen DPI and two manual multipliers,
 * and caches each piece for reading through properties. Nothing updates by itself: the values
 * change only when UpdateCanvasScale is called, so callers must call it again after a resize or
 * after changing the manual scales.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DrariFen.UI {

	[RequireComponent(typeof(CanvasScaler))]
	public class CanvasUtils_Scaler : MonoBehaviour {

		[SerializeField] private float baseScaleFactor = 0.7f;
		[SerializeField] private float pixelReferenceDPI = 130;

		[NonSerialized] public float manualScale = 1;
		[NonSerialized] public float manualScaleFromView = 1;

		private CanvasScaler canvasScaler;

		private float _deviceScale = 1;
		private float _dpiScale = 1;
		private float _scale = 1;
		private float _screenWidth = Screen.width;
		private float _screenHeight = Screen.height;
		private float _screenDPI = 96;

		public float deviceScale { get { return _deviceScale; } }
		public float dpiScale { get { return _dpiScale; } }
		public float scale { get { return _scale; } }
		public float screenWidth { get { return _screenWidth; } }
		public float screenHeight { get { return _screenHeight; } }
		public float screenDPI { get { return _screenDPI; } }

		public void UpdateCanvasScale() {

			_screenWidth = ScreenWidth;
			_screenHeight = ScreenHeight;
			// Screen.dpi returns 0 when unknown, and the floor of 96 keeps dpiScale at 1 or more.
			_screenDPI = Mathf.Max(96, Screen.dpi);

			//compute own scale (without including dpi!)
			_deviceScale = Mathf.Min(_screenWidth / 1000, _screenHeight / 600);
			// Example: 1920x1080 gives min(1.92, 1.8) = 1.8, clamped to 1; 800x480 gives 0.8;
			// 500x300 gives 0.5, clamped to 0.6.
			_deviceScale = Mathf.Clamp(_deviceScale, 0.6f, 1f);

			//compute dpi scale (from 96 which is baseline)
			_dpiScale = _screenDPI / 96;

			//compute final scale
			_scale = _deviceScale * _dpiScale * manualScale * manualScaleFromView;

			//pixel reference for crisp textures
			if (canvasScaler == null)
				canvasScaler = GetComponent<CanvasScaler>();

			// Example: 192 DPI gives dpiScale 2, so with the other factors at 1, the scale factor
			// is 0.7 * 2 = 1.4.
			canvasScaler.scaleFactor = baseScaleFactor * _scale;
			// Smaller device or manual scales raise the pixels per unit, capped at 200. For
			// instance, deviceScale 0.6 gives 130 / 0.6 ≈ 216.7, which is capped to 200.
			canvasScaler.referencePixelsPerUnit = Mathf.Min(200, pixelReferenceDPI / (_deviceScale * manualScale));
		}

		public static float ScreenWidth {
			get {
				return Screen.width;
			}
		}

		public static float ScreenHeight {
			get {
				return Screen.height;
			}
		}
	}
}
