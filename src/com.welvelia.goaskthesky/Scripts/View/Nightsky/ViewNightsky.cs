/*
 * Renders the sky as seen by an observer standing on a solar body, which is Earth unless `body` is
 * set in advance. `OnEnable` switches on the cameras, selection, scale and position overrides, and
 * subscribes to date, location, zoombar and localization events. `OnDisable` removes those
 * subscriptions. Every `LateUpdate` first consumes any pending camera action. It then places the
 * observer transforms on the body's surface from latitude and longitude, turns orbit zoom into
 * camera field of view, picks the skybox, aims both lights from the Sun, and poses the three
 * grids. The `FollowObject` overloads set up `orbitMotionFinder` and switch the camera type to
 * `FollowObject`.
 */
using System;
using UnityEngine;
using com.welvelia.MorfeoSkyEngine;
using com.kleberswf.lib.core;

public class ViewNightsky : ViewConstruct
{
	public const string ID = "nightsky";

	public Options_View_Nightsky options;

	/// <summary>
	/// Posed each frame in `LateUpdate`. `observerGeo` copies the body model's world pose.
	/// `observerTopoRotation` gets a local rotation from latitude and longitude.
	/// `observerTopoRotationAndOffset` is moved locally along up by the surface radius, and its
	/// world position is the observer's eye point.
	/// </summary>
	public GameObject observerGeo;
	public GameObject observerTopoRotation;
	public GameObject observerTopoRotationAndOffset;

	public CameraOrbitMotion orbitMotion;
	/// <summary>
	/// Disabled in `Awake` and enabled only by `FollowObjectBase`. Once it is disabled while in
	/// follow mode, `LateUpdate` drops the camera type back to `Interactive`.
	/// </summary>
	public CameraOrbitMotionFinder orbitMotionFinder;
	public CameraDeviceOrientation deviceOrientation;

	public SolarBody body;

	public ControlUI_Zoombar zoombar;
	public ControlUI_ScreenTimePlaySlider playSpeedSlider;
	public ControlUI_ScreenTopics screenTopics;

	public GroundGrid groundGrid;

	public GameObject skyboxBlackOverlay;
	public Material materialSkyboxAtmosphere;
	public Material materialSkyboxDefaultStars;

	public NightskyTopics topics;

	public Light skyboxLight;
	public Light directionalLight;

	public NightskyGrid gridEcliptic;
	public NightskyGrid gridEquatorial;
	public NightskyGrid gridAzimutal;

	public ControlUI_PopupScreen Popup;

	/// <summary>
	/// Starts as `None`. `LateUpdate` only tests for `Atmosphere`, so `None` renders the same as
	/// `DefaultStars`.
	/// </summary>
	private SkyboxType skyboxType;

	/// <summary>
	/// Request read once in the next `LateUpdate` and then reset to `None`. `cameraActionMotion`
	/// picks where the zoom starts from.
	/// </summary>
	public CameraAction cameraAction;
	public CameraActionMotion cameraActionMotion;

	[System.NonSerialized]
	public CameraType cameraType;

	//--------------------------------------------------------------------------------------
	//CONSTRUCTORS
	//--------------------------------------------------------------------------------------

	private void Construct()
	{
	}

	public ViewNightsky(string id) : base(id)
	{
		Construct();
	}

	public ViewNightsky() : base(ID)
	{
		Construct();
	}

	//--------------------------------------------------------------------------------------
	//CALLBACKS
	//--------------------------------------------------------------------------------------

	void Awake()
	{
		orbitMotion.OnOrbitAndZoom += OnOrbitMotion;
		orbitMotion.OnUserTriggerRotation += OnUserTriggerRotation;

		orbitMotionFinder.enabled = false;
	}

	/// <summary>
	/// Orbit zoom runs from 0 to 1 and maps linearly onto these field-of-view degrees. For example,
	/// zoom 0.5 gives 10 + 60 * 0.5 = 40°.
	/// </summary>
	float ZoomFOV0 = 10.0f;
	float ZoomFOV1 = 70.0f;

	[System.NonSerialized]
	public bool updatePending = true;

	protected override void OnEnable()
	{
		base.OnEnable();

		// An unassigned body defaults to Earth. Later steps hide this body and treat its moons as
		// the planet system.
		if (body == null)
		{
			body = Control.A.solarSystem.Earth;
		}

		Control.A.solarSystem.Selection.selectable = true;
		Control.A.stars.selection.selectable = true;
		Control.A.stars.selection.hoverable = true;

		Control.A.camera.Camera_Skybox.gameObject.SetActive(true);
		Control.A.camera.Camera_Stars.gameObject.SetActive(true);
		Control.A.camera.Camera_SolarSystem.gameObject.SetActive(true);
		Control.A.camera.Camera_PlanetSystem.gameObject.SetActive(true);
		Control.A.camera.Camera_Observer.gameObject.SetActive(true);

		// These three handlers are removed in `OnDisable`, so each enable/disable pair leaves the
		// event lists as they were.
		Control.A.geo.onUpdateGeo += OnGeoChange;
		Control.A.date.OnUpdateDate += OnDateChange;
		Control.A.date.OnUpdateKeepSameDayTime += UpdateMaxPlaySpeed;

		UpdateMaxPlaySpeed();

		RenderSettings.ambientIntensity = 0.5f;

		Control.A.stars.constLines.SetActive(true);
		Control.A.stars.constTopics.SetActive(true);

		//SOLAR SYSTEM REFS

		Control.A.solarSystem.Sun.SetActive(true);
		// The Sun and planets take realistic scale. Planets and comets are positioned by the
		// heliocentric view's override.
		Control.A.solarSystem.Sun.Calc.OverrideScale = OverrideBodyScale;
		Control.A.solarSystem.Sun.ModelSphere.EnableEffects(false);

		foreach (SolarBody planet in Control.A.solarSystem.Planets)
		{
			planet.SetActive(true);
			planet.Calc.OverridePosition = ViewHeliocentric.OverridePlanetPosition;
			planet.Calc.OverrideScale = OverrideBodyScale;
		}

		// Hides the body the observer stands on, passing this view along. Its moons go on the
		// `PlanetSystem` layer, with no position override and a scale relative to this body.
		body.hideBody.Set(true, this);
		foreach (SolarBody moon in body.PlanetSystem)
		{
			moon.SetActive(true);
			moon.SetLayer(LayerMask.NameToLayer("PlanetSystem"));
			moon.Calc.OverridePosition = null;
			moon.Calc.OverrideScale = OverrideMoonScale;
		}

		foreach (SolarBody comet in Control.A.solarSystem.Comets)
		{
			comet.Calc.OverridePosition = ViewHeliocentric.OverridePlanetPosition;
			comet.Calc.OverrideScale = OverrideCometScale;
		}

		// Removing before adding keeps a single handler even if `OnEnable` runs again without
		// `OnDisable`.
		zoombar.value.change -= OnZoombarValueChange;
		zoombar.value.change += OnZoombarValueChange;
        zoombar.sliderControl.drag.change -= OnZoombarDragChange;
		zoombar.sliderControl.drag.change += OnZoombarDragChange;

		zoombar.topics.spacing = 11.0f;
		zoombar.topics.ClearTopics();
		{
			// Seven evenly spaced labels across 10..70°, one every 10°. For example, i = 3 gives
			// 10 + 60 * 3/6 = 40°.
			int topicNumber = 7;
			for (int i = 0; i < topicNumber; i++)
			{
				zoombar.topics.AddTopic(Mathf.Round(ZoomFOV0 + (ZoomFOV1 - ZoomFOV0) * ((float)i / (topicNumber - 1))) + "°");
			}
		}

		// Listeners are re-registered, then `UpdateValues` applies the current option values to
		// the view.
		options.RemoveListeners();
		options.AddListeners();
		options.UpdateValues();

		Control.A.solarSystem.UpdateDate();
		Control.A.solarSystem.UpdateBodiesScale();

		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateScreenTopic;
		I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateScreenTopic;

		Control.A.geo.onUpdateGeo -= UpdateScreenTopic;
		Control.A.geo.onUpdateGeo += UpdateScreenTopic;
		GeoLocationCheck.Instance.onStatusChange -= UpdateScreenTopic;
		GeoLocationCheck.Instance.onStatusChange += UpdateScreenTopic;
		// Called once directly so the title is correct before any location or language event
		// fires.
		UpdateScreenTopic();

		updatePending = true;
	}
    public void SetSkyboxType(SkyboxType _skyboxType)
	{
		// The new skybox material and grid layers are applied in the next `LateUpdate`.
		skyboxType = _skyboxType;
		updatePending = true;
	}
	protected override void OnDisable()
	{
		screenTopics.Clear();

		Control.A.geo.onUpdateGeo -= OnGeoChange;
		Control.A.date.OnUpdateDate -= OnDateChange;
		Control.A.date.OnUpdateKeepSameDayTime -= UpdateMaxPlaySpeed;
		playSpeedSlider.ResetPlaySpeedMax();

		Control.A.solarSystem.Sun.ModelSphere.EnableEffects(true);

		zoombar.value.change -= OnZoombarValueChange;
		zoombar.sliderControl.drag.change -= OnZoombarDragChange;

		options.RemoveListeners();

		I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateScreenTopic;
		Control.A.geo.onUpdateGeo -= UpdateScreenTopic;
		GeoLocationCheck.Instance.onStatusChange -= UpdateScreenTopic;

		base.OnDisable();
	}

	//--------------------------------------------------------------------------------------
	//EVENT HANDLERS
	//--------------------------------------------------------------------------------------
	private Vector3 OverrideBodyScale(CalcOrbital Calc)
	{
		return ViewHeliocentric.OverrideBodyScaleRealistic(Calc);
	}

	private Vector3 OverrideMoonScale(CalcOrbital Calc)
	{
		// Scales the moon by its radius relative to the observer's body. For example, radius 2
		// around a body of radius 8 gives 0.25 on each axis of the unit scale vector.
		return Calc.GetScaleVectorOne() * Calc.radius / body.Calc.radius;
	}

	public Vector3 OverrideCometScale(CalcOrbital Calc)
	{
		// Comets are drawn eight times their realistic scale.
		return ViewHeliocentric.OverrideBodyScaleRealistic(Calc) * 8.0f;
	}

	private void OnOrbitMotion()
	{
		updatePending = true;
	}

	private void OnUserTriggerRotation()
	{
		// Only when device orientation drives the camera does a manual rotation raise a popup.
		// Answering yes switches that option off.
		if (deviceOrientation.isActiveAndEnabled)
		{
			Popup.cntDisableDeviceOrientation.onButtonYes = DisableOptionsDeviceOrientation;
			Popup.ShowPreset(ControlUI_PopupScreen.Preset.DisableDeviceOrientation);
		}
	}

	private void DisableOptionsDeviceOrientation()
	{
		options.orientation_device.v = false;
	}

	private void OnGeoChange()
	{
		updatePending = true;
	}

	private void OnDateChange()
	{
		updatePending = true;
	}

	private void UpdateMaxPlaySpeed()
	{
		// The slider range is in simulated seconds. Normally it spans 0..86,400 (one day). With
		// `keepSameDayTime` it spans 86,400 up to half a year, 86,400 * 365.2422 / 2 ≈ 15,778,463.
		float daySeconds   = 24.0f * 60.0f * 60.0f;
		float yearSeconds  = daySeconds * 365.2422f;
		float lowBound     = 0.0f;
		float highBound    = daySeconds;
		if (Control.A.date.keepSameDayTime)
		{
			lowBound  = daySeconds;
			highBound = yearSeconds/2.0f;
		}

		playSpeedSlider.SetPlaySpeedRange(lowBound, highBound, 2.0f);
	}

	private void OnZoombarDragChange()
	{
		// While the zoom slider is dragged, zoom speed is tripled. On release it returns to 1.
		orbitMotion.ZoomSpeedMult = zoombar.sliderControl.drag.v? 3.0f : 1.0f;
	}

	private void OnZoombarValueChange()
	{
		// The zoombar value becomes the orbit's target zoom. `LateUpdate` later writes the tweened
		// value back to the bar.
		orbitMotion.ZoomFinal = zoombar.value.v;
		updatePending = true;
	}

	protected enum OrbitMotionPreset
	{
		DefFOV,
		DefFOVFromOuter,
		DefFOVFromInner
	}
	private void SetOrbitMotionPreset(OrbitMotionPreset preset, bool tween)
	{
		float zoom = 0.0f;

		// Degrees are turned into zoom fractions over the 10..70° span: 50° → 0.667, 60° → 0.833,
		// 80° → 70/60 ≈ 1.167. The outer start therefore lies beyond the widest labelled field of
		// view.
		float value50 = (50.0f-ZoomFOV0)/(ZoomFOV1-ZoomFOV0);
		float value60 = (60.0f-ZoomFOV0)/(ZoomFOV1-ZoomFOV0);
		float value80 = (80.0f-ZoomFOV0)/(ZoomFOV1-ZoomFOV0);

		switch(preset)
		{
			case OrbitMotionPreset.DefFOV:           zoom = value60; break;
			case OrbitMotionPreset.DefFOVFromOuter:  zoom = value80; break;
			case OrbitMotionPreset.DefFOVFromInner:  zoom = value50; break;
		}

		// The second argument is true when not tweening, so the zoom jumps. `Stop` then halts any
		// motion still running.
		orbitMotion.SetZoom(zoom, !tween);
		if (!tween)
		{
			orbitMotion.Stop();
		}
	}

	public void UpdateScreenTopic()
	{
		string topicGeo = "";
		// The city name is used only when it is non-empty and the checked coordinates exactly
		// equal the current ones. Otherwise the coordinates are formatted.
		if ((GeoLocationCheck.Instance.city != string.Empty)
		    && (GeoLocationCheck.Instance.lat == Control.A.geo.lat)
		    && (GeoLocationCheck.Instance.lon == Control.A.geo.lon))
		{
			topicGeo = GeoLocationCheck.Instance.city;
		}
		else
		{
			float geoLat = Control.A.geo.lat;
			float geoLon = Control.A.geo.lon;

			int latSign = (geoLat < 0.0f)? -1 : +1;
			int lonSign = (geoLon < 0.0f)? -1 : +1;

			geoLat = Mathf.Abs(geoLat);
			geoLon = Mathf.Abs(geoLon);

			int latDegrees = (int)geoLat;
			int lonDegrees = (int)geoLon;

			// Example: latitude -33.87 gives sign -1, absolute 33.87, 33 degrees and round(0.87 *
			// 60) = 52 minutes, so "33°52' " plus the translated south label.
			int latMinutes = Mathf.RoundToInt((geoLat-latDegrees)*60.0f);
			int lonMinutes = Mathf.RoundToInt((geoLon-lonDegrees)*60.0f);

			string chunkLat = latDegrees.ToString("D2") + "°" + latMinutes.ToString("D2") + "' " + 
							  I2.Loc.LocalizationManager.GetTranslation(latSign >= 0 ? "basics/dirs/north" : "basics/dirs/south");
			string chunkLon = lonDegrees.ToString("D2") + "°" + lonMinutes.ToString("D2") + "' " + 
							  I2.Loc.LocalizationManager.GetTranslation(lonSign >= 0 ? "basics/dirs/east"  : "basics/dirs/west");
			topicGeo = chunkLat + ", " + chunkLon;
		}
		// Shows the view title key together with the location string.
		screenTopics.Set("", "ui/view/nightsky", topicGeo, "");
    }

	public virtual void LateUpdate()
	{
		// Any pending action first halts current orbit motion, so the preset zoom is not
		// overridden.
		if (cameraAction != CameraAction.None)
		{
			orbitMotion.Stop();
		}

		switch(cameraAction)
		{
			case CameraAction.DefFOV:
			{
				switch(cameraActionMotion)
				{
					case CameraActionMotion.None:      SetOrbitMotionPreset(OrbitMotionPreset.DefFOV,           false); break;
					// Snaps to the 50° start, then tweens to the default 60°. `FromOuter` does the
					// same from 80°.
					case CameraActionMotion.FromInner: SetOrbitMotionPreset(OrbitMotionPreset.DefFOVFromInner, false); SetOrbitMotionPreset(OrbitMotionPreset.DefFOV, true); break;
					case CameraActionMotion.FromOuter: SetOrbitMotionPreset(OrbitMotionPreset.DefFOVFromOuter, false); SetOrbitMotionPreset(OrbitMotionPreset.DefFOV, true); break;
				}
				break;
			}
		}
		// Cleared so a request runs on exactly one frame.
		cameraAction = CameraAction.None;

		if (cameraType == CameraType.FollowObject)
		{
			if (!orbitMotionFinder.enabled)
			{
				SetCameraType(CameraType.Interactive);
			}
		}

		body.Calc.SetJD(Control.A.date.JDate);

		// The handler is detached while the bar is synced, so writing the tweened zoom does not
		// feed back into `ZoomFinal`.
		zoombar.value.change -= OnZoombarValueChange;
		zoombar.SetValueFromZoomTween(orbitMotion.Zoom, orbitMotion.ZoomFinal);
		zoombar.value.change += OnZoombarValueChange;

		observerGeo.transform.position = body.Model.transform.position;
		observerGeo.transform.rotation = body.Model.transform.rotation;

		float rPlanAxis  = body.Calc.radiusScaleX * body.Calc.radius;
		float rPlanPoles = body.Calc.radiusScaleY * body.Calc.radius;
		// Blends the polar radius (at ±90°, where cos is 0) toward the axis radius (at the
		// equator, where cos is 1). For example, axis 1.0, poles 0.9 and latitude 60° give 0.9 +
		// 0.5 * 0.1 = 0.95.
		float observerGeoScaledLat = rPlanPoles + Deg.cos(Mathf.Abs(Control.A.geo.lat)) * (rPlanAxis-rPlanPoles);

		// Resetting the base rotation each frame keeps the latitude/longitude rotation on the next
		// line from accumulating across frames.
		observerTopoRotation.transform.localRotation = Quaternion.Euler(new Vector3(-90.0f, 180.0f));
		observerTopoRotation.transform.localRotation = Quaternion.Euler(new Vector3(-Control.A.geo.lat, -Control.A.geo.lon)) * observerTopoRotation.transform.localRotation;
		observerTopoRotationAndOffset.transform.localPosition = Vector3.up * observerGeoScaledLat;

		// Keeps the orbit pivot at its parent's origin; only its rotation drives the cameras.
		orbitMotion.transform.localPosition = Vector3.zero;

		if (orbitMotionFinder.isActiveAndEnabled)
		{
			orbitMotionFinder.CheckUpdate();
		}

		//CAMERAS

		foreach (Camera cam in Control.A.camera.CamerasBase)
		{
			// Every base camera shares the zoom-derived field of view and the orbit rotation.
			cam.fieldOfView = ZoomFOV0 + (ZoomFOV1 - ZoomFOV0) * orbitMotion.Zoom;

			cam.transform.rotation = orbitMotion.transform.rotation;
		}

		Control.A.camera.Camera_Observer.transform.position     = observerTopoRotationAndOffset.transform.position;
		Control.A.camera.Camera_PlanetSystem.transform.position  = observerTopoRotationAndOffset.transform.position;
		Control.A.camera.Camera_SolarSystem.transform.position   = observerGeo.transform.position;

		if (skyboxType == SkyboxType.Atmosphere)
		{
			Control.A.camera.SetSkybox(materialSkyboxAtmosphere);

			// In atmosphere mode the skybox camera uses the orbit's local rotation. Otherwise the
			// galactic-to-solar rotation is applied on top of the skybox camera's current
			// rotation.
			Control.A.camera.Camera_Skybox.transform.rotation = orbitMotion.transform.localRotation;
		}
		else
		{
			Control.A.camera.SetSkybox(materialSkyboxDefaultStars);

			Control.A.camera.Camera_Skybox.transform.rotation = SCSolarSystem.Galactic2SolarSkyboxRotation * Control.A.camera.Camera_Skybox.transform.rotation;
		}

		directionalLight.transform.position = Control.A.solarSystem.Sun.transform.position;
		// The directional light sits at the Sun and points at the observer's body.
		directionalLight.transform.rotation = Quaternion.LookRotation(body.transform.position - Control.A.solarSystem.Sun.transform.position, Vector3.up);

		// The Sun's position is expressed in the observer's frame and the light looks back toward
		// that origin. Its pitch, wrapped by `normalize180`, gives `relativeAltitude`.
		skyboxLight.transform.localPosition = observerTopoRotationAndOffset.transform.worldToLocalMatrix.MultiplyPoint(Control.A.solarSystem.Sun.transform.position);
		skyboxLight.transform.localRotation = Quaternion.LookRotation(skyboxLight.transform.localPosition * -1.0f, Vector3.up);
		float relativeAltitude = Deg.normalize180(skyboxLight.transform.localRotation.eulerAngles.x);

		float radDecay = 1.0f;
		if (groundGrid.gameObject.activeSelf)
		{
			float value = relativeAltitude;
			float inValueStart = 0.0f;
			float inValueEnd   = -1.5f;
			// Maps `relativeAltitude` 0 → 1 and -1.5 → 0, clamped. For example, -0.75 gives 0.5,
			// and any positive value stays 1. With the ground grid hidden, the decay stays 1.
			radDecay = 1.0f - Mathf.Clamp01((value-inValueStart)/(inValueEnd-inValueStart));
		}

		// The flare size runs from 600 down to 0 with `radDecay`.
		Control.A.solarSystem.SunFlare.Size = radDecay * 600;

		//AZIMUTAL GRID
		groundGrid.transform.localRotation = Quaternion.identity;

		float opacityTweenZoom = orbitMotion.Zoom;
		// Example: rotation y 0 with a 40° view gives 1 - 10/90 ≈ 0.89, and y 80 gives 0. The
		// result is multiplied by zoom.
		float opacityTweenY    = 1.0f - Mathf.Clamp01((orbitMotion.Rotation.y + Control.A.camera.Camera_Observer.fieldOfView/4.0f)/90.0f);
		groundGrid.SetOpacity(opacityTweenZoom * opacityTweenY);

		int nsLayer = LayerMask.NameToLayer("Observer");
		Vector3    nsPosition    = observerTopoRotationAndOffset.transform.position;
		Quaternion nsRotDefault  = Quaternion.identity;
		Quaternion nsRotEcliptic = observerGeo.transform.rotation;
		Quaternion nsRotEquator  = observerTopoRotationAndOffset.transform.rotation;
		// In atmosphere mode the grids move to the `Skybox` layer. Their pose is converted into
		// the observer's local frame, matching the skybox camera's local orbit rotation there.
		if (skyboxType == SkyboxType.Atmosphere)
		{
			nsLayer = LayerMask.NameToLayer("Skybox");

			Quaternion invrot = Quaternion.Inverse(observerTopoRotationAndOffset.transform.rotation);
            nsPosition    = observerTopoRotationAndOffset.transform.worldToLocalMatrix.MultiplyPoint(nsPosition);
			nsRotDefault  = invrot * nsRotDefault;
			nsRotEcliptic = invrot * nsRotEcliptic;
			nsRotEquator  = invrot * nsRotEquator;
		}

		gridEcliptic.SetLayer(nsLayer);
		gridEquatorial.SetLayer(nsLayer);
		gridAzimutal.SetLayer(nsLayer);

		gridEcliptic.transform.position  = nsPosition;
		gridEquatorial.transform.position = nsPosition;
		gridAzimutal.transform.position   = nsPosition;

		// Assignments as written here: the ecliptic grid gets the default rotation, the equatorial
		// grid gets `observerGeo`'s rotation, and the azimutal grid gets the topocentric rotation.
		gridEcliptic.transform.rotation  = nsRotDefault;
		gridEquatorial.transform.rotation = nsRotEcliptic;
		gridAzimutal.transform.rotation   = nsRotEquator;

		updatePending = false;
	}

	//--------------------------------------------------------------------------------------
	//EVENTS
	//--------------------------------------------------------------------------------------

	public delegate void EventHandler();

	public enum CameraType
	{
		Interactive, FollowObject, MobileLook
	}

	public event EventHandler OnCameraType;

	public void SetCameraType(CameraType _cameraType)
	{
		// Setting the same type again neither changes state nor raises `OnCameraType`.
		if (cameraType == _cameraType)
		{
			return;
		}

		cameraType = _cameraType;

		if (OnCameraType != null)
		{
			OnCameraType();
		}
	}

	/// <summary>
	/// Callers must set the finder's ground, fov and target before this. It stops orbit motion so
	/// the finder alone turns the camera.
	/// </summary>
	private void FollowObjectBase()
	{
		orbitMotion.Stop();

		orbitMotionFinder.enabled = true;

		SetCameraType(CameraType.FollowObject);
	}

	public void FollowObject(GameObject Target)
	{
		// Following is refused while device orientation drives the camera. A repeat request for
		// the current target is ignored.
		if (deviceOrientation.isActiveAndEnabled)
		{
            return;
		}

		if (orbitMotionFinder.enabled && (orbitMotionFinder.FindObject == Target))
		{
			return;
		}

		Camera cam = Control.A.camera.GetObjectCamera(Target);
		// Targets drawn by the planet-system camera are measured from the raised eye point. All
		// others are measured from the unraised topocentric rotation.
		orbitMotionFinder.ground   = (cam == Control.A.camera.Camera_PlanetSystem) ? (observerTopoRotationAndOffset.transform) : (observerTopoRotation.transform);
		orbitMotionFinder.groundPosition = null;
		orbitMotionFinder.fov      = cam.fieldOfView;

		orbitMotionFinder.SetTarget(Target.transform);

		FollowObjectBase();
	}

	public void FollowObject(SolarBody Target)
	{
		if (deviceOrientation.isActiveAndEnabled)
		{
            return;
		}

		if (orbitMotionFinder.enabled && (orbitMotionFinder.FindObject == Target))
		{
			return;
		}

		orbitMotionFinder.ground   = (Target.camera == Control.A.camera.Camera_PlanetSystem) ? (observerTopoRotationAndOffset.transform) : (observerTopoRotation.transform);
		orbitMotionFinder.groundPosition = null;
		orbitMotionFinder.fov      = Target.camera.fieldOfView;

		orbitMotionFinder.SetTarget(Target.transform);

		FollowObjectBase();
	}

	public void FollowObject(ConstellationInfo Target)
	{
		if (deviceOrientation.isActiveAndEnabled)
		{
			return;
		}

		// Constellations and stars are followed as fixed positions, not objects. The repeat check
		// therefore compares `FindTarget` with `FindObject` empty, and `groundPosition` is zero
		// rather than null.
		if (orbitMotionFinder.enabled && (orbitMotionFinder.FindObject == null) && (orbitMotionFinder.FindTarget == Target.LineStarsCenterN))
		{
			return;
		}

		orbitMotionFinder.ground   = observerTopoRotation.transform;
		orbitMotionFinder.groundPosition = Vector3.zero;
		// Fixed sky targets take their field of view from the solar-system camera.
		orbitMotionFinder.fov      = Control.A.camera.Camera_SolarSystem.fieldOfView;

		orbitMotionFinder.SetTarget(Target.LineStarsCenterN);

		FollowObjectBase();
	}

	public void FollowObject(StarInfo Target)
	{
		if (deviceOrientation.isActiveAndEnabled)
		{
			return;
		}

		if (orbitMotionFinder.enabled && (orbitMotionFinder.FindObject == null) && (orbitMotionFinder.FindTarget == Target.Pos3D))
		{
			return;
		}

		orbitMotionFinder.ground   = observerTopoRotation.transform;
		orbitMotionFinder.groundPosition = Vector3.zero;
		orbitMotionFinder.fov      = Control.A.camera.Camera_SolarSystem.fieldOfView;

		orbitMotionFinder.SetTarget(Target.Pos3D);

		FollowObjectBase();
	}

    public enum SkyboxType
	{
		/// <summary>
		/// Only `Atmosphere` changes behaviour in `LateUpdate`.
		/// </summary>
		None, Atmosphere, DefaultStars
	}

	public enum CameraAction
	{
		None, DefFOV
	}

	public enum CameraActionMotion
	{
		/// <summary>
		/// Picks the zoom the `DefFOV` action starts from before tweening to 60°. `None` snaps
		/// straight to 60° with no tween.
		/// </summary>
		None, FromInner, FromOuter
	}
}
