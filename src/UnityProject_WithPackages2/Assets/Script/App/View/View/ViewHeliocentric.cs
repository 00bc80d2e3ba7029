/*
 * Runs the heliocentric solar-system view. On enable it turns on the solar-system, skybox and star
 * cameras and installs position and scale overrides on the bodies, built on AU_SIZE. It also
 * subscribes to selection, date, zoombar and option events; on disable it unsubscribes and
 * restores the saved clip planes. Input handlers only set zoom targets and the updatePending flag,
 * and LateUpdate then applies any queued cameraAction and turns the current zoom into a camera
 * distance. From that distance it drives the zoombar, distance title, handle and orbit opacities,
 * Kuiper belt fade, clip planes and camera positions. Zooming past 1 hands control to the
 * near-stars view, carrying over rotation and leftover zoom.
 */
using UnityEngine;

public class ViewHeliocentric : ViewConstruct
{
	public const string ID = "heliocentric";

	/// <summary>
	/// Scene units per AU; the static fields below are computed from it once, when the type
	/// initializes, so changing it later does not update them.
	/// </summary>
	public static float AU_SIZE = 10.0f;
	public static float SOLARCAMERA_DIST_MIN = AU_SIZE * 1.0f;
	public static float SOLARCAMERA_DIST_MAX = AU_SIZE * 3000.0f;
	public static float SOLARCAMERA_DIST_INNER = AU_SIZE * 2.0f;
	public static float SOLARCAMERA_DIST_OUTER = AU_SIZE * 200.0f;
	/// <summary>
	/// Zoom levels for the inner and outer presets come from distances over the same min/max range
	/// that LateUpdate uses with CalculateDistanceFromZoom, so preset zooms and displayed distances
	/// stay consistent.
	/// </summary>
	public static float SOLARCAMERA_ZOOM_INNER = CameraOrbitMotion.CalculateZoomFromDistance(SOLARCAMERA_DIST_MIN, SOLARCAMERA_DIST_MAX, SOLARCAMERA_DIST_INNER);
	public static float SOLARCAMERA_ZOOM_OUTER = CameraOrbitMotion.CalculateZoomFromDistance(SOLARCAMERA_DIST_MIN, SOLARCAMERA_DIST_MAX, SOLARCAMERA_DIST_OUTER);
	public static float SOLARCAMERA_ZOOM_INNER_FROMOUTER = ViewHeliocentric.SOLARCAMERA_ZOOM_INNER + 0.1f;
	public static float SOLARCAMERA_ZOOM_INNER_FROMINNER = 0.02f;

	public Options_View_Heliocentric options;
	public CameraOrbitMotion orbitMotion;
	public CameraOrbitMotionFinder orbitMotionFinder;
	public Material materialSkybox;
	public ControlUI_Zoombar zoombar;
	public ControlUI_ScreenTopics screenTopics;
	public GroundGrid groundGrid;
	public CameraAction cameraAction;
	public CameraActionMotion cameraActionMotion;

	/// <summary>
	/// Both constructors call this. The tween starts at 1, which OverrideBodyScale treats as fully
	/// schematic sizes, and it gets separate durations and eases for its two directions.
	/// </summary>
	void Construct()
	{
		this.bodySizesLarge.Set(1.0f, false);
		this.bodySizesLarge.duration0 = 0.3f;
		this.bodySizesLarge.duration1 = 0.4f;
		this.bodySizesLarge.ease0 = DG.Tweening.Ease.Linear;
		this.bodySizesLarge.ease1 = DG.Tweening.Ease.OutQuad;
	}
	[System.NonSerialized]
	public SimpleTweenValue bodySizesLarge = new SimpleTweenValue();
	/// <summary>
	/// -1 means the clip planes have not been saved yet. OnEnable fills them, OnDisable restores
	/// them only when saved, and LateUpdate uses them as the far-plane floor and the near/far
	/// ratio.
	/// </summary>
	float saveSolarCameraClipNear = -1.0f;
	float saveSolarCameraClipFar = -1.0f;

	/// <summary>
	/// LateUpdate does its work only while this is true and then clears it, so any code that
	/// changes camera state or queues a cameraAction must also set it.
	/// </summary>
	[System.NonSerialized]
	public bool updatePending = true;

	public ViewHeliocentric(string id) : base(id)
	{
		Construct();
	}

	public ViewHeliocentric() : base(ViewHeliocentric.ID)
	{
		Construct();
	}

	void Awake()
	{
		// Orbit and zoom changes only flag an update; the camera is placed later, in LateUpdate.
		this.orbitMotion.OnOrbitAndZoom += OnOrbitMotion;		// Orbit
		this.orbitMotion.OnUserTriggerZoom += OnOrbitMotionTriggerZoom;
		// Overshoot is enabled only at the upper end, where OnOrbitMotionZoomOvershoot hands off
		// to the near-stars view.
		this.orbitMotion.EnableZoomOvershoot0 = false;
		this.orbitMotion.EnableZoomOvershoot1 = true;
		this.orbitMotion.OnZoomOvershoot += this.OnOrbitMotionZoomOvershoot;
		this.UpdateOrbitMotionZoomStepDistance();

		// The finder stays off until FindObjectBase enables it.
		this.orbitMotionFinder.enabled = false;
	}

	public void UpdateOrbitMotionZoomStepDistance()
	{
		// The zoom step comes from the same distance range. GotoStarsNear and OnZoombarButton1 use
		// the ratio of this step to the near-stars view's step to convert zoom amounts between the
		// two views.
		this.orbitMotion.UpdateZoomStepFromDistanceRange(SOLARCAMERA_DIST_MIN, SOLARCAMERA_DIST_MAX, 0.35f);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Solar System Cameras on
		//	- Solar System Camera
		//	- Skysphere Camera
		Control.A.camera.Camera_SolarSystem.gameObject.SetActive(true);
		Control.A.camera.Camera_Skybox.gameObject.SetActive(true);
		Control.A.camera.Camera_Stars.gameObject.SetActive(true);
		// Reset here; LateUpdate moves it back out along the view direction.
		Control.A.camera.Camera_Stars.transform.position = Vector3.zero;

		RenderSettings.ambientIntensity = 0.25f;

		Control.A.solarSystem.SunFlare.Size = 150.0f;

		// Skybox
		Control.A.camera.SetSkybox(this.materialSkybox);
		// bodies on
		//	- belts
		//	- sun, planets
		//	- asteroids
		//	- comets
		Control.A.solarSystem.asteroidBelt.SetActive(true);
		Control.A.solarSystem.kuiperBelt.SetActive(true);
		Control.A.solarSystem.Sun.SetActive(true);
		// The Sun gets only a scale override. Planets, dwarfs and the Moon below also get their
		// positions overridden, and comets get a fixed scale.
		Control.A.solarSystem.Sun.Calc.OverrideScale = this.OverrideBodyScale;
		Control.A.solarSystem.Sun.Quad.SetScreenSize(16.0f);
		foreach (SolarBody bod in Control.A.solarSystem.Planets)
		{
			bod.Calc.OverridePosition = OverridePlanetPosition;
			bod.Calc.OverrideScale = this.OverrideBodyScale;
		}
		foreach (SolarBody bod in Control.A.solarSystem.Dwarfs)
		{
			bod.Calc.OverridePosition = OverridePlanetPosition;
			bod.Calc.OverrideScale = this.OverrideBodyScale;
		}
		foreach (SolarBody bod in Control.A.solarSystem.Comets)
		{
			bod.Calc.OverridePosition = OverridePlanetPosition;
			bod.Calc.OverrideScale = this.OverrideCometScale;
		}

		// Moon
		Control.A.solarSystem.Moon.SetActive(true);
		Control.A.solarSystem.Moon.SetLayer(LayerMask.NameToLayer("SolarSystem"));
		// The Moon keeps only its direction and is placed at a fixed schematic distance (see
		// OverrideMoonPosition).
		Control.A.solarSystem.Moon.Calc.OverridePosition = OverrideMoonPosition;
		Control.A.solarSystem.Moon.Calc.OverrideScale = OverrideBodyScale;

		Control.A.solarSystem.ForceOrbitVisibilitiesFromSelection(true);
		Control.A.solarSystem.Moon.SetForceOrbitVisibilityFromSelection(false);

		// Body Size
		this.bodySizesLarge.change -= this.OnBodySizesLarge;
		// Handlers are always removed before being added, so repeated enables leave one
		// subscription each.
		this.bodySizesLarge.change += this.OnBodySizesLarge;

		// Save camera settings
		this.saveSolarCameraClipNear = Control.A.camera.Camera_SolarSystem.nearClipPlane;
		// These are saved before LateUpdate starts overwriting the clip planes each update.
		this.saveSolarCameraClipFar = Control.A.camera.Camera_SolarSystem.farClipPlane;

		// Selection
		Control.A.solarSystem.Selection.selectable = true;
		Control.A.solarSystem.Selection.enableDrag = true;
		Control.A.solarSystem.Selection.bodyDrag.change -= this.OnBodyDragChange;
		Control.A.solarSystem.Selection.bodyDrag.change += this.OnBodyDragChange;
		Control.A.solarSystem.Selection.bodyOverPendingDrag.change -= this.OnBodyDragChange;		// Needed when we select a body and let go of the universe drag - at this point we are finding the sel thing pending
		Control.A.solarSystem.Selection.bodyOverPendingDrag.change += this.OnBodyDragChange;		// ..because we need to turn off events after the drag ends but before the find ends
		// The Sun is never draggable.
		Control.A.solarSystem.Selection.notDraggable.Add(Control.A.solarSystem.Sun);

		// Initializes orbit EventsEnabled from the current drag state.
		this.OnBodyDragChange();

		// Comets
		Control.A.solarSystem.Selection.bodySel.change -= this.CheckCometCollisions;
		Control.A.solarSystem.Selection.bodySel.change += this.CheckCometCollisions;
		Control.A.date.OnUpdateDate -= this.CheckCometCollisions;
		// The check also runs on date changes, because bodies move with the date.
		Control.A.date.OnUpdateDate += this.CheckCometCollisions;

		// Zoombar
		this.zoombar.value.change -= this.OnZoombarValueChange;
		this.zoombar.value.change += this.OnZoombarValueChange;
		this.zoombar.sliderControl.drag.change -= this.OnZoombarDragChange;
		this.zoombar.sliderControl.drag.change += this.OnZoombarDragChange;
		this.zoombar.onClickButton0 -= this.OnZoombarButton0;
		this.zoombar.onClickButton0 += this.OnZoombarButton0;
		this.zoombar.onClickButton1 -= this.OnZoombarButton1;
		this.zoombar.onClickButton1 += this.OnZoombarButton1;

		// Zoombar Topics
		this.zoombar.topics.spacing = 10.0f;
		this.zoombar.topics.ClearTopics();
		this.zoombar.topics.AddTopicLocalized("ui/view/innerSystem");
		this.zoombar.topics.AddTopicLocalized("ui/view/outerSystem");

		// Options
		this.options.RemoveListeners();
		this.options.AddListeners();
		this.options.UpdateValues();

		// Solar System
		Control.A.solarSystem.UpdateDate();
		// Applies the current tween value to body and belt scales after positions are updated for
		// the date.
		this.OnBodySizesLarge();

		// Controls
		this.orbitMotion.ZoomSpeedMult = 1.0f;

		// Update
		this.updatePending = true;
	}

	protected override void OnDisable()
	{
		this.screenTopics.Clear();

		// Restores only if OnEnable actually saved values.
		if (saveSolarCameraClipNear != -1.0f)
		{
			Control.A.camera.Camera_SolarSystem.nearClipPlane = saveSolarCameraClipNear;
			Control.A.camera.Camera_SolarSystem.farClipPlane = saveSolarCameraClipFar;
		}

		Control.A.solarSystem.Selection.bodyDrag.change -= this.OnBodyDragChange;
		Control.A.solarSystem.Selection.bodyOverPendingDrag.change -= this.OnBodyDragChange;

		// Clears the quad-hide value LateUpdate writes, for inner and outer planets.
		foreach (SolarBody bod in Control.A.solarSystem.PlanetsInner)
		{
			bod.SetQuadHideDistancePercent(0.0f);
		}
		foreach (SolarBody bod in Control.A.solarSystem.PlanetsOuter)
		{
			bod.SetQuadHideDistancePercent(0.0f);
		}

		this.bodySizesLarge.change -= this.OnBodySizesLarge;
		// Unsubscribes before stopping, so stopping the tween does not rescale bodies after the
		// view is off.
		this.bodySizesLarge.Stop(true);

		Control.A.solarSystem.Selection.bodySel.change -= this.CheckCometCollisions;
		Control.A.date.OnUpdateDate -= this.CheckCometCollisions;

		this.zoombar.value.change -= this.OnZoombarValueChange;
		this.zoombar.sliderControl.drag.change -= this.OnZoombarDragChange;
		this.zoombar.onClickButton0 -= this.OnZoombarButton0;
		this.zoombar.onClickButton1 -= this.OnZoombarButton1;

		this.options.RemoveListeners();

		base.OnDisable();
	}

	/// <summary>
	/// Scales the calculated position by AU_SIZE; with AU_SIZE 10, (1,0,0) becomes (10,0,0).
	/// </summary>
	public static Vector3 OverridePlanetPosition(Vector3 Position, CalcOrbital Calc)
	{
		return Position * ViewHeliocentric.AU_SIZE;
	}
	public static Vector3 OverrideMoonPosition(Vector3 Position, CalcOrbital Calc)
	{
		// The real distance is dropped: the Moon sits at 0.15 × AU_SIZE = 1.5 units along its
		// direction.
		return Position.normalized * ViewHeliocentric.AU_SIZE * 0.15f;
	}

	// schematic sizes:
	public float GetSchemSize(CalcOrbital calc)
	{
		float sMult = 1.0f;
		float pMult = 1.5f;

		if (calc == Control.A.solarSystem.Sun.Calc) return sMult * 2.2f;
		if (calc == Control.A.solarSystem.Mercury.Calc) return sMult * 0.5f;
		if (calc == Control.A.solarSystem.Venus.Calc) return sMult * 0.95f;
		if (calc == Control.A.solarSystem.Earth.Calc) return sMult * 1.0f;
		if (calc == Control.A.solarSystem.Mars.Calc) return sMult * 0.7f;

		if (calc == Control.A.solarSystem.Jupiter.Calc) return pMult * 1.0f;
		if (calc == Control.A.solarSystem.Saturn.Calc) return pMult * 0.9f;
		if (calc == Control.A.solarSystem.Uranus.Calc) return pMult * 0.8f;
		if (calc == Control.A.solarSystem.Neptune.Calc) return pMult * 0.8f;

		if (calc == Control.A.solarSystem.Moon.Calc) return sMult * 0.22f;
		if (calc == Control.A.solarSystem.Ceres.Calc) return sMult * 0.5f;
		if (calc == Control.A.solarSystem.Eris.Calc) return sMult * 0.5f;
		if (calc == Control.A.solarSystem.Haumea.Calc) return sMult * 0.5f;
		if (calc == Control.A.solarSystem.Makemake.Calc) return sMult * 0.5f;
		if (calc == Control.A.solarSystem.Pluto.Calc) return sMult * 0.5f;
			
		return 1.0f;
	}

	public Vector3 OverrideBodyScale(CalcOrbital Calc)
	{
		// At exactly 0 or 1 the realistic or schematic formula is used. In between, the scale
		// lerps from radius × AU_SIZE to the schematic size; for Earth at 0.5 that is the midpoint
		// of radius×10 and 1.0.
		float t = this.bodySizesLarge.v;
		if (t == 0.0f)
			return OverrideBodyScaleRealistic(Calc);
		if (t == 1.0f)
			return OverrideBodyScaleSchematic(Calc);
		return Calc.GetScaleVectorOne() * Mathf.Lerp(Calc.radius * ViewHeliocentric.AU_SIZE, this.GetSchemSize(Calc), this.bodySizesLarge.v);
	}

	public static Vector3 OverrideBodyScaleSchematic(CalcOrbital Calc)
	{
		// It is static, so it reaches the schematic table through the shared view_heliocentric
		// instance.
		return Calc.GetScaleVectorOne() * ControlSSS3.A.view_heliocentric.GetSchemSize(Calc);
	}

	public static Vector3 OverrideBodyScaleRealistic(CalcOrbital Calc)
	{
		return Calc.GetScaleVectorRadius() * ViewHeliocentric.AU_SIZE;
	}

	public void OnBodySizesLarge()
	{
		Control.A.solarSystem.UpdateBodiesScale();
		// The belts follow the same tween value as the bodies.
		Control.A.solarSystem.asteroidBelt.SetScale(this.bodySizesLarge.v);
		Control.A.solarSystem.kuiperBelt.SetScale(this.bodySizesLarge.v);
	}

	public Vector3 OverrideCometScale(CalcOrbital Calc)
	{
		// Comets keep a fixed 0.3 regardless of the size tween.
		return Vector3.one * 0.3f;
	}

	void OnOrbitMotion()
	{
		this.updatePending = true;
	}

	void OnOrbitMotionZoomOvershoot()
	{
		// When zooming into solar system view, if we get zoomed beyond the center of solar system,
		// jump to solar system near stars view to continue zooming
		if (this.orbitMotion.ZoomFinal > 1.0f)
		{
			this.GotoStarsNear();
		}
	}

	void OnOrbitMotionTriggerZoom()
	{
		// Any user zoom drops the speed boost set by the zoombar buttons or the slider drag.
		this.orbitMotion.ZoomSpeedMult = 1.0f;
	}

	void OnZoombarDragChange()
	{
		// The speed is tripled while the slider is being dragged.
		this.orbitMotion.ZoomSpeedMult = this.zoombar.sliderControl.drag.v ? 3.0f : 1.0f;
	}

	void OnZoombarValueChange()
	{
		// The slider value becomes the zoom target directly.
		this.orbitMotion.ZoomFinal = this.zoombar.value.v;
		this.updatePending = true;
	}

	void OnZoombarButton0()
	{
		// Targets the low end of the zoom range at double speed.
		this.orbitMotion.ZoomFinal = 0.0f;
		this.orbitMotion.ZoomSpeedMult = 2.0f;
		this.updatePending = true;
	}

	void OnZoombarButton1()
	{
		// Targets past 1 so the overshoot handler can hand off. GotoStarsNear converts the excess
		// back as (ZoomFinal − 1) × starsStep / thisStep, which comes to 0.6 of near-stars zoom.
		this.orbitMotion.ZoomFinal = 1.0f + 0.6f * (this.orbitMotion.ZoomStep / ControlSSS3.A.view_starsNear.orbitMotion.ZoomStep);
		this.orbitMotion.ZoomSpeedMult = 2.0f;
		this.updatePending = true;
	}

	void GotoStarsNear()
	{
		ViewStarsNear view_starsn = ControlSSS3.A.view_starsNear;
		float tf_overshoot = 0.0f;		// Keep some left over for the next view zoom
		float tf_zoomMult = this.orbitMotion.ZoomSpeedMult;		// If the user was holding down zoom speed, use it in the next view

		if (this.orbitMotion.ZoomFinal > 1.0f)
		{
		 	// Leftover zoom is rescaled into near-stars zoom units and clamped to 0..1.
		 	tf_overshoot = Mathf.Clamp01((this.orbitMotion.ZoomFinal - 1.0f) * (view_starsn.orbitMotion.ZoomStep / this.orbitMotion.ZoomStep));
		}

		// This view is parked at the top of its range and stopped before the UI switches views.
		this.orbitMotion.Zoom = 1.0f;
		this.orbitMotion.Stop(false);

		ControlSSS3.A.ui.SetViewStarsNear();

		view_starsn.UpdateOrbitMotionZoomStepDistance();
		view_starsn.orbitMotion.SetRotation(this.orbitMotion.Rotation);
		// The near-stars view starts at zoom 0 immediately and then continues toward the
		// carried-over target at the same speed multiplier.
		view_starsn.orbitMotion.SetZoom(0.0f, true);
		view_starsn.orbitMotion.ZoomFinal = tf_overshoot;
		view_starsn.orbitMotion.ZoomSpeedMult = tf_zoomMult;
	}

	/// <summary>
	/// The From variants are start points offset from the InnerPlanets/OuterPlanets targets;
	/// LateUpdate snaps to one and then tweens to the target.
	/// </summary>
	protected enum OrbitMotionPreset
	{
		InnerPlanets,
		InnerPlanetsFromOuter,
		InnerPlanetsFromInner,
		OuterPlanets,
		OuterPlanetsFromOuter,
		OuterPlanetsFromInner
	}

	/// <summary>
	/// With tween false, zoom and rotation are set immediately and motion is stopped. For example,
	/// InnerPlanetsFromOuter followed by InnerPlanets snaps to ZOOM_INNER + 0.1 and then tweens
	/// down to ZOOM_INNER.
	/// </summary>
	void SetOrbitMotionPreset(OrbitMotionPreset preset, bool updateRotation, bool tween)
	{
		float zFinal = 0.0f;
		switch (preset)
		{
			case OrbitMotionPreset.InnerPlanets: zFinal = ViewHeliocentric.SOLARCAMERA_ZOOM_INNER; break;
			case OrbitMotionPreset.InnerPlanetsFromOuter: zFinal = ViewHeliocentric.SOLARCAMERA_ZOOM_INNER + 0.1f; break;
			// This one is an absolute zoom, not an offset from ZOOM_INNER.
			case OrbitMotionPreset.InnerPlanetsFromInner: zFinal = 0.02f; break;
			case OrbitMotionPreset.OuterPlanets: zFinal = ViewHeliocentric.SOLARCAMERA_ZOOM_OUTER; break;
			case OrbitMotionPreset.OuterPlanetsFromOuter: zFinal = ViewHeliocentric.SOLARCAMERA_ZOOM_OUTER + 0.1f; break;
			case OrbitMotionPreset.OuterPlanetsFromInner: zFinal = ViewHeliocentric.SOLARCAMERA_ZOOM_OUTER - 0.1f; break;
		}
		this.orbitMotion.SetZoom(zFinal, !tween);
		if (updateRotation)
			this.orbitMotion.SetRotation(38.0f, 36.0f, 0.0f, !tween);
		if (!tween)
			this.orbitMotion.Stop(false);
	}

	string GetDistTopic(float distAU)
	{
		// Rounds to a readable value: under 100 to a whole number of at least 1 (0.3 gives 1, 57.4
		// gives 57), then to about two significant figures (123 gives 120, 1234 gives 1200).
		// Values of 1e8 or more are left as is.
		if (distAU < 100.0f)
			distAU = Mathf.Max(Mathf.Round(distAU), 1.0f);
		else if (distAU < 1000.0f)
			distAU = Mathf.Round(distAU / 10.0f) * 10.0f;
		else if (distAU < 10000.0f)
			distAU = Mathf.Round(distAU / 100.0f) * 100.0f;
		else if (distAU < 100000.0f)
			distAU = Mathf.Round(distAU / 1000.0f) * 1000.0f;
    	else if (distAU < 1000000.0f)
			distAU = Mathf.Round(distAU / 10000.0f) * 10000.0f;
    	else if (distAU < 10000000.0f)
			distAU = Mathf.Round(distAU / 100000.0f) * 100000.0f;
    	else if (distAU < 100000000.0f)
			distAU = Mathf.Round(distAU / 1000000.0f) * 1000000.0f;

		string tTitle = "";
     	// The AU value is compared with 1.5 × the semi-major axes of Jupiter and Neptune to pick
     	// the region label.
     	if (distAU <= Control.A.solarSystem.Jupiter.Calc.smAxis * 1.5f)
			tTitle = I2.Loc.LocalizationManager.GetTranslation("ui/view/innerPlanets");
		else if (distAU <= Control.A.solarSystem.Neptune.Calc.smAxis * 1.5f)
			tTitle = I2.Loc.LocalizationManager.GetTranslation("ui/view/outerPlanets");
		else
			tTitle = I2.Loc.LocalizationManager.GetTranslation("ui/view/leavingSystem");
		// The format groups digits in threes separated by spaces (1200 becomes "1 200"); Trim
		// drops the literal spaces left of the first digit.
		string tSubTitle = distAU.ToString("### ### ### ### ### ###").Trim() + " " + I2.Loc.LocalizationManager.GetTranslation("basics/dist/au_abbr") + " ";
		return (tTitle != "" ? tTitle + ": ": "") + tSubTitle;
	}

	void LateUpdate()
	{
		if (!this.updatePending) return;
		this.updatePending = false;

		// A queued action first halts any motion in progress.
		if (this.cameraAction != CameraAction.None)
		{
			orbitMotion.Stop(false);
		}

		// The queued action is applied once and reset to None below. FromAct tweens without
		// changing rotation, and FromInner/FromOuter snap to an offset start first.
		switch (this.cameraAction)
		{
			case CameraAction.InnerPlanets:
				switch (this.cameraActionMotion)
				{
					case CameraActionMotion.None:
						this.SetOrbitMotionPreset(OrbitMotionPreset.InnerPlanets, true, false);
						break;
					case CameraActionMotion.FromAct:
						this.SetOrbitMotionPreset(OrbitMotionPreset.InnerPlanets, false, true);
						break;
					case CameraActionMotion.FromInner:
						this.SetOrbitMotionPreset(OrbitMotionPreset.InnerPlanetsFromInner, true, false);
						this.SetOrbitMotionPreset(OrbitMotionPreset.InnerPlanets, false, true);
						break;
					case CameraActionMotion.FromOuter:
						this.SetOrbitMotionPreset(OrbitMotionPreset.InnerPlanetsFromOuter, true, false);
						this.SetOrbitMotionPreset(OrbitMotionPreset.InnerPlanets, false, true);
						break;
				}
				break;
			case CameraAction.OuterPlanets:
				switch (this.cameraActionMotion)
				{
					case CameraActionMotion.None:
						this.SetOrbitMotionPreset(OrbitMotionPreset.OuterPlanets, true, false);
						break;
					case CameraActionMotion.FromAct:
						this.SetOrbitMotionPreset(OrbitMotionPreset.OuterPlanets, false, true);
						break;
					case CameraActionMotion.FromInner:
						this.SetOrbitMotionPreset(OrbitMotionPreset.OuterPlanetsFromInner, true, false);
						this.SetOrbitMotionPreset(OrbitMotionPreset.OuterPlanets, false, true);
						break;
					case CameraActionMotion.FromOuter:
						this.SetOrbitMotionPreset(OrbitMotionPreset.OuterPlanetsFromOuter, true, false);
						this.SetOrbitMotionPreset(OrbitMotionPreset.OuterPlanets, false, true);
						break;
				}
				break;
			case CameraAction.Current:
				float tCurrZoom = this.orbitMotion.Zoom;
				switch (this.cameraActionMotion)
				{
					case CameraActionMotion.FromInner:
						// Snaps 0.06 away from the current zoom and tweens back, giving a short
						// zoom-in or zoom-out move without changing the final position.
						this.orbitMotion.SetZoom(Mathf.Clamp01(tCurrZoom - 0.06f), true);
						this.orbitMotion.SetZoom(tCurrZoom, false);
						break;
					case CameraActionMotion.FromOuter:
						this.orbitMotion.SetZoom(Mathf.Clamp01(tCurrZoom + 0.06f), true);
						this.orbitMotion.SetZoom(tCurrZoom, false);
						break;
				}
				break;
		}
		this.cameraAction = CameraAction.None;

		// UI - Zoombar

		float tf_Zoom = Mathf.Clamp01(this.orbitMotion.Zoom);

		// The handler is detached while the view writes to the zoombar, so the write does not come
		// back through OnZoombarValueChange and overwrite ZoomFinal.
		this.zoombar.value.change -= this.OnZoombarValueChange;
		this.zoombar.SetValueFromZoomTween(this.orbitMotion.Zoom, this.orbitMotion.ZoomFinal);
		this.zoombar.value.change += this.OnZoombarValueChange;

		// Despite its name this is in scene units; it is divided by AU_SIZE for the title.
		float distAU = CameraOrbitMotion.CalculateDistanceFromZoom(SOLARCAMERA_DIST_MIN, SOLARCAMERA_DIST_MAX, tf_Zoom);

		// Screen Topics

		this.screenTopics.Set("", "objects/list/solarSystem", this.GetDistTopic(distAU / ViewHeliocentric.AU_SIZE), "");

		// Screen Size

		float tf_QuadS = 0.01f;
		// Handle and orbit opacity fades in between 0.04 and 0.06, stays full up to 2.4 and fades
		// out by 2.8. Quad hiding runs from 0.01 to 0.06.
		float tf_QuadSEndV = 0.04f;
		float tf_QuadSEndH = 0.06f;
		float tf_ZoomH = 2.4f;
		float tf_ZoomV = 2.8f;

		// Factor per unit of length at this distance; multiplying it by a body's orbit radius
		// gives the size compared with the thresholds.
		float tf_QuadSPer = CameraControl.CameraQuadSizePer(Control.A.camera.Camera_SolarSystem, distAU);

		// Select Handles

		foreach (SolarBody body in Control.A.solarSystem.Bodies)
		{
			if (body.isActiveAndEnabled && body != Control.A.solarSystem.Sun)
			{
				// Uses the orbit radius in scene units, or the current distance from the origin
				// when there is no semi-major axis.
				float tf_DistA = body.Calc.smAxis > 0.0f ? body.Calc.smAxis * ViewHeliocentric.AU_SIZE : body.transform.position.magnitude;
				float tf_QuadSize = tf_QuadSPer * tf_DistA;
				float tf_Opa = 0.0f;
				// For example, a size of 0.05 gives opacity 0.5, and 2.6 gives 0.5 on the fade-out
				// side.
				if (tf_QuadSize > tf_QuadSEndV && tf_QuadSize <= tf_QuadSEndH)
				{
					tf_Opa = (tf_QuadSize - tf_QuadSEndV) / (tf_QuadSEndH - tf_QuadSEndV);
				}
				else if (tf_QuadSize > tf_QuadSEndH && tf_QuadSize <= tf_ZoomH)
				{
					tf_Opa = 1.0f;
				}
				else if (tf_QuadSize > tf_ZoomH && tf_QuadSize <= tf_ZoomV)
				{
					tf_Opa = 1.0f - (tf_QuadSize - tf_ZoomH) / (tf_ZoomV - tf_ZoomH);
				}
				if (body.type == SolarBody.Type.Comet)
				{
					// Comets with an orbital period of 0 stay fully visible above 0.06 instead of
					// fading out.
					if (body.Calc.orbitalPeriod == 0.0f && tf_QuadSize > tf_QuadSEndH)
						tf_Opa = 1.0f;
				}

				Control.A.solarSystem.Topics.SetTopicOpacity(body.id, tf_Opa);
				if (body.Orbit != null)
					body.Orbit.SetOpacity(tf_Opa);

				// Hide quads behind flares
				float solarFlareHideStart = tf_QuadS;
				float solarFlareHideEnd = tf_QuadSEndH;
				// Fully hidden below 0.01 and not hidden from 0.06 up; 0.035 gives 0.5.
				float quadHide = tf_QuadSize < solarFlareHideEnd ? 1.0f - Mathf.Clamp01((tf_QuadSize - solarFlareHideStart) / (solarFlareHideEnd - solarFlareHideStart)) : 0.0f;
				body.SetQuadHideDistancePercent(quadHide);
			}
		}

		// Belts

		float tf_BeltS = tf_QuadSPer * Control.A.solarSystem.kuiperBelt.InnerRadius;
		float tf_BeltZoom = 0.0f;
		float tf_BeltZoomS = 3.5f;
		float tf_BeltZoomE = 0.5f;
		if (tf_BeltS > tf_BeltZoomS)
		{
			tf_BeltZoom = 0.0f;
		}
		else if (tf_BeltS > tf_BeltZoomE && tf_BeltS <= tf_BeltZoomS)
		{
			tf_BeltZoom = 1.0f - (tf_BeltS - tf_BeltZoomE) / (tf_BeltZoomS - tf_BeltZoomE);
		}
		else
		{
			tf_BeltZoom = 1.0f;
		}
		Control.A.solarSystem.kuiperBelt.SetOpacity(tf_BeltZoom);

		// Clip

		float clipDistMaxLimit = saveSolarCameraClipFar;
		// The far plane is the larger of the saved far plane and 10 × distance, and the near plane
		// keeps the saved near/far ratio. With a saved 1/1000 and a distance of 500, far becomes
		// 5000 and near 5.
		float clipDistMin = saveSolarCameraClipNear / saveSolarCameraClipFar;
		float distMax = distAU * 10.0f;
		if (distMax < clipDistMaxLimit)
			distMax = clipDistMaxLimit;
		float distMin = distMax * clipDistMin;
		Control.A.camera.Camera_SolarSystem.farClipPlane = distMax;
		Control.A.camera.Camera_SolarSystem.nearClipPlane = distMin;

		// Transforms

		foreach (Camera cam in Control.A.camera.CamerasBase)
		{
			// All base cameras share the orbit rotation.
			cam.transform.rotation = this.orbitMotion.transform.rotation;
		}
		// Premultiplies the skybox camera's current rotation by Galactic2SolarSkyboxRotation.
		Control.A.camera.Camera_Skybox.transform.rotation = SCSolarSystem.Galactic2SolarSkyboxRotation * Control.A.camera.Camera_Skybox.transform.rotation;

		// The camera is placed distAU back from the orbit center along the orbit's forward axis.
		Control.A.camera.Camera_SolarSystem.transform.position = this.orbitMotion.Center + this.orbitMotion.transform.forward * -distAU;

		// The same distance is divided by Kepler.PC2AU × AU_SIZE for the star camera; offsets
		// under 0.001 are zeroed.
		float tStars_dist = distAU / (Kepler.PC2AU * ViewHeliocentric.AU_SIZE);
		if (tStars_dist < 0.001f) tStars_dist = 0.0f;
		Control.A.camera.Camera_Stars.transform.position = this.orbitMotion.Center + this.orbitMotion.transform.forward * -tStars_dist;
	}

	void OnBodyDragChange()
	{
		// Orbit input is off while a body is pending drag, and an actual body drag cancels any
		// find in progress.
		this.orbitMotion.EventsEnabled = Control.A.solarSystem.Selection.bodyOverPendingDrag.v == null;
		if (Control.A.solarSystem.Selection.bodyDrag.v != null)
		{
			// For now, we cancel going to object if user interrupts and goes into dragging a body
			this.orbitMotionFinder.enabled = false;
		}
	}

	void CheckCometCollisions()
	{
		// Only acts when a comet is selected.
		if (Control.A.solarSystem.Selection.bodySel.v == null || Control.A.solarSystem.Selection.bodySel.v.type != SolarBody.Type.Comet)
			return;

		Vector3 tBodyPos = Control.A.solarSystem.Selection.bodySel.v.transform.position;
		// Once large sizes are off there is nothing to switch, so the loop is skipped.
		if (!this.options.sizes_large.v)		// don't recheck
			return;

		foreach (SolarBody body in Control.A.solarSystem.Bodies)
		{
			if (body.isActiveAndEnabled && body.ModelSphere != null)
			{
				// A local-space distance under 1 means the comet's position is inside that body's
				// unit model sphere; large sizes are then switched off.
				if (body.ModelSphere.transform.worldToLocalMatrix.MultiplyPoint(tBodyPos).magnitude < 1)
				{
					this.options.sizes_large.v = false;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Shared tail of the three FindObject overloads; the finder is enabled only after the
	/// overloads and this method have configured it.
	/// </summary>
	void FindObjectBase()
	{
		// Stop the galaxy from moving (or 180 flipping) before we calculate a useful find position and rotation 
		orbitMotion.Stop(false);
		// Collider is first calced in local space without any axis flipping, and then rotation is applied
		// Set next to the local x scale of the item, which we've matched to be the orbit radius
		this.orbitMotionFinder.groundSphereColliderRadius = Control.A.solarSystem.Sun.Model.transform.localScale.x;
		// The offset is the solar camera's current distance from the origin.
		this.orbitMotionFinder.groundSphereColliderOffset = Control.A.camera.Camera_SolarSystem.transform.position.magnitude;
		// Set to find!
		this.orbitMotionFinder.enabled = true;
	}

	public void FindObject(SolarBody Target)
	{
		// A repeated request for the same target while finding is ignored.
		if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == Target)
		{
			return;
		}

		if (Target.camera == null)
		{
			// Make sure before we go there, that the target has the camera we think it does!
			Target.UpdateCameras();
		}

		this.orbitMotionFinder.fov = Target.camera.fieldOfView;
		this.orbitMotionFinder.observerOffset = Control.A.camera.Camera_SolarSystem.transform.position.magnitude;
		// A body target uses the solar camera distance and no ground position, while star and
		// constellation targets use the star camera's FOV, zero offset and a ground at the origin.
		this.orbitMotionFinder.groundPosition = null;
		this.orbitMotionFinder.SetTarget(Target.transform);
		this.FindObjectBase();
	}

	public void FindObject(ConstellationInfo Target)
	{
		// FindObject being null separates point targets from body targets in this repeat check.
		if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == null && orbitMotionFinder.FindTarget == Target.LineStarsCenterN)
		{	
			return;
		}
		this.orbitMotionFinder.fov = Control.A.camera.Camera_Stars.fieldOfView;
		this.orbitMotionFinder.observerOffset = 0;
		this.orbitMotionFinder.groundPosition = Vector3.zero;
		this.orbitMotionFinder.SetTarget(Target.LineStarsCenterN);
		this.FindObjectBase();
	}

	public void FindObject(StarInfo Target)
	{
		if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == null && orbitMotionFinder.FindTarget == Target.Pos3D)
		{	
			return;
		}
		this.orbitMotionFinder.fov = Control.A.camera.Camera_Stars.fieldOfView;
		this.orbitMotionFinder.observerOffset = 0;
		this.orbitMotionFinder.groundPosition = Vector3.zero;
		this.orbitMotionFinder.SetTarget(Target.Pos3D);
		this.FindObjectBase();
	}

	/// <summary>
	/// Set by callers and consumed by the next LateUpdate that runs, so callers must also set
	/// updatePending.
	/// </summary>
	public enum CameraAction
	{
		None,
		InnerPlanets,
		OuterPlanets,
		Current
	}

	public enum CameraActionMotion
	{
		None,
		FromAct,
		FromInner,
		FromOuter
	}
}
