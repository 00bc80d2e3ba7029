/*
 * Tilts a panel for a 2.5D look. Top and bottom panels get a fixed tilt in Awake. Left and right
 * panels are turned about the vertical axis toward the origin with an added skew, and this is
 * recomputed in LateUpdate only when the screen size changes.
 */
using UnityEngine;

public class TechUI_25D_PanelRotate : MonoBehaviour
{
	public float Rotation25D = 25.0f;
	public enum Align25D
	{
		Left,
		Top,
		Right,
		Bottom
	};
	public Align25D Align;

	void Awake()
	{
		if (Align == Align25D.Top || Align == Align25D.Bottom)
		{
			this.transform.rotation = Quaternion.AngleAxis(Rotation25D, Align == Align25D.Top ? Vector3.left : Vector3.right);
		}

	}
	void Update25D()
	{
		this.transform.LookAt(Vector3.zero, Vector3.up);

		float rotation = this.transform.rotation.eulerAngles.y;
		rotation += 180; // Face camera
		if (Align == Align25D.Left || Align == Align25D.Bottom)
		{
			rotation += Rotation25D * -1; // Adjust 3D skew rotation
		}
		else
		{
			rotation += Rotation25D; // Adjust 3D skew rotation
		}
		// The angle is wrapped into the range -180 to 180, then clamped just short of ±90 so the
		// panel never turns edge-on. For example, 30 + 180 + 25 = 235 wraps to -125 and clamps to
		// -89.9.
		if (rotation > 180)
			rotation -= 360;
		if (rotation < -180)
			rotation += 360;

		if (rotation < -89.9f)
			rotation = -89.9f;
		if (rotation > 89.9f)
			rotation = 89.9f;
		this.transform.rotation = Quaternion.AngleAxis(rotation, Vector3.up);

		// Width scales by the inverse of the horizontal-to-vertical FOV ratio, so wider screens
		// get narrower panels.
		this.transform.localScale = new Vector3(1 / cameraFOVAspect * 1.25f, 1, 1);
	}

	float cameraHorizontalFOV;
	float cameraFOVAspect;
	float screenWidth, screenHeight;
	void LateUpdate()
	{
		if (Align == Align25D.Left || Align == Align25D.Right)
		{
			Camera cam = Control.A.camera.Camera_UI;
			if (cam == null)
				return;

			float screenWidth = DrariFen.UI.CanvasUtils_Scaler.ScreenWidth;
			float screenHeight = DrariFen.UI.CanvasUtils_Scaler.ScreenHeight;

			if (this.screenWidth != screenWidth || this.screenHeight != screenHeight)
			{
				this.screenWidth = screenWidth;
				this.screenHeight = screenHeight;

				// Horizontal FOV comes from the vertical FOV and the aspect ratio; 60° vertical at
				// 16:9 gives about 91.5°, a ratio near 1.53. The ratio must be set before
				// Update25D reads it.
				cameraHorizontalFOV = 2.0f * Mathf.Atan(Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad) * cam.aspect) * Mathf.Rad2Deg;
				cameraFOVAspect = cameraHorizontalFOV / cam.fieldOfView;

				// Recalculate 2.5D panel positions
				Update25D();
			}
		}
	}
}
