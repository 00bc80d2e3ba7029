/*
 * A list button that draws one or two 3D solar bodies inside UI rects, placing them through a
 * separate body camera, under a localized caption. Clear resets the button, and the SetType
 * methods pick a mode and a body or bodies. LateUpdate watches the rect transforms and both
 * projection matrices. When one of them changes, it works out a camera-space centre and radius for
 * each rect, then moves and scales the bodies there. The bodies spin every frame. Two pending
 * flags chain these steps: new camera-space data forces new body positions.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlanetListUIButton : MonoBehaviour {
	public enum Type {
		None,
		Body,
		SolarSystem,
		Dwarfs
	}

	public UI_Stats_Element ButtonMain;
	public UI_Stats_Element ButtonSub;

	public GameObject        IconMainBack;
	public GameObject        IconSubNext;

	public RectTransform    BodyMainRect;
	public RectTransform    BodySubRect;

	[System.NonSerialized]
	public Camera BodyCamera;
	
	[System.NonSerialized]
	public SolarBody         BodyMain;
	/// <summary>
	/// Multiplies the rect-derived radius to size the main body. Only the SetType methods change
	/// it.
	/// </summary>
	float                    BodyMainSchemSize = 1.00f;
	[System.NonSerialized]
	public SolarBody         BodySub;
	/// <summary>
	/// Sizes the sub body. None of the shown methods changes it, so it stays 0.5.
	/// </summary>
	float                    BodySubSchemSize = 0.50f;

	public TextMeshProUGUI   T_Main;
	public TextMeshProUGUI   T_Sub;
	
	public System.Action     OnButtonMain;
	public System.Action     OnButtonSub;

	public Type              type;
	
	
	Vector3                  BodyMainCameraSpaceCenter;
	float                    BodyMainCameraSpaceRadius;
	Vector3                  BodySubCameraSpaceCenter;
	float                    BodySubCameraSpaceRadius;

	/// <summary>
	/// One buffer is shared by all instances and filled again by GetWorldCorners on each
	/// conversion.
	/// </summary>
	static Vector3[]         corners = new Vector3[4];
	bool                     updatePendingCameraSpace;
	bool                     updatePendingBodiesPositions;

	/// <summary>
	/// These hold the last seen matrices for change detection. They start as default matrices, so
	/// the first LateUpdate recomputes.
	/// </summary>
	Matrix4x4                lastBodyMainRectMatrix;
	Matrix4x4                lastBodySubRectMatrix;
	Matrix4x4                lastCameraBodyProjectionMatrix;
	Matrix4x4                lastCameraUIProjectionMatrix;


	void Awake () {
		// The handlers are checked at click time, so OnButtonMain and OnButtonSub can be assigned
		// after Awake.
		ButtonMain.onClick += () => { if(OnButtonMain != null) { OnButtonMain(); }};
		ButtonSub.onClick += () => { if(OnButtonSub != null) { OnButtonSub(); }};
	
	}

	public void Clear () {
		type = Type.None;

		ButtonMain.stats.sel.v = false;
		ButtonSub.stats.sel.v = false;

		ButtonSub.gameObject.SetActive(false);
		IconMainBack.SetActive(false);
		IconSubNext.SetActive(false);

		T_Main.text = "";
		T_Sub.text = "";

		// The bodies are deactivated before their references are dropped, because nothing else
		// would hide them afterwards.
		if (BodyMain != null) { BodyMain.SetActive(false); }
		if (BodySub != null) { BodySub.SetActive(false); }
		BodyMain = null;
		BodySub = null;

		ButtonMain.enabled = false;
		ButtonMain.stats.over.v = false;
	}

	public void SetTypeBody (SolarBody body, float schemSize, bool enableSub=true) {
		
		type = Type.Body;

		BodyMain = body;
		// The axial tilt about forward is applied first and then a fixed 20 degree turn about up,
		// since the right quaternion acts first.
		BodyMain.Model.transform.rotation = Quaternion.AngleAxis(-20, Vector3.up) * Quaternion.AngleAxis(BodyMain.Calc.axialTilt, Vector3.forward);
		BodyMain.SetActive(true);
		BodyMainSchemSize = schemSize;


		ButtonMain.enabled = true;
		ButtonMain.stats.sel.v = BodyMain.Stats.sel.v;

		// With one moon, that moon is drawn as the sub body. With several, only the next icon is
		// shown. In both cases the sub button is activated.
		if (enableSub && BodyMain.PlanetSystem.Length > 0) {
			if (BodyMain.PlanetSystem.Length == 1) { //set topic for next element
				BodySub = BodyMain.PlanetSystem[0];
				BodySub.Model.transform.rotation = Quaternion.AngleAxis(-20, Vector3.up) * Quaternion.AngleAxis(BodySub.Calc.axialTilt, Vector3.forward);
				BodySub.SetActive(true);
				ButtonSub.stats.sel.v = BodySub.Stats.sel.v;
			} else {
				IconSubNext.gameObject.SetActive(true);
			}
			ButtonSub.gameObject.SetActive(true);
		}
		

		// Setting both flags makes the next LateUpdate place the new body even if no matrix
		// changed.
		updatePendingCameraSpace = true;
		updatePendingBodiesPositions = true;
		UpdateTopic();
	}

	public void SetTypeDwarfs (SolarBody body, float schemSize) {
		
		type = Type.Dwarfs;

		BodyMain = body;
		BodyMain.Model.transform.rotation = Quaternion.AngleAxis(-20, Vector3.up) * Quaternion.AngleAxis(BodyMain.Calc.axialTilt, Vector3.forward);
		BodyMain.SetActive(true);
		BodyMainSchemSize = schemSize;


		ButtonMain.enabled = true;
		ButtonMain.stats.sel.v = BodyMain.Stats.sel.v;

		updatePendingCameraSpace = true;
		updatePendingBodiesPositions = true;
		UpdateTopic();
	}

	public void SetTypeBackToSolarSystem () {
		
		type = Type.SolarSystem;

		ButtonMain.enabled = true;

		IconMainBack.gameObject.SetActive(true);

		UpdateTopic();
	}

	void UpdateTopic () {
		string topicMain = "";
		string topicSub = "";
		switch(type) {
		case Type.Body: {
			// With no main body the captions are left as they were.
			if (BodyMain == null) { return; }
			topicMain = Control.A.solarSystem.GetBodyTopic(BodyMain);
			// The sub caption uses the plural moon key when there is more than one moon.
			if (BodyMain.PlanetSystem.Length > 0) topicSub = I2.Loc.LocalizationManager.GetTranslation("objects/types/moon"+(BodyMain.PlanetSystem.Length > 1 ? "_plural": ""));
		} break;
		case Type.SolarSystem: {
			topicMain = I2.Loc.LocalizationManager.GetTranslation("objects/list/solarSystem");
		} break;
		case Type.Dwarfs: {
			// Spaces become line breaks so a multiword caption stacks.
			topicMain = I2.Loc.LocalizationManager.GetTranslation("objects/types/dwarfPlanet_plural").Replace(" ", "\n");
		} break;
		}
		T_Main.text = topicMain;
		T_Sub.text = topicSub;
	}

	void OnEnable () {
		// Removing before adding avoids a second subscription on repeated enables.
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateTopic;
		UpdateTopic();
	}

	void OnDisable () {
		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopic;
	}

	void LateUpdate () {
		
		// BodyCamera is not serialized and is read here every frame, so code must assign it before
		// the first LateUpdate.
		if (lastBodyMainRectMatrix != BodyMainRect.localToWorldMatrix
			|| lastBodySubRectMatrix != BodySubRect.localToWorldMatrix
			|| lastCameraBodyProjectionMatrix != BodyCamera.projectionMatrix
			|| lastCameraUIProjectionMatrix != Control.A.camera.Camera_UI.projectionMatrix) {
			lastBodyMainRectMatrix = BodyMainRect.localToWorldMatrix;
			lastBodySubRectMatrix = BodySubRect.localToWorldMatrix;
			lastCameraBodyProjectionMatrix = BodyCamera.projectionMatrix;
			lastCameraUIProjectionMatrix = Control.A.camera.Camera_UI.projectionMatrix;
			updatePendingCameraSpace = true;
		}

		if (updatePendingCameraSpace) {
			updatePendingCameraSpace = false;
			updatePendingBodiesPositions = true;

			// An inactive rect is skipped and keeps its previous centre and radius.
			if (BodyMainRect.gameObject.activeInHierarchy) {
				CornersToCameraSpace(BodyMainRect, BodyCamera, out BodyMainCameraSpaceCenter, out BodyMainCameraSpaceRadius);
			}
			if (BodySubRect.gameObject.activeInHierarchy) {
				CornersToCameraSpace(BodySubRect, BodyCamera, out BodySubCameraSpaceCenter, out BodySubCameraSpaceRadius);
			}
		}
		if (updatePendingBodiesPositions) {
			updatePendingBodiesPositions = false;

			if (BodyMain != null) {
				BodyMain.transform.position = BodyMainCameraSpaceCenter;
				// For example, a radius of 2 with a schem size of 0.5 gives a model scale of 1×
				// the body's unit scale vector.
				BodyMain.Model.transform.localScale = BodyMain.Calc.GetScaleVectorOne() * BodyMainSchemSize * BodyMainCameraSpaceRadius;
				BodyMain.transform.hasChanged = true;
			}
			if (BodySub != null) {
				BodySub.transform.position = BodySubCameraSpaceCenter;
				BodySub.Model.transform.localScale = BodySub.Calc.GetScaleVectorOne() * BodySubSchemSize * BodySubCameraSpaceRadius;
				BodySub.transform.hasChanged = true;
			}
		}

		if (BodyMain != null) {
			// The model turns 25 degrees per second about its own up axis.
			BodyMain.Model.transform.rotation *= Quaternion.AngleAxis(Time.deltaTime*25f, Vector3.up);
		}
		if (BodySub != null) {
			BodySub.Model.transform.rotation *= Quaternion.AngleAxis(Time.deltaTime*25f, Vector3.up);
		}
	}

	public static void CornersToCameraSpace (RectTransform rt, Camera camera, out Vector3 center, out float radius) {
		rt.GetWorldCorners(PlanetListUIButton.corners);
		// GetWorldCorners returns bottom-left, top-left, top-right, bottom-right. So 0→3 is the
		// width, 0→1 is the height, and longX means the rect is wider than tall.
		bool longX = Vector3.Distance(corners[0], corners[3]) > Vector3.Distance(corners[0], corners[1]);
		Vector3 cornerCenter = Vector3.Lerp(corners[0], corners[2], 0.5f);
		// This takes the midpoint of the longer edge, so its distance to the centre is half the
		// shorter side. A 200×100 rect gives a radius matching 50, which fits inside the rect.
		Vector3 cornerSide = Vector3.Lerp(corners[0], corners[longX?3:1], 0.5f);
		cornerCenter = Control.A.camera.Camera_UI.WorldToScreenPoint(cornerCenter);
		cornerSide = Control.A.camera.Camera_UI.WorldToScreenPoint(cornerSide);
		// Both screen points are unprojected 100 units in front of the body camera, so the centre
		// and radius are world values at that depth.
		cornerCenter.z = 100;
		cornerSide.z = 100;
		cornerCenter = camera.ScreenToWorldPoint(cornerCenter);
		cornerSide = camera.ScreenToWorldPoint(cornerSide);
		center = cornerCenter;
		radius = Vector3.Distance(cornerCenter, cornerSide);
	}
}
