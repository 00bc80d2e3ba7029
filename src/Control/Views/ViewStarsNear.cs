/*
 * Drives a stellar-neighbourhood camera view. Orbit events, zoombar input and constellation
 * overrides mostly just set updatePending, and LateUpdate does the real work at most once per
 * frame. That work maps the orbit zoom to a camera distance in parsecs, fades constellation lines,
 * writes the zoom back to the zoombar, labels the distance and places the skybox, star and
 * solar-system cameras. Crossing one parsec swaps between a solar and a star camera space, and Sun
 * hover and selection move between body and star selections. Zooming in past zero hands over to
 * the heliocentric view, carrying over rotation, speed and leftover zoom.
 */
using UnityEngine;

public class ViewStarsNear : ViewConstruct
{
	public const string ID = "starsNear";

	public Options_View_StarsNear options;
	public CameraOrbitMotion orbitMotion;
	public CameraOrbitMotionFinder orbitMotionFinder;
	public Material materialSkybox;

	public ControlUI_Zoombar zoombar;
	public ControlUI_ScreenTopics screenTopics;

	public GroundGrid groundGrid;
	public StarPositionLines starLines;

	/// <summary>
	/// Lower distance limit, equal to the heliocentric view's maximum camera distance converted
	/// through PC2AU and AU_SIZE into this view's parsec units, so the two views meet at the
	/// handover.
	/// </summary>
	public static float STARSCAMERA_DIST_MIN = ViewHeliocentric.SOLARCAMERA_DIST_MAX / (Kepler.PC2AU * ViewHeliocentric.AU_SIZE);
	public static float STARSCAMERA_DIST_MAX = 200;
	public static float SOLARCAMERA_DIST = 100; // distance of solar system objects center from camera

	[System.NonSerialized]
	public bool updatePending = true;
	private float _skyboxOpacity = 1;

	bool showConstellationLinesGlobal;
	bool showConstellationLinesLocal;

	/// <summary>
	/// Records which space LateUpdate last applied. Pending never equals a computed space, so the
	/// first LateUpdate after enabling always runs the switch block.
	/// </summary>
	enum CameraSpace
	{
		Pending = 0,
		Solar = 1,
		Stars = 2
	}
	CameraSpace cameraSpace = CameraSpace.Pending;

    public ViewStarsNear() : base(ID)
    {
        Construct();
    }
    public ViewStarsNear(string id) : base(id)
    {
        Construct();
    }
    void Construct()
    {
    }

    void Awake()
	{
		orbitMotion.OnOrbitAndZoom += new CameraOrbitMotion.EventHandler(OnOrbitMotion);
		orbitMotion.OnUserTriggerZoom += OnOrbitMotionTriggerZoom;
		// Only the near-end overshoot is enabled. OnOrbitMotionZoomOvershoot then acts only on a
		// negative ZoomFinal, which it treats as leaving for the heliocentric view.
		orbitMotion.EnableZoomOvershoot0 = true;
		orbitMotion.EnableZoomOvershoot1 = false;
		orbitMotion.OnZoomOvershoot += OnOrbitMotionZoomOvershoot;
		UpdateOrbitMotionZoomStepDistance();
		// The finder stays off until FindObjectBase turns it on for a search.
		orbitMotionFinder.enabled = false;
	}
	public void UpdateOrbitMotionZoomStepDistance()
	{
		// OnZoombarButton0 and GotoHeliocentric use the ratio of this ZoomStep to the heliocentric
		// ZoomStep to convert zoom amounts between the two views.
		orbitMotion.UpdateZoomStepFromDistanceRange(STARSCAMERA_DIST_MIN, STARSCAMERA_DIST_MAX, 0.35f);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		Control.A.camera.Camera_Skybox.gameObject.SetActive(true);
		Control.A.camera.Camera_Stars.gameObject.SetActive(true);

		Control.A.camera.SetSkybox(materialSkybox);

		Control.A.solarSystem.Sun.SetActive(true);
		Control.A.solarSystem.Sun.Calc.OverrideScale = new CalcOrbital.OverrideScaleDelegate(ViewHeliocentric.OverrideBodyScaleRealistic);
		Control.A.solarSystem.Sun.Quad.SetScreenSize(16);
		Control.A.solarSystem.Sun.Calc.UpdateScale();

		Control.A.stars.constTopics.SetActive(false);
		Control.A.stars.starsTopics.SetDefKeys(starLines.starKeysTopic);
		// Each handler is removed before it is added, so enabling the view again does not
		// subscribe it twice.
		zoombar.value.change -= OnZoombarValueChange;
		zoombar.value.change += OnZoombarValueChange;
		zoombar.sliderControl.drag.change -= OnZoombarDragChange;
		zoombar.sliderControl.drag.change += OnZoombarDragChange;
		zoombar.onClickButton0 -= OnZoombarButton0;
		zoombar.onClickButton0 += OnZoombarButton0;
		zoombar.onClickButton1 -= OnZoombarButton1;
		zoombar.onClickButton1 += OnZoombarButton1;

		zoombar.topics.spacing = 8;
		zoombar.topics.ClearTopics();
		zoombar.topics.AddTopicLocalized("ui/view/nearStars");
		zoombar.topics.AddTopicLocalized("ui/view/farStars");

		// The options listeners use the same remove-then-add pattern.
		options.RemoveListeners();
		options.AddListeners();
		options.UpdateValues();

		// Constellations can't be hovered or selected in this view, and any existing constellation
		// hover or selection is cleared.
		Control.A.stars.selection.hoverableConst = false;
		Control.A.stars.selection.selectableConst = false;
		Control.A.stars.selection.constOver.v = null;
		Control.A.stars.selection.constSel.v = null;

		orbitMotion.ZoomSpeedMult = 1;

		updatePending = true;
	}

	protected override void OnDisable()
	{
		screenTopics.Clear();
		options.RemoveListeners();

		zoombar.value.change -= OnZoombarValueChange;
		zoombar.onClickButton0 -= OnZoombarButton0;
		zoombar.onClickButton1 -= OnZoombarButton1;

		// Resetting to Pending makes the next enable re-run the space switch, which re-activates
		// the right cameras and grid layer even when the distance is unchanged.
		cameraSpace = CameraSpace.Pending;

		base.OnDisable();
	}

	void OnOrbitMotion()
	{
		updatePending = true;
	}

	void OnOrbitMotionZoomOvershoot()
	{
		// A negative final zoom means the user zoomed in past the near limit.
		if (orbitMotion.ZoomFinal < 0)
		{
			GotoHeliocentric();
		}
	}

	void OnOrbitMotionTriggerZoom()
	{
		orbitMotion.ZoomSpeedMult = 1;
	}

	void OnZoombarDragChange()
	{
		// Dragging the slider triples the zoom speed. A user-triggered zoom resets it to 1 in
		// OnOrbitMotionTriggerZoom.
		orbitMotion.ZoomSpeedMult = zoombar.sliderControl.drag.v ? 3 : 1;
	}

	void OnZoombarValueChange()
	{
		// The bar value becomes the zoom target directly. LateUpdate writes the zoom back to the
		// bar with this handler detached.
		orbitMotion.ZoomFinal = zoombar.value.v;
		updatePending = true;
	}
	void OnZoombarButton0()
	{
		// Targets half a heliocentric zoom step below zero, expressed in this view's units. With a
		// star step of 0.2 and a heliocentric step of 0.4 the target is -0.25, and
		// GotoHeliocentric turns that into a heliocentric target of 0.5.
		orbitMotion.ZoomFinal = -0.5f * (orbitMotion.ZoomStep / ControlSSS3.A.view_heliocentric.orbitMotion.ZoomStep);
		orbitMotion.ZoomSpeedMult = 2;
		updatePending = true;
	}
	void OnZoombarButton1()
	{
		// Zooms to the far end of the range at double speed.
		orbitMotion.ZoomFinal = 1;
		orbitMotion.ZoomSpeedMult = 2;
		updatePending = true;
	}

	void GotoHeliocentric()
	{
		ViewHeliocentric viewHeliocentric = ControlSSS3.A.view_heliocentric;

		//transition starscam_dist -> SOLARCAMERA_DIST -> solarcam_dist
		float endZoomCarry = 1;
		// Speed is captured so the heliocentric view keeps moving at the same pace.
		float zoomSpeedMult = orbitMotion.ZoomSpeedMult;
		if (orbitMotion.ZoomFinal < 0)
		{
			// Converts the overshoot into heliocentric zoom units and subtracts it from that
			// view's zoom of 1. For example, ZoomFinal -0.1 with steps 0.4 and 0.2 gives 1 - 0.2 =
			// 0.8. A large overshoot clamps to 0.
			endZoomCarry = Mathf.Clamp01(1 + orbitMotion.ZoomFinal * (viewHeliocentric.orbitMotion.ZoomStep / orbitMotion.ZoomStep));
		}

		// This view is parked at zoom 0 before switching away.
		orbitMotion.Zoom = 0;
		orbitMotion.Stop(false);

		ControlSSS3.A.ui.SetViewHeliocentric();

		viewHeliocentric.UpdateOrbitMotionZoomStepDistance();
		viewHeliocentric.orbitMotion.SetRotation(orbitMotion.Rotation);
		// The heliocentric view starts at zoom 1 and then moves toward the carried target.
		viewHeliocentric.orbitMotion.SetZoom(1, true);
		viewHeliocentric.orbitMotion.ZoomFinal = endZoomCarry;
		viewHeliocentric.orbitMotion.ZoomSpeedMult = zoomSpeedMult;
	}

	public void ShowConstellationLinesOverride(bool showGlobal, bool showLocal)
	{
		showConstellationLinesGlobal = showGlobal;
		showConstellationLinesLocal = showLocal;
		// The line objects stay active if either flag is set. LateUpdate derives the opacity from
		// the pair.
		Control.A.stars.constLines.SetActive(showGlobal || showLocal);
		updatePending = true;
	}

	/// <summary>
	/// Formats a distance in parsecs. Below one light year it is shown in AU, otherwise in light
	/// years. Values from 100 up round to about two significant digits (437 becomes 440, 5230
	/// becomes 5200), and values of 100 million or more are not rounded.
	/// </summary>
	string GetDistTopic(float distPC)
	{
		string part1 = "";
		string part2 = "";

		float dAU = distPC * Kepler.PC2AU;
		float dLY = distPC * Kepler.PC2LY;
		if (dLY < 1)
		{
			if (dAU < 100)
			{
				// Small values round to whole units but never to zero, so 0.2 AU reads as 1.
				dAU = Mathf.Max(Mathf.Round(dAU), 1);
			}
			else if (dAU < 1000)
			{
				dAU = Mathf.Round(dAU / 10f) * 10;
			}
			else if (dAU < 10000)
			{
				dAU = Mathf.Round(dAU / 100f) * 100;
			}
			else if (dAU < 100000)
			{
				dAU = Mathf.Round(dAU / 1000f) * 1000;
			}
			else if (dAU < 1000000)
			{
				dAU = Mathf.Round(dAU / 10000f) * 10000;
			}
			else if (dAU < 10000000)
			{
				dAU = Mathf.Round(dAU / 100000f) * 100000;
			}
			else if (dAU < 100000000)
			{
				dAU = Mathf.Round(dAU / 1000000f) * 1000000;
			}

			// The format groups digits in threes with spaces, and Trim removes the spaces left by
			// empty leading groups, so 25000 reads "25 000".
			part2 = dAU.ToString("### ### ### ### ### ###").Trim() + " " + I2.Loc.LocalizationManager.GetTranslation("basics/dist/au_abbr");
		}
		else
		{
			if (dLY < 100)
			{
				dLY = Mathf.Max(Mathf.Round(dLY), 1);
			}
			else if (dLY < 1000)
			{
				dLY = Mathf.Round(dLY / 10f) * 10;
			}
			else if (dLY < 10000)
			{
				dLY = Mathf.Round(dLY / 100f) * 100;
			}
			else if (dLY < 100000)
			{
				dLY = Mathf.Round(dLY / 1000f) * 1000;
			}
			else if (dLY < 1000000)
			{
				dLY = Mathf.Round(dLY / 10000f) * 10000;
			}
			else if (dLY < 10000000)
			{
				dLY = Mathf.Round(dLY / 100000f) * 100000;
			}
			else if (dLY < 100000000)
			{
				dLY = Mathf.Round(dLY / 1000000f) * 1000000;
			}
			part2 = dLY.ToString("### ### ### ### ### ###").Trim() + " " + I2.Loc.LocalizationManager.GetTranslation("basics/dist/ly_plural");
		}
		return (part1 != "" ? part1 + ": " : "") + part2;
	}

	void LateUpdate()
	{
		// Returns early unless something marked the view dirty.
		if (updatePending == false)
			return;
		updatePending = false;

		// Zoom can go below 0 during an overshoot, so it is clamped before it drives the line
		// fades.
		float zoomGlobal = Mathf.Clamp01(orbitMotion.Zoom);

		if (showConstellationLinesGlobal && showConstellationLinesLocal)
		{
			Control.A.stars.constLines.SetOpacity(1);
		}
		else if (showConstellationLinesGlobal && !showConstellationLinesLocal)
		{
			// Global-only lines fade out over the first 0.2 of zoom: opaque at 0, half at 0.1,
			// hidden from 0.2 upward. The local-only case is the inverse.
			Control.A.stars.constLines.SetOpacity(1 - Mathf.Clamp01(zoomGlobal / 0.2f));
		}
		else if (!showConstellationLinesGlobal && showConstellationLinesLocal)
		{
			Control.A.stars.constLines.SetOpacity(Mathf.Clamp01(zoomGlobal / 0.2f));
		}
		else
		{
			Control.A.stars.constLines.SetOpacity(0);
		}

		// The handler is detached so writing the bar does not feed back into ZoomFinal and mark
		// the view dirty again.
		zoombar.value.change -= OnZoombarValueChange;
		zoombar.SetValueFromZoomTween(orbitMotion.Zoom, orbitMotion.ZoomFinal);
		zoombar.value.change += OnZoombarValueChange;

		// Camera distance in parsecs, derived from the unclamped zoom. It drives the label, the
		// space switch, the grid scale and the star camera position.
		float distanceHelio = CameraOrbitMotion.CalculateDistanceFromZoom(STARSCAMERA_DIST_MIN, STARSCAMERA_DIST_MAX, orbitMotion.Zoom);
		screenTopics.Set("", "ui/view/stellarNeighborhood", GetDistTopic(distanceHelio), "");

		// Below one parsec the solar-system camera is used. The block below runs only when the
		// space changes or on the first pass after enabling.
		CameraSpace cameraSpaceNew = distanceHelio < 1 ? CameraSpace.Solar : CameraSpace.Stars;
		if (cameraSpace != cameraSpaceNew)
		{
			cameraSpace = cameraSpaceNew;

			if (cameraSpace == CameraSpace.Solar)
			{
				// Star key 0 is paired with the Sun body, so a selected or hovered Sun star is
				// mirrored onto the Sun body in solar space.
				if (Control.A.sel.selStar.v != null)
				{
					if (Control.A.sel.selStar.v.key == 0)
					{
						Control.A.solarSystem.Selection.bodySel.v = Control.A.solarSystem.Sun;
					}
				}
				if (Control.A.sel.overStar.v != null)
				{
					if (Control.A.sel.overStar.v.key == 0)
					{
						Control.A.solarSystem.Selection.bodyOver.v = Control.A.solarSystem.Sun;
					}
				}
			}
			else
			{
				if (Control.A.sel.selBody.v != null)
				{
					if (Control.A.sel.selBody.v == Control.A.solarSystem.Sun)
					{
						// Going back to star space, a Sun body selection or hover moves to
						// StarsList.Stars[0], and both body selections are then cleared.
						Control.A.stars.selection.starSel.v = StarsList.Stars[0];
					}
				}
				if (Control.A.sel.overBody.v != null)
				{
					if (Control.A.sel.overBody.v == Control.A.solarSystem.Sun)
					{
						Control.A.stars.selection.starOver.v = StarsList.Stars[0];
					}
				}
				Control.A.solarSystem.Selection.bodySel.v = null;
				Control.A.solarSystem.Selection.bodyOver.v = null;
			}

			Control.A.camera.Camera_SolarSystem.gameObject.SetActive(cameraSpace == CameraSpace.Solar);

			// The star particles draw the Sun only while the solar-system camera is off.
			Control.A.stars.particles.ShowSun(cameraSpace != CameraSpace.Solar);
			groundGrid.gameObject.layer = LayerMask.NameToLayer(cameraSpace == CameraSpace.Solar ? "SolarSystem" : "Stars");
		}

		groundGrid.center = Vector3.zero;
		float scaleMultiply = 1;
		if (cameraSpace == CameraSpace.Solar)
		{
			// In solar space the grid grows as the camera closes in. At half of
			// STARSCAMERA_DIST_MIN the factor is twice SOLARCAMERA_DIST / SOLARCAMERA_DIST_MAX.
			scaleMultiply = SOLARCAMERA_DIST / ViewHeliocentric.SOLARCAMERA_DIST_MAX * (STARSCAMERA_DIST_MIN / distanceHelio);
		}
		else
		{
			// In star space the grid scale is fixed.
			scaleMultiply = STARSCAMERA_DIST_MIN / ViewHeliocentric.SOLARCAMERA_DIST_MAX;
		}
		groundGrid.SetBaseScaleMultiply(scaleMultiply);

		foreach (Camera cam in Control.A.camera.CamerasBase)
			cam.transform.rotation = orbitMotion.transform.rotation;
		Control.A.camera.Camera_Skybox.transform.rotation = SCSolarSystem.Galactic2SolarSkyboxRotation * Control.A.camera.Camera_Skybox.transform.rotation;
		// The star camera sits distanceHelio behind the orbit centre along the view direction. The
		// solar camera instead uses the fixed SOLARCAMERA_DIST.
		Control.A.camera.Camera_Stars.transform.position = orbitMotion.Center + orbitMotion.transform.forward * -distanceHelio;
		if (cameraSpace == CameraSpace.Solar)
		{
			Control.A.camera.Camera_SolarSystem.transform.position = orbitMotion.Center + orbitMotion.transform.forward * -SOLARCAMERA_DIST;
		}
	}

	/// <summary>
	/// Blends the skybox tint from black at 0 to the original tint at 1, so 0.5 gives half of each
	/// RGB channel. The original tint is read once, on the first get or set, so later writes don't
	/// compound.
	/// </summary>
	public float skyboxOpacity
	{
		get
		{
			if (skyboxColorOriginalFound == false)
			{
				skyboxColorOriginalFound = true;
				skyboxColorOriginal = materialSkybox.GetColor("_Tint");
			}
			return _skyboxOpacity;
		}
		set
		{
			// Equal values are ignored. Because the field starts at 1, setting 1 before any other
			// change leaves the material untouched.
			if (_skyboxOpacity != value)
			{
				_skyboxOpacity = value;

				if (skyboxColorOriginalFound == false)
				{
					skyboxColorOriginalFound = true;
					skyboxColorOriginal = materialSkybox.GetColor("_Tint");
				}

				Color skyboxColor = Color.Lerp(Color.black, skyboxColorOriginal, _skyboxOpacity);
				materialSkybox.SetColor("_Tint", skyboxColor);
			}
		}
	}
	Color skyboxColorOriginal;
	bool skyboxColorOriginalFound = false;

	/// <summary>
	/// Sets up the finder from the star camera's distance to the origin and its field of view,
	/// stops the orbit motion, then enables the finder. Callers set the target first.
	/// </summary>
	void FindObjectBase()
	{
		orbitMotionFinder.groundPosition = Vector3.zero;
		orbitMotionFinder.observerOffset = Control.A.camera.Camera_Stars.transform.position.magnitude;
		orbitMotionFinder.fov = Control.A.camera.Camera_Stars.fieldOfView;
		orbitMotion.Stop(false);

		orbitMotionFinder.enabled = true;
	}

	public void FindObject(ConstellationInfo Target)
	{
		// A request for the target the running finder already has, with no FindObject set, returns
		// early instead of restarting the search.
		if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == null && orbitMotionFinder.FindTarget == Target.LineStarsCenterN) { return; }
		orbitMotionFinder.SetTarget(Target.LineStarsCenterN);

		FindObjectBase();
	}

	public void FindObject(StarInfo Target)
	{
		// Same early return as the constellation overload, compared on the star's position.
		if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == null && orbitMotionFinder.FindTarget == Target.Pos3D) { return; }
		orbitMotionFinder.SetTarget(Target.Pos3D);

		FindObjectBase();
	}
}
