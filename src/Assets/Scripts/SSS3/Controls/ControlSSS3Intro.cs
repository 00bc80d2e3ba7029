/*
 * Plays an automatic, timed sequence of scripted camera moves across several astronomy views, and
 * ends it when the left mouse button is released. The component's Unity Update invokes the shared
 * onUpdate action while status is Loading or Running. Each IntroStep subscribes its own Update to
 * that action from Run until Stop, so a step receives frames only while it plays. Run sets status
 * to Loading, hides the UI and preloads the heliocentric view for eleven onUpdate frames; Run2
 * then starts steps[0]. Each step calls Next when its timeline ends, which stops all steps and
 * starts the following one, wrapping to the first. Update also shows a timed series of localized
 * captions, and Finish restores selection, options and location before calling the caller's
 * callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The step fields are public and serializable, but Init replaces them with new instances built
/// from the ControlSSS3.A views the first time Run is called.
/// </summary>
public class ControlSSS3Intro : MonoBehaviour {

  [Header("------------")]
  public TechUI_HideOnTime topicTimer;
  public TextMeshProUGUI topic;

  // ------------ Intro Events --------------

  public Action onUpdate;

  // ------------ Intro Steps --------------
  [Serializable]
  public class IntroStep {
    /// <summary>
    /// Back reference used to subscribe to onUpdate and to call Next when this step's timeline
    /// ends.
    /// </summary>
    protected ControlSSS3Intro intro;
    private ViewConstruct[] views;
    /// <summary>
    /// Next scans steps for the first one with isPlaying set to find the current step. Run sets the
    /// flag and Stop clears it.
    /// </summary>
    public bool isPlaying = false;
    /// <summary>
    /// Time.time at the last Run, or -1 while stopped; subclasses measure their timeline as
    /// Time.time - timeStart.
    /// </summary>
    public float timeStart = -1;

    public IntroStep(ControlSSS3Intro _intro, ViewConstruct[] _views) {
      intro = _intro;
      views = _views;
    }

    /// <summary>
    /// Removing the handler before adding it leaves exactly one subscription, even when Run is
    /// called on a step that is already playing. Removing a handler that is not present does
    /// nothing.
    /// </summary>
    public virtual void Register() {
      intro.onUpdate -= Update;
      intro.onUpdate += Update;
    }

    public virtual void Unregister() {
      intro.onUpdate -= Update;
    }

    public virtual void Run() {
      Run(0);
    }
    /// <summary>
    /// Sets state, subscribes, and then calls Update once, so the first frame is applied without
    /// waiting for the next onUpdate. Overrides do their view setup first and call this last, so
    /// that first Update sees the configured view.
    /// </summary>
    public virtual void Run(int localStep) {
      isPlaying = true;
      timeStart = Time.time;
      Register();
      Update();
    }

    /// <summary>
    /// StopSteps calls this on every step, including steps that never ran. Overrides must therefore
    /// tolerate being stopped while not playing.
    /// </summary>
    public virtual void Stop() {
      isPlaying = false;
      timeStart = -1;
      Unregister();
    }

    public virtual void Update() {
    }
  }

  /// <summary>
  /// Drives one combined zoom value across two views. Above zoomRangeHelio the stars view is active
  /// and zoom = zoomRangeHelio + zoomRangeStars * starsZoom; at or below it the heliocentric view
  /// is active and zoom = zoomRangeHelio * helioZoom. A single Update can therefore finish the
  /// stars phase and start the heliocentric phase in the same frame.
  /// </summary>
  [Serializable]
  public class StepFromStarsToHelio : IntroStep {

    /// <summary>
    /// The view most recently configured by SetViewStars or SetViewHelio, so each one configures
    /// its view only once per switch. Stop clears it so the next Run configures the view again.
    /// </summary>
    private ViewConstruct viewAct;
    private ViewStarsNear viewStars;
    private ViewHeliocentric viewHelio;

    /// <summary>
    /// Base zoom steps of both cameras at zoomStepBaseSpeed. They are used only to size
    /// zoomRangeStars relative to zoomRangeHelio.
    /// </summary>
    private float zoomStepBaseHelio;
    private float zoomStepBaseStars;
    private float zoomRangeHelio;
    private float zoomRangeStars;
    public float zoom;
    /// <summary>
    /// Ramps up each frame in Update, capped at zoomStepBaseSpeed; Run sets its starting value.
    /// </summary>
    private float zoomStepSpeed;
    private float zoomStepBaseSpeed = 0.25f;

    /// <summary>
    /// Stays at -1 until the heliocentric zoom falls back to its minimum inward speed. Once set,
    /// the step advances durationHelioNear seconds later.
    /// </summary>
    private float timeStartHelioNear = -1;
    private float durationHelioNear = 5.0f;
    
    private DateTime dateStart = new DateTime(2017, 5, 3, 0, 0, 0, 0, DateTimeKind.Utc);

    public StepFromStarsToHelio(ControlSSS3Intro _intro, ViewStarsNear _viewStars, ViewHeliocentric _viewHelio) : base(_intro, new ViewConstruct[] { _viewStars, _viewHelio }) {
      viewStars = _viewStars;
      viewHelio = _viewHelio;

      // CameraOrbitMotion converts each view's camera distance range and speed into a zoom step
      // size.
      zoomStepBaseHelio = CameraOrbitMotion.CalculateZoomStepFromDistanceRange( ViewHeliocentric.SOLARCAMERA_DIST_MIN, ViewHeliocentric.SOLARCAMERA_DIST_MAX, zoomStepBaseSpeed);
      zoomStepBaseStars = CameraOrbitMotion.CalculateZoomStepFromDistanceRange( ViewStarsNear.STARSCAMERA_DIST_MIN, ViewStarsNear.STARSCAMERA_DIST_MAX, zoomStepBaseSpeed);
      zoomRangeHelio = 1.0f;
      // Scales the stars range by the ratio of the two step sizes. For example, if the stars step
      // were twice the heliocentric step, zoomRangeStars would be 2 and the combined zoom would
      // run from 3 down to 1 during the stars phase.
      zoomRangeStars = zoomRangeHelio * (zoomStepBaseStars / zoomStepBaseHelio);
    }

    private float _viewStarsOpacity = 1;
    public float viewStarsOpacity {
      get { return _viewStarsOpacity; }
      set {
        // Skips the writes when the value is unchanged, because the setter is assigned every
        // frame.
        if(_viewStarsOpacity == value) return;
        _viewStarsOpacity = value;
        Control.A.stars.particles.opacity = _viewStarsOpacity;
        // The skybox gets the square of the particle opacity, so it lags behind; 0.5 gives 0.25.
        viewStars.skyboxOpacity = _viewStarsOpacity * _viewStarsOpacity;
      }
    }

    private float _viewStarsGroundOpacity = 1;
    public float viewStarsGroundOpacity {
      get { return _viewStarsGroundOpacity; }
      set {
        if(_viewStarsGroundOpacity == value) return;
        _viewStarsGroundOpacity = value;
        // SetViewStars starts this at -1.2 and Update adds 0.5 per second, so it reaches 0 after
        // 2.4 seconds and 1 after 4.4 seconds.
        viewStars.groundGrid.tweenOpacity = _viewStarsGroundOpacity;
      }
    }

    /// <summary>
    /// Disables both orbitMotion components so that only the scripted SetZoom and SetRotation calls
    /// move the cameras; Stop turns them back on. localStep 0 starts at the top of the stars range
    /// at a slow speed, and localStep 1 starts at the heliocentric boundary at base speed.
    /// </summary>
    public override void Run(int localStep) {
      viewStars.orbitMotion.enabled = false;
      viewHelio.orbitMotion.enabled = false;

      if(localStep == 0) {
        zoom = (zoomRangeHelio + zoomRangeStars);
        zoomStepSpeed = 0.05f;

      } else if(localStep == 1) {
        zoom = (zoomRangeHelio);
        zoomStepSpeed = zoomStepBaseSpeed;

      } else {
        // For any other value the error is logged, but base.Run still runs with whatever zoom and
        // zoomStepSpeed were left over.
        Debug.LogError("Intro Step Not Found");
      }

      base.Run(localStep);
    }

    public void SetViewStars() {
      // The early return makes this cheap to call every frame. It also keeps the fade-in opacities
      // below from being reset on every frame.
      if(viewAct == viewStars) return;
      viewAct = viewStars;
      // ---
      viewStars.Enable();
      viewStars.options.show_majorstars.v = false;
      viewStars.options.show_constellation_lines.v = true;
      viewStars.options.show_constellation_lines_local.v = false;
      viewStars.options.show_groundGrid.v = true;
      viewStars.options.show_screenTopics.v = false;
      viewStars.orbitMotion.SetRotation(38, 36, 0, true);
      // Both opacities start low and are raised by Update during the stars phase.
      viewStarsOpacity = 0;
      viewStarsGroundOpacity = -1.2f;
    }

    public void SetViewHelio() {
      if(viewAct == viewHelio) return;
      viewAct = viewHelio;
      // ---
      viewHelio.Enable();
      viewHelio.options.sizes_large.v = true;
      viewHelio.options.show_planets.v = true;
      viewHelio.options.show_planet_names.v = false;
      viewHelio.options.show_planet_orbits.v = true;
      viewHelio.options.show_dwarfPlanets.v = false;
      viewHelio.options.show_dwarfPlanet_names.v = false;
      viewHelio.options.show_dwarfPlanet_orbits.v = false;
      viewHelio.options.show_comets.v = false;
      viewHelio.options.show_comet_names.v = false;
      viewHelio.options.show_comet_trajs.v = false;
      viewHelio.options.show_constellations.v = true;
      viewHelio.options.show_constellation_names.v = false;
      viewHelio.options.show_constellation_lines.v = true;
      viewHelio.options.show_star_names.v = false;
      viewHelio.options.show_asteroidBelt.v = true;
      viewHelio.options.show_groundGrid.v = true;
      viewHelio.options.show_screenTopics.v = false;

      viewHelio.orbitMotion.SetRotation(38f, 36f, 0, true);
      // Sets the simulation date and calls Play with 8 * 86400 = 691200.
      Control.A.date.SetDate(dateStart);
      Control.A.date.Play(8 * 86400f);
      // Restarts the hold timer each time the heliocentric view is entered.
      timeStartHelioNear = -1;
    }

    /// <summary>
    /// Restores full star opacities so that later views do not inherit the faded values, then
    /// re-enables user camera motion.
    /// </summary>
    public override void Stop() {
      viewAct = null;
      viewStarsOpacity = 1;
      viewStarsGroundOpacity = 1;
      // ---
      viewStars.orbitMotion.enabled = true;
      viewHelio.orbitMotion.enabled = true;
      base.Stop();
    }

    /// <summary>
    /// The stars block may lower zoom to zoomRangeHelio or below, and the heliocentric block then
    /// runs in the same frame.
    /// </summary>
    public override void Update() {

      if(zoom > zoomRangeHelio) {
        SetViewStars();
        // --
        float zoomActStars = (zoom - zoomRangeHelio) / zoomRangeStars;
        // The target lies below zero (-0.5 when zoomRangeStars is 2), so the eased motion still
        // has speed when it crosses 0 and does not stall at the boundary.
        float zoomFinalStars = zoomRangeHelio * -1 / zoomRangeStars;

        // ---
        float zoomNextStars = zoomActStars;
        float zoomDeltaStars = Mathf.Abs(zoomFinalStars - zoomActStars);
        float zoomDeltaStarsSign = (zoomFinalStars - zoomActStars > 0) ? 1 : -1;

        // ---
        zoomStepSpeed = Mathf.Min(zoomStepSpeed + (zoomStepBaseSpeed * Time.deltaTime * 0.2f), zoomStepBaseSpeed);
        // The ramp adds 0.2 of the base speed per second, so climbing from 0.05 to 0.25 takes 4
        // seconds. The step size is recomputed from the current speed.
        float zomStepStarsNow = CameraOrbitMotion.CalculateZoomStepFromDistanceRange(ViewStarsNear.STARSCAMERA_DIST_MIN, ViewStarsNear.STARSCAMERA_DIST_MAX, zoomStepSpeed);

        // Within a tiny fraction of a step the zoom snaps straight to the target.
        if(zoomDeltaStars > zomStepStarsNow * 0.00001f) {
          // Full speed applies while the target is at least one step away, and the speed eases off
          // closer in; half a step away gives 0.5^0.8 ≈ 0.57.
          float deltaNorm = Mathf.Pow(Mathf.Clamp01(zoomDeltaStars / zomStepStarsNow), 0.8f);
          // deltaTime * 10 means ten steps per second at full speed, which is about 0.167 of a
          // step per frame at 60 fps.
          float zoomStepEffective = zomStepStarsNow * (Time.deltaTime * 10) * deltaNorm;
          // Capping the move at the remaining distance prevents overshooting the target.
          if(zoomStepEffective > zoomDeltaStars) zoomStepEffective = zoomDeltaStars;
          zoomNextStars = zoomActStars + zoomStepEffective * zoomDeltaStarsSign;

        } else {
          zoomNextStars = zoomFinalStars;
        }
        // ---
        if(zoomNextStars > 0) {
          // Only positive zooms reach the stars camera. Once the value crosses 0, that camera
          // stays at its last positive zoom and the combined zoom drops into the heliocentric
          // range.
          viewStars.orbitMotion.SetZoom(zoomNextStars, true);
          viewStars.updatePending = true;
        }

        // --
        zoom = zoomRangeHelio + zoomRangeStars * zoomNextStars;
        // Stars fade in from 0 to 1 over 1 second, and the ground grid fades in at half that rate.
        viewStarsOpacity = Mathf.Min(viewStarsOpacity + Time.deltaTime * 1.0f, 1);
        viewStarsGroundOpacity = Mathf.Min(viewStarsGroundOpacity + Time.deltaTime * 0.5f, 1);
      }

      // ---
      if(zoom <= zoomRangeHelio) {
        SetViewHelio();
        // --
        float zoomActHelo = (zoom / zoomRangeHelio);
        // Target for the eased heliocentric zoom, just beyond SOLARCAMERA_ZOOM_INNER.
        float zoomFinalHelo = (ViewHeliocentric.SOLARCAMERA_ZOOM_INNER + 0.02f);
        
        // ---
        float zoomNextHelio = zoomActHelo;
        float zoomDeltaHelio = Mathf.Abs(zoomFinalHelo - zoomActHelo);
        float zoomDeltaHelioSign = (zoomFinalHelo - zoomActHelo > 0) ? 1 : -1;

        // ---
        zoomStepSpeed = Mathf.Min(zoomStepSpeed + (zoomStepBaseSpeed * Time.deltaTime * 0.25f), zoomStepBaseSpeed);
        float zomStepHelioNow = CameraOrbitMotion.CalculateZoomStepFromDistanceRange( ViewHeliocentric.SOLARCAMERA_DIST_MIN, ViewHeliocentric.SOLARCAMERA_DIST_MAX, zoomStepSpeed);
        
        if(zoomDeltaHelio > zomStepHelioNow * 0.00001f) {
          float deltaNorm = Mathf.Pow(Mathf.Clamp01(zoomDeltaHelio / zomStepHelioNow), 0.8f);
          float zoomStepEffective = zomStepHelioNow * (Time.deltaTime * 10) * deltaNorm;
          if(zoomStepEffective > zoomDeltaHelio) zoomStepEffective = zoomDeltaHelio;
          zoomNextHelio = zoomActHelo + zoomStepEffective * zoomDeltaHelioSign;

        } else {
          zoomNextHelio = zoomFinalHelo;
        }

        // ---
        zoomDeltaHelio = (zoomNextHelio - zoomActHelo);
        // Enforces a minimum inward speed of 0.01 per second. When the eased move is smaller, or
        // points outward, it is replaced by -0.01 * deltaTime and the result is clamped to 0..1.
        // The first frame this happens starts the hold timer.
        float zoomDeltaMaximumHelio = -0.01f * Time.deltaTime;
        if(zoomDeltaHelio > zoomDeltaMaximumHelio) {
          zoomDeltaHelio = zoomDeltaMaximumHelio;
          zoomNextHelio = Mathf.Clamp01(zoomActHelo + zoomDeltaHelio);
          
          if(timeStartHelioNear == -1) {
            timeStartHelioNear = Time.time;
          }
        }

        // ---
        viewHelio.orbitMotion.SetZoom(zoomNextHelio, true);
        viewHelio.updatePending = true;

        // ---
        zoom = zoomRangeHelio * zoomNextHelio;

        // ---
        if(timeStartHelioNear != -1 && (Time.time - timeStartHelioNear) > durationHelioNear) {
          // Advances to the next step 5 seconds (durationHelioNear) after the minimum-speed creep
          // began.
          intro.Next();
        }
      }
    }
  }

  /// <summary>
  /// Shows the Earth with ambient light held black and then restored, while the date, rotation and
  /// zoom advance at an accelerating rate. It advances after 11 seconds.
  /// </summary>
  [Serializable]
  public class StepEarthDawn : IntroStep {
    private ViewPlanetSystem viewPlanet;

    private DateTime dateStart = new DateTime(2017, 5, 31, 12, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// These deltas apply per unit of speed * deltaTime: 15 minutes of date, -8 degrees of rotation
    /// and 0.015 of zoom.
    /// </summary>
    private TimeSpan dateDelta = new TimeSpan(0, 15, 0);
    private Vector2 rotationStart = new Vector2(-12, 0);
    private Vector2 rotationDelta = new Vector2(-8, 0);
    private float zoomStart = 0.0f;
    private float zoomDelta = 0.015f;
    /// <summary>
    /// Starts at 0.25 and grows by 1/8 per second up to 2. By the 11-second end it reaches 0.25 +
    /// 11/8 = 1.625.
    /// </summary>
    private float speed;

    /// <summary>
    /// Captured only on the first Run, and written back by Stop.
    /// </summary>
    private Color ambientColorOriginal;
    private Color ambientColorOccluded = Color.black;
    private float occludedPercent = 0;
    /// <summary>
    /// Seconds into the step after which the ambient light starts returning. The fade-back begins
    /// 0.4 seconds before this mark.
    /// </summary>
    private float timeStartOccluded = 1.826756f;

    public StepEarthDawn(ControlSSS3Intro _intro, ViewPlanetSystem _viewPlanet) : base(_intro, new ViewConstruct[] { _viewPlanet } ) {
      viewPlanet = _viewPlanet;
    }

    public override void Run(int localStep) {
      viewPlanet.orbitMotion.enabled = false;
      speed = 0.25f;
      occludedPercent = 1;
      Control.A.solarSystem.SunFlare.SetOcclusionImmediate(true);

      // Captured only when not already playing, so running again while playing does not save the
      // black occluded color as the original.
      if(!isPlaying) ambientColorOriginal = RenderSettings.ambientLight;
      RenderSettings.ambientLight = ambientColorOccluded;

      Control.A.date.Pause();
      Control.A.date.SetDate(dateStart);
      // ---
      viewPlanet.orbitMotion.SetRotation(rotationStart);
      viewPlanet.orbitMotion.SetZoom(zoomStart, true);
      // The body is set before Enable, so the view is enabled on the Earth.
      viewPlanet.body.v = Control.A.solarSystem.Earth;
      viewPlanet.Enable();
      viewPlanet.options.sizes_large.v = false;
      // ---
      viewPlanet.options.show_moons.v = true;
      viewPlanet.options.show_moon_names.v = false;
      viewPlanet.options.show_moon_orbits.v = false;
      viewPlanet.options.show_planets.v = false;
      viewPlanet.options.show_planet_names.v = false;
      // ---
      viewPlanet.options.show_constellations.v = false;
      viewPlanet.options.show_star_names.v = false;
      viewPlanet.options.show_groundGrid.v = false;
      // ---
      base.Run(localStep);
    }

    public override void Stop() {
      viewPlanet.orbitMotion.enabled = true;
      // Restores the ambient light only if this step was playing, because StopSteps calls Stop on
      // every step.
      if(isPlaying) RenderSettings.ambientLight = ambientColorOriginal;
      base.Stop();
    }

    public override void Update() {

      speed = Mathf.Clamp(speed + (Time.deltaTime / 8), 0f, 2f);
      float speedNow = speed * Time.deltaTime;

      // The date delta is scaled in ticks; speedNow = 0.01 advances 15 minutes * 0.01 = 9 seconds
      // of simulated time.
      Control.A.date.SetDate(Control.A.date.Date + TimeSpan.FromTicks((long)((dateDelta.Ticks) * (speedNow))));
      viewPlanet.orbitMotion.SetRotation(viewPlanet.orbitMotion.Rotation + rotationDelta * speedNow);
      viewPlanet.orbitMotion.SetZoom(viewPlanet.orbitMotion.Zoom + zoomDelta * speedNow, true);
      viewPlanet.updatePending = true;
      
      // ---
      bool occludedAdd = ((Time.time - timeStart) < timeStartOccluded - 0.4f);
      occludedPercent = Mathf.Clamp01(occludedPercent + (occludedAdd ? 1 : -1) * (Time.deltaTime / 1.5f));
      // The ease 1 - (1 - p)^2 keeps the light dark longer; p = 0.5 gives 0.75 of the way to
      // black.
      float occludedEase = 1 - Mathf.Pow(1 - occludedPercent, 2);
      RenderSettings.ambientLight = Color.Lerp(ambientColorOriginal, ambientColorOccluded, occludedEase);
      // ---
      if(Time.time - timeStart > 11) {
        intro.Next();
      }
    }
  }

  /// <summary>
  /// Shows the night sky from a fixed location. For 11 seconds it advances the time, tilts and
  /// zooms in, and blinks a Moon selection near the end; it then zooms out quickly and advances
  /// once zoom is 0.2 or below.
  /// </summary>
  [Serializable]
  public class StepNightskyDawn : IntroStep {
    private ViewNightsky viewNightsky;

    private DateTime dateStart = new DateTime(2017, 4, 1, 3, 30, 0, 0, DateTimeKind.Utc);
    private TimeSpan dateDelta = new TimeSpan(0, 30, 0);
    private Vector2 rotationStart = new Vector2(90, -3);
    private Vector2 rotationDelta = new Vector2(0, -1.5f);
    private float zoomStart = 0.7f;
    private float zoomDelta = 0.02f;
    private float zoomDelta2 = -2.0f;
    
    public StepNightskyDawn(ControlSSS3Intro _intro, ViewNightsky _viewNightsky) : base(_intro, new ViewConstruct[] { _viewNightsky } ) {
      viewNightsky = _viewNightsky;
    }

    public override void Run(int localStep) {
      viewNightsky.orbitMotion.enabled = false;
      // Turns off device orientation so that the scripted rotation controls the view.
      viewNightsky.options.orientation_device.v = false;
      // ---
      viewNightsky.options.show_planets.v = true;
      viewNightsky.options.show_planet_names.v = true;
      viewNightsky.options.show_dwarfPlanets.v = false;
      viewNightsky.options.show_dwarfPlanet_names.v = false;
      viewNightsky.options.show_comets.v = false;
      viewNightsky.options.show_comet_names.v = false;
      // ---
      viewNightsky.options.show_constellations.v = true;
      viewNightsky.options.show_constellation_names.v = false;
      viewNightsky.options.show_constellation_lines.v = true;
      viewNightsky.options.show_star_names.v = false;
      viewNightsky.options.show_screenTopics.v = false;
      viewNightsky.options.show_line_azimutal.v = false;
      viewNightsky.options.show_line_equatorial.v = false;
      viewNightsky.options.show_line_ecliptic.v = false;
      viewNightsky.options.show_line_azimutal.v = false;
      viewNightsky.options.show_grid_azimutal.v = false;
      viewNightsky.options.show_grid_equatorial.v = false;
      viewNightsky.options.show_grid_ecliptic.v = false;
      viewNightsky.options.show_groundAndAtmosphere.v = true;
      // ---
      Control.A.date.Pause();
      Control.A.date.SetDate(dateStart);
      // ---
      viewNightsky.orbitMotion.SetRotation(rotationStart);
      viewNightsky.orbitMotion.SetZoom(zoomStart, true);
      viewNightsky.Enable();
      // Sets the observer location to fixed coordinates; Unregister restores it through
      // geo.SetFirst.
      Control.A.geo.Set(48.148160f, 17.106740f, false);
      // ---
      base.Run(localStep);
    }

    public override void Stop() {
      viewNightsky.orbitMotion.enabled = true;
      // Clears the Moon selection made by the blinking in Update.
      Control.A.solarSystem.Selection.bodySel.v = null;
      // --
      viewNightsky.orbitMotionFinder.enabled = false;
      base.Stop();
    }

    public override void Update() {

      float deltaTime = Time.time - timeStart;

      // --- INTRO ---
      float showFromStartInit = 9;
      float showDurationPlanet = 0.15f;
      float showDurationIdle = 0.1f;

      // Drift phase: 30 minutes of date and -1.5 degrees of tilt per second, with zoom kept within
      // 0..1.
      if(deltaTime < 11) {
        Control.A.date.SetDate(Control.A.date.Date + TimeSpan.FromTicks((long)((dateDelta.Ticks) * Time.deltaTime)));
        viewNightsky.orbitMotion.SetRotation(viewNightsky.orbitMotion.Rotation + rotationDelta * Time.deltaTime);
        viewNightsky.orbitMotion.SetZoom(Mathf.Clamp01(viewNightsky.orbitMotion.Zoom + zoomDelta * Time.deltaTime), true);
        viewNightsky.updatePending = true;

        {
          
          // Selects the Moon from 9.00 to 9.15 s, clears it until 9.25, selects it to 9.40, clears
          // it to 9.50, selects it to 9.65 and clears it to 9.75, then keeps it selected.
          if(deltaTime > showFromStartInit) {
            if(deltaTime < showFromStartInit + showDurationPlanet * 1 + showDurationIdle * 0) {
              Control.A.solarSystem.Selection.bodySel.v = Control.A.solarSystem.Moon;
            } else if(deltaTime < showFromStartInit + showDurationPlanet * 1 + showDurationIdle * 1) {
              // IDLE
              Control.A.solarSystem.Selection.bodySel.v = null;
            } else if(deltaTime < showFromStartInit + showDurationPlanet * 2 + showDurationIdle * 1) {
              Control.A.solarSystem.Selection.bodySel.v = Control.A.solarSystem.Moon;
            } else if(deltaTime < showFromStartInit + showDurationPlanet * 2 + showDurationIdle * 2) {
              // IDLE
              Control.A.solarSystem.Selection.bodySel.v = null;
            } else if(deltaTime < showFromStartInit + showDurationPlanet * 3 + showDurationIdle * 2) {
              Control.A.solarSystem.Selection.bodySel.v = Control.A.solarSystem.Moon;
            } else if(deltaTime < showFromStartInit + showDurationPlanet * 3 + showDurationIdle * 3) {
              Control.A.solarSystem.Selection.bodySel.v = null;
            } else {
              Control.A.solarSystem.Selection.bodySel.v = Control.A.solarSystem.Moon;
            }
          }

          // --
          if(deltaTime > 10.5f && viewNightsky.orbitMotionFinder.FindObject != Control.A.sel.selBody.v) {
            // After 10.5 s, calls FollowObject whenever the finder's current object differs from
            // Control.A.sel.selBody.v.
            viewNightsky.FollowObject(Control.A.sel.selBody.v);
          }
        }

      } else {
        // Zooms out at 2 per second, so going from 1 down to 0.2 takes 0.4 s.
        viewNightsky.orbitMotion.SetZoom(Mathf.Clamp01(viewNightsky.orbitMotion.Zoom + zoomDelta2 * Time.deltaTime), true);
        
        // ---
        if(viewNightsky.orbitMotion.Zoom <= 0.2f) {
          intro.Next();
        }
      }
      
      // --- END ---
    }
  }

  /// <summary>
  /// Works on the Moon in two phases. From 0 to 5 s it eases the zoom toward zoomFinal at a minimum
  /// inward speed while rotating. From 5 to 11 s it eases out toward zoomFinal2 while interpolating
  /// the rotation. Throughout, the date advances 10 hours per second.
  /// </summary>
  [Serializable]
  public class StepMoonZoomInOut : IntroStep {
    private ViewPlanetSystem viewPlanet;
    
    private DateTime dateStart = new DateTime(2017, 6, 10, 0, 0, 0, 0, DateTimeKind.Utc);
    private TimeSpan dateDelta = new TimeSpan(10, 0, 0);
    private Vector2 rotationStart = new Vector2(150, 25);
    private Vector2 rotationDelta = new Vector2(4, 0);
    /// <summary>
    /// Refreshed every frame of phase one, so phase two blends from wherever the rotation stopped.
    /// </summary>
    private Vector2 rotationFinal;
    private float zoomStart = 0.4f;
    private float zoomFinal = 0.1f;
    private float zoomStep = 1 * 0.05f;
    private Vector2 rotationFinal2 = new Vector2(240, 45);
    private float zoomStep2 = 1 * 0.04f;
    private float zoomFinal2 = 0.85f;
    
    public StepMoonZoomInOut(ControlSSS3Intro _intro, ViewPlanetSystem _viewPlanet) : base(_intro, new ViewConstruct[] { _viewPlanet } ) {
      viewPlanet = _viewPlanet;
    }

    public override void Run(int localStep) {
      viewPlanet.orbitMotion.enabled = false;
      // ---
      viewPlanet.options.sizes_large.v = false;
      viewPlanet.options.show_moons.v = true;
      viewPlanet.options.show_moon_names.v = true;
      viewPlanet.options.show_moon_orbits.v = true;
      // ---
      viewPlanet.options.show_planets.v = true;
      viewPlanet.options.show_planet_names.v = false;
      // ---
      viewPlanet.options.show_constellations.v = false;
      viewPlanet.options.show_star_names.v = false;
      viewPlanet.options.show_groundGrid.v = true;
      // ---
      Control.A.date.Pause();
      Control.A.date.SetDate(dateStart);
      // ---
      viewPlanet.orbitMotion.SetRotation(rotationStart);
      viewPlanet.orbitMotion.SetZoom(zoomStart, true);
      viewPlanet.body.v = Control.A.solarSystem.Moon;
      viewPlanet.Enable();
      // ---
      base.Run(localStep);
    }

    public override void Stop() {
      viewPlanet.orbitMotion.enabled = true;
      base.Stop();
    }

    public override void Update() {

      float diff = Time.time - timeStart;
      if(diff < 5) {

        // --- MOON ---
        float zoomAct = viewPlanet.orbitMotion.Zoom;
        
        // ---
        float zoomNext = zoomAct;
        float zoomDelta = Mathf.Abs(zoomFinal - zoomAct);
        float zoomDeltaSign = (zoomFinal - zoomAct > 0) ? 1 : -1;

        if(zoomDelta > zoomStep * 0.00001f) {
          float deltaNorm = Mathf.Pow(Mathf.Clamp01(zoomDelta / zoomStep), 0.8f);
          float zoomStepEffective = zoomStep * (Time.deltaTime * 10) * deltaNorm;
          if(zoomStepEffective > zoomDelta) zoomStepEffective = zoomDelta;
          zoomNext = zoomAct + zoomStepEffective * zoomDeltaSign;

        } else {
          zoomNext = zoomFinal;
        }

        // ---
        zoomDelta = (zoomNext - zoomAct);
        // Minimum inward speed of 0.008 per second. A smaller or outward eased move is replaced by
        // -0.008 * deltaTime and clamped to 0..1.
        float zoomDeltaMaximum = -0.008f * Time.deltaTime;
        if(zoomDelta > zoomDeltaMaximum) {
          zoomDelta = zoomDeltaMaximum;
          zoomNext = Mathf.Clamp01(zoomAct + zoomDelta);
        }

        // ---
        viewPlanet.orbitMotion.SetRotation(viewPlanet.orbitMotion.Rotation + rotationDelta * Time.deltaTime);
        viewPlanet.orbitMotion.SetZoom(zoomNext, true);
        rotationFinal = viewPlanet.orbitMotion.Rotation;

      } else if(diff < 11) {

        // --- MOON ---
        float zoomAct = viewPlanet.orbitMotion.Zoom;
        
        // ---
        float zoomNext = zoomAct;
        float zoomDelta = Mathf.Abs(zoomFinal2 - zoomAct);
        float zoomDeltaSign = (zoomFinal2 - zoomAct > 0) ? 1 : -1;

        if(zoomDelta > zoomStep2 * 0.00001f) {
          float deltaNorm = Mathf.Pow(Mathf.Clamp01(zoomDelta / zoomStep2), 0.8f);
          float zoomStepEffective = zoomStep2 * (Time.deltaTime * 10) * deltaNorm;
          if(zoomStepEffective > zoomDelta) zoomStepEffective = zoomDelta;
          zoomNext = zoomAct + zoomStepEffective * zoomDeltaSign;

        } else {
          zoomNext = zoomFinal2;
        }

        // ---
        zoomDelta = (zoomNext - zoomAct);
        // Minimum outward speed of 0.008 per second in phase two.
        float zoomDeltaMaximum = 0.008f * Time.deltaTime;
        if(zoomDelta < zoomDeltaMaximum) {
          zoomDelta = zoomDeltaMaximum;
          zoomNext = Mathf.Clamp01(zoomAct + zoomDelta);
        }

        // Zoom progress from zoomFinal to zoomFinal2 drives the rotation blend; a zoom of 0.475
        // gives (0.475 - 0.1) / 0.75 = 0.5.
        float percentNow = (zoomNext - zoomFinal) / (zoomFinal2 - zoomFinal);
        // ---
        viewPlanet.orbitMotion.SetZoom(zoomNext, true);
        viewPlanet.orbitMotion.SetRotation(rotationFinal + (rotationFinal2 - rotationFinal) * percentNow);
        
      } else {
        // The return skips the updatePending and date updates on the frame that hands over to the
        // next step.
        intro.Next();
        return;
      }
      
      viewPlanet.updatePending = true;

      // --- COMMON ---
      Control.A.date.SetDate(Control.A.date.Date + TimeSpan.FromTicks((long)((dateDelta.Ticks) * Time.deltaTime)));
    }
    
  }

  /// <summary>
  /// Zooms the heliocentric view from 0 to the inner-planets zoom, then after 4 s toward the
  /// midpoint between inner and outer. It selects Saturn after 7 s and advances after 8 s. The
  /// simulation speed passed to Play rises with the zoom.
  /// </summary>
  [Serializable]
  public class StepHelioNearToFar : IntroStep {
    private ViewHeliocentric viewHelio;
    
    private DateTime dateStart = new DateTime(2017, 6, 10, 0, 0, 0, 0, DateTimeKind.Utc);

    public StepHelioNearToFar(ControlSSS3Intro _intro, ViewHeliocentric _viewHelio) : base(_intro, new ViewConstruct[] { _viewHelio } ) {
      viewHelio = _viewHelio;
    }

    public override void Run(int localStep) {
      viewHelio.Enable();
      viewHelio.orbitMotion.enabled = false;
      viewHelio.options.sizes_large.v = true;
      viewHelio.options.show_planets.v = true;
      viewHelio.options.show_planet_names.v = true;
      viewHelio.options.show_planet_orbits.v = true;
      viewHelio.options.show_dwarfPlanets.v = true;
      viewHelio.options.show_dwarfPlanet_names.v = false;
      viewHelio.options.show_dwarfPlanet_orbits.v = true;
      viewHelio.options.show_comets.v = true;
      viewHelio.options.show_comet_names.v = false;
      viewHelio.options.show_comet_trajs.v = false;
      viewHelio.options.show_constellations.v = true;
      viewHelio.options.show_constellation_names.v = false;
      viewHelio.options.show_constellation_lines.v = true;
      viewHelio.options.show_star_names.v = false;
      viewHelio.options.show_asteroidBelt.v = true;
      viewHelio.options.show_groundGrid.v = true;
      viewHelio.options.show_screenTopics.v = false;
      
      viewHelio.orbitMotion.SetRotation(38, 36, 0, true);
      // Starts fully zoomed in; the ease and the minimum speed below move the zoom outward from
      // here.
      viewHelio.orbitMotion.SetZoom(0, true);
      Control.A.date.SetDate(dateStart);

      base.Run(localStep);
    }

    public override void Stop() {
      viewHelio.orbitMotion.enabled = true;
      base.Stop();
    }

    public override void Update() {

      float deltaTime = Time.time - timeStart;

      // --- HELIOCENTRIC ---
      float zoomAct = viewHelio.orbitMotion.Zoom;
      float zoomFinalInner = ViewHeliocentric.SOLARCAMERA_ZOOM_INNER;
      // The later target is halfway between SOLARCAMERA_ZOOM_INNER and SOLARCAMERA_ZOOM_OUTER.
      float zoomFinalOuter = Mathf.Lerp(zoomFinalInner, ViewHeliocentric.SOLARCAMERA_ZOOM_OUTER, 0.5f);
      // ---
      float zoomFinal = zoomFinalInner;
      if(deltaTime > 4) zoomFinal = zoomFinalOuter;

      // ---
      float zoomNext = zoomAct;
      float zoomDelta = Mathf.Abs(zoomFinal - zoomAct);
      float zoomDeltaSign = (zoomFinal - zoomAct > 0) ? 1 : -1;
      float zoomStep = 1 * 0.03f;

      if(zoomDelta > zoomStep * 0.00001f) {
        float deltaNorm = Mathf.Pow(Mathf.Clamp01(zoomDelta / zoomStep), 0.8f);
        float zoomStepEffective = zoomStep * (Time.deltaTime * 10) * deltaNorm;
        if(zoomStepEffective > zoomDelta) zoomStepEffective = zoomDelta;
        zoomNext = zoomAct + zoomStepEffective * zoomDeltaSign;

      } else {
        zoomNext = zoomFinal;
      }

      // ---
      zoomDelta = (zoomNext - zoomAct);
      // Enforces a minimum outward speed: any move below 0.008 * deltaTime is raised to that
      // amount and clamped to 0..1.
      float zoomDeltaMaximum = 0.008f * Time.deltaTime;
      if(zoomDelta < zoomDeltaMaximum) {
        zoomDelta = zoomDeltaMaximum;
        zoomNext = Mathf.Clamp01(zoomAct + zoomDelta);
      }

      // Set on every frame after 7 s; Stop does not clear this selection.
      if(deltaTime > 7) Control.A.solarSystem.Selection.bodySel.v = Control.A.solarSystem.Saturn;

      // The return skips SetZoom and the Play call on the frame that hands over.
      if(deltaTime > 8) {
        intro.Next();
        return;
      } else {
        viewHelio.orbitMotion.SetZoom(zoomNext, true);
        viewHelio.updatePending = true;
      }

      // ---
      float zoomMidNear = Mathf.Clamp01((zoomNext - zoomFinalInner) / (zoomFinalOuter - zoomFinalInner));
      float camTimeMin = 86400f * 8;
      float camTimeMax = 86400f * 365;
      // Maps progress between the inner and midpoint zooms onto 8 to 365 days expressed in
      // seconds. With progress 0.5: 0.5^1.5 ≈ 0.354, and 0.354 * 357 days + 8 days ≈ 134 days.
      float camTime = Mathf.Pow(zoomMidNear, 1.5f) * (camTimeMax - camTimeMin) + camTimeMin;
      Control.A.date.Play(camTime);
      
    }
  }

  /// <summary>
  /// Orbits Saturn. For 13 s it eases the zoom toward 0.1 at a minimum inward speed of 0.005 per
  /// second, while rotating and advancing the date 10 hours per second. For one more second it
  /// hides moon names and orbits and eases the zoom out toward 1. It then advances.
  /// </summary>
  [Serializable]
  public class StepSaturnSystemToBody : IntroStep {
    private ViewPlanetSystem viewPlanet;
    private ViewPlanetStructure viewStructure;
    
    private DateTime dateStart = new DateTime(2017, 6, 10, 0, 0, 0, 0, DateTimeKind.Utc);
    private TimeSpan dateDelta = new TimeSpan(10, 0, 0);
    private Vector2 rotationStart = new Vector2(161, 20);
    private Vector2 rotationDelta = new Vector2(-6.15f, -0.925f);
    private float zoomStart = 1.0f;
    private float zoomFinal = 0.1f;
    private float zoomStep = 1 * 0.01f;
    private float zoomFinal2 = 1f;
    private float zoomStep2 = 1f * 0.1f;

    public StepSaturnSystemToBody(ControlSSS3Intro _intro, ViewPlanetSystem _viewPlanet, ViewPlanetStructure _viewStructure) : base(_intro, new ViewConstruct[] { _viewPlanet } ) {
      viewPlanet = _viewPlanet;
      viewStructure = _viewStructure;
    }

    public override void Run(int localStep) {
      viewPlanet.orbitMotion.enabled = false;
      // ---
      Control.A.date.Pause();
      Control.A.date.SetDate(dateStart);
      // ---
      viewPlanet.orbitMotion.SetRotation(rotationStart);
      viewPlanet.orbitMotion.SetZoom(zoomStart, true);
      viewPlanet.body.v = Control.A.solarSystem.Saturn;
      viewPlanet.Enable();
      viewPlanet.options.sizes_large.v = false;
      // ---
      viewPlanet.options.show_moons.v = true;
      viewPlanet.options.show_moon_names.v = true;
      viewPlanet.options.show_moon_orbits.v = true;
      // ---
      viewPlanet.options.show_planets.v = true;
      viewPlanet.options.show_planet_names.v = false;
      // ---
      viewPlanet.options.show_constellations.v = false;
      viewPlanet.options.show_star_names.v = false;
      viewPlanet.options.show_groundGrid.v = true;
      // ---
      viewStructure.body.v = viewPlanet.body.v;
      base.Run(localStep);
    }

    public override void Stop() {
      viewPlanet.orbitMotion.enabled = true;
      base.Stop();
    }

    public override void Update() {

      // ---
      float diff = Time.time - timeStart;
      bool toStructure = diff > 10;
      toStructure = false;
      // ---
      if(diff < 13) {

        float zoomAct = toStructure ? viewStructure.orbitMotion.Zoom : viewPlanet.orbitMotion.Zoom;
        
        // ---
        float zoomNext = zoomAct;
        float zoomDelta = Mathf.Abs(zoomFinal - zoomAct);
        float zoomDeltaSign = (zoomFinal - zoomAct > 0) ? 1 : -1;

        if(zoomDelta > zoomStep * 0.00001f) {
          float deltaNorm = Mathf.Pow(Mathf.Clamp01(zoomDelta / zoomStep), 0.8f);
          float zoomStepEffective = zoomStep * (Time.deltaTime * 10) * deltaNorm;
          if(zoomStepEffective > zoomDelta) zoomStepEffective = zoomDelta;
          zoomNext = zoomAct + zoomStepEffective * zoomDeltaSign;

        } else {
          zoomNext = zoomFinal;
        }

        // ---
        zoomDelta = (zoomNext - zoomAct);
        // The 0.005 per second floor guarantees a drop of at least 0.065 in zoom over the 13
        // seconds.
        float zoomDeltaMaximum = -0.005f * Time.deltaTime;
        if(zoomDelta > zoomDeltaMaximum) {
          zoomDelta = zoomDeltaMaximum;
          zoomNext = Mathf.Clamp01(zoomAct + zoomDelta);
        }

        // ---
        if(!toStructure) {
          viewPlanet.orbitMotion.SetRotation(viewPlanet.orbitMotion.Rotation + rotationDelta * Time.deltaTime);
          viewPlanet.orbitMotion.SetZoom(zoomNext, true);
          Control.A.date.SetDate(Control.A.date.Date + TimeSpan.FromTicks((long)((dateDelta.Ticks) * Time.deltaTime)));

        } else {
          if(!viewStructure.isActiveAndEnabled) {
            viewStructure.orbitMotion.SetRotation(viewPlanet.orbitMotion.Rotation);
            viewStructure.orbitMotion.SetZoom(viewPlanet.orbitMotion.Zoom, true);
            viewStructure.Enable();
          }

          viewStructure.orbitMotion.SetRotation(viewStructure.orbitMotion.Rotation + rotationDelta * Time.deltaTime);
          viewStructure.orbitMotion.SetZoom(zoomNext, true);
        }

      } else if(diff < 14) {
        // Hides moon orbits and names for the final second; the next Run on this shared view sets
        // them again.
        viewPlanet.options.show_moon_orbits.v = false;
        viewPlanet.options.show_moon_names.v = false;

        float zoomAct = toStructure ? viewStructure.orbitMotion.Zoom : viewPlanet.orbitMotion.Zoom;
        
        // ---
        float zoomNext = zoomAct;
        float zoomDelta = Mathf.Abs(zoomFinal2 - zoomAct);
        float zoomDeltaSign = (zoomFinal2 - zoomAct > 0) ? 1 : -1;

        if(zoomDelta > zoomStep2 * 0.00001f) {
          float deltaNorm = Mathf.Pow(Mathf.Clamp01(zoomDelta / zoomStep2), 0.8f);
          float zoomStepEffective = zoomStep2 * (Time.deltaTime * 10) * deltaNorm;
          if(zoomStepEffective > zoomDelta) zoomStepEffective = zoomDelta;
          zoomNext = zoomAct + zoomStepEffective * zoomDeltaSign;

        } else {
          zoomNext = zoomFinal2;
        }

        // ---
        zoomDelta = (zoomNext - zoomAct);
        // Minimum outward speed of 0.008 per second while zooming back out.
        float zoomDeltaMaximum = 0.008f * Time.deltaTime;
        if(zoomDelta < zoomDeltaMaximum) {
          zoomDelta = zoomDeltaMaximum;
          zoomNext = Mathf.Clamp01(zoomAct + zoomDelta);
        }

        float percentNow = (zoomNext - zoomFinal) / (zoomFinal2 - zoomFinal);
        // ---
        if(!toStructure) {
          viewPlanet.orbitMotion.SetZoom(zoomNext, true);
        } else {
          viewStructure.orbitMotion.SetZoom(zoomNext, true);
        }

      } else {
        intro.Next();
        return;
      }

      if(!toStructure) {
        viewPlanet.updatePending = true;
      } else {
        viewStructure.updatePending = true;
      }
    }
    
  }

  // ------------ OTHER --------------
  public delegate void OnInteractDelegate();
  /// <summary>
  /// The callback passed to Run. Finish invokes it once, when it ends a Loading or Running intro.
  /// </summary>
  public OnInteractDelegate onInteract;
  /// <summary>
  /// None means idle and accepting Run; Loading means waiting for the heliocentric preload; Running
  /// begins at Run2.
  /// </summary>
  public enum Status {
    None,
    Loading,
    Running
  }
  // ---
  [Header("---")]
  public StepFromStarsToHelio step_FromStarsToHelio;
  /// <summary>
  /// Three steps share the planet system view and two share the heliocentric view, so each step's
  /// Run sets the body and options it needs.
  /// </summary>
  public StepEarthDawn step_EarthDawn;
  public StepNightskyDawn step_NightskyDawn;
  public StepMoonZoomInOut step_MoonZoomInOut;
  public StepHelioNearToFar step_HelioNearToFar;
  public StepSaturnSystemToBody step_SaturnSystemToBody;
  [Header("---")]
  public IntroStep[] steps;
  bool initDone;
  public Status status;
  public float timeStart;
  /// <summary>
  /// Mouse button state from the previous frame, used to detect a release.
  /// </summary>
  bool mouseDown;

  /// <summary>
  /// Builds the steps only once, because initDone guards it; later Runs reuse the same instances.
  /// </summary>
  private void Init() {
    if(initDone) return;
    initDone = true;

    step_FromStarsToHelio = new StepFromStarsToHelio(this, ControlSSS3.A.view_starsNear, ControlSSS3.A.view_heliocentric);
    step_EarthDawn = new StepEarthDawn(this, ControlSSS3.A.view_planetSystem);
    step_NightskyDawn = new StepNightskyDawn(this, ControlSSS3.A.view_nightsky);
    step_MoonZoomInOut = new StepMoonZoomInOut(this, ControlSSS3.A.view_planetSystem);
    step_HelioNearToFar = new StepHelioNearToFar(this, ControlSSS3.A.view_heliocentric);
    step_SaturnSystemToBody = new StepSaturnSystemToBody(this, ControlSSS3.A.view_planetSystem, ControlSSS3.A.view_planetStructure);
    // ---
    steps = new IntroStep[] {
      step_FromStarsToHelio,
      step_EarthDawn,
      step_NightskyDawn,
      step_MoonZoomInOut,
      step_HelioNearToFar,
      step_SaturnSystemToBody,
    };
  }
  
  /// <summary>
  /// Init must run before anything reads steps. This hides UI elements and clears saved screens,
  /// and turns off solar-system and star selection until Unregister re-enables them.
  /// </summary>
  private void Register() {
    Init();
    gameObject.SetActive(true);
    ControlSSS3.A.ui.Screen.v = ControlUI.UIScreen.None;
    ControlSSS3.A.ui.HideUIElements();
    ControlSSS3.A.ui.SavedScreenAndViews.Clear();
    Control.A.solarSystem.Selection.enabled = false;
    Control.A.stars.selection.enabled = false;
  }

  /// <summary>
  /// Undoes Register, resets options and the location, and drops the preload handler in case Finish
  /// happens during Loading.
  /// </summary>
  private void Unregister() {
    gameObject.SetActive(false);
    Control.A.solarSystem.Selection.enabled = true;
    Control.A.stars.selection.enabled = true;
    ControlSSS3.A.options.ResetDefaults();
    Control.A.geo.SetFirst();
    onUpdate -= PreloadHeliocentricFrame;
  }

  /// <summary>
  /// Ignored unless status is None. Register is called before StopSteps because Init inside it
  /// creates the steps array that StopSteps iterates.
  /// </summary>
  public void Run(OnInteractDelegate _onInteract) {
    if(status != Status.None) return;
    status = Status.Loading;
    ControlSSS3.A.ui.loadingTopic.ShowLocalized(this, "ui/common/starting", UILoadingTopic.PositionType.OnBottom);

    onInteract = _onInteract;
    // Resets the caption sequence to its first caption.
    topicKey = -1;
    topicTimer.Hide(true);

    this.enabled = true;
    Register();
    StopSteps();
    // Run2 is called from PreloadHeliocentricFrame after the preload frames have elapsed.
    PreloadHeliocentric(Run2);
  }
  /// <summary>
  /// timeStart is set here, so the caption times count from the end of loading.
  /// </summary>
  public void Run2() {
    status = Status.Running;
    timeStart = Time.time;
    steps[0].Run();
    ControlSSS3.A.ui.loadingTopic.Hide(this);
  }

  /// <summary>
  /// Finds the first playing step and picks the one after it. If no step is playing, or the last
  /// one is, it picks index 0; with six steps, step 5 playing gives 6, which wraps to 0.
  /// </summary>
  public void Next() {
    int indexAct = -1;    
    for (int i = 0; i < steps.Length; i++) {
      if(steps[i].isPlaying) {
        indexAct = i + 1;
        break;
      }
    }
    if(indexAct == -1 || indexAct >= steps.Length) indexAct = 0;
    
    this.enabled = true;
    // Every step is stopped first, so only one step is subscribed and shared state such as
    // opacity, ambient light and orbit motion is restored before the next Run.
    StopSteps();
    steps[indexAct].Run();
  }

  public void StopSteps() {
    foreach (IntroStep step in steps) {
      step.Stop();
    }
  }

  /// <summary>
  /// Acts only from Loading or Running, so a later release does not call the callback again.
  /// </summary>
  public void Finish() {
    if(status == Status.Running || status == Status.Loading) {
      status = Status.None;
      ControlSSS3.A.ui.loadingTopic.Hide(this);
      // ---
      StopSteps();
      Unregister();
      if(onInteract != null) onInteract();
    }
  }

  /// <summary>
  /// Localization key of the current caption; an empty key means no caption text has been set yet.
  /// </summary>
  private string topicLocalizedText = "";
  /// <summary>
  /// topicKey goes from -1, before any caption, up to 3; timeTopicNext is in seconds since Run2.
  /// </summary>
  int topicKey = -1;
  float timeTopicNext = -1;

  void Update() {
    // ---
    if(status == Status.Running || status == Status.Loading) {
      // During Loading this drives the preload counter. Steps subscribe only after Run2.
      if(onUpdate != null) onUpdate();
    }
    
    // ---
    bool mouseDownNow = Input.GetMouseButton(0);
    // Only a transition from down to up calls Finish, so pressing the button alone does nothing.
    // Finish does nothing while status is None.
    if(mouseDown != mouseDownNow) {
      mouseDown = mouseDownNow;
      if(!mouseDown) {
        Finish();
        return;
      }
    }

    // --
    if(status == Status.Running) {
      float diffTime = Time.time - timeStart;

      // While no caption has been shown, the first one is scheduled at 2 s.
      if(topicKey == -1) timeTopicNext = 2;

      // Captions appear at 2 s (text1, hidden after 2 s) and 6 s (text2, hidden after 6 s). The
      // next appears at 14 s or later, once step_EarthDawn is playing (text3), and the last from
      // 22 s on (clickToRun).
      if(topicKey == -1 && diffTime >= timeTopicNext) {
        topicKey += 1;
        topic.color = Color.white;
        topic.fontSize = 26;
        topicLocalizedText = "ui/intro/v1/text1";
        UpdateTopicLocalizedText();
        topicTimer.HideOnTime = 2;
        topicTimer.Recreate();
        topicTimer.Show(immediate:false);
        timeTopicNext += 4;

      } else if(topicKey == 0 && diffTime >= timeTopicNext) {
        topicKey += 1;
        topic.fontSize = 26;
        topicLocalizedText = "ui/intro/v1/text2";
        UpdateTopicLocalizedText();
        topicTimer.HideOnTime = 6;
        topicTimer.Recreate();
        topicTimer.Show(immediate:false);
        timeTopicNext += 8;

      } else if(topicKey == 1 && diffTime >= timeTopicNext && step_EarthDawn.isPlaying) {
        // timeTopicNext is advanced from the scheduled time rather than the time actually shown.
        // If this caption waits for step_EarthDawn beyond 22 s, the final caption replaces it on
        // the next frame.
        topicKey += 1;
        topic.fontSize = 26;
        topicLocalizedText = "ui/intro/v1/text3";
        UpdateTopicLocalizedText();
        topicTimer.HideOnTime = 6;
        topicTimer.Recreate();
        topicTimer.Show(immediate:false);
        timeTopicNext += 8;

      } else if(topicKey == 2 && diffTime >= timeTopicNext) {
        topicKey += 1;
        // Sets the final caption's color to RGB 100, 190, 255 on the 0–255 scale.
        topic.color = new Color(100f / 255f, 190f / 255f, 255f / 255f);
        topic.fontSize = 20;
        topicLocalizedText = "ui/intro/clickToRun";
        UpdateTopicLocalizedText();
        // A hide time of float.MaxValue keeps the final caption up, and timeTopicNext =
        // float.MaxValue ends the sequence.
        topicTimer.HideOnTime = float.MaxValue;
        topicTimer.Recreate();
        topicTimer.Show(immediate:false);
        timeTopicNext = float.MaxValue;
        
      }

    }

  }

  private void OnEnable() {
    // Removing before adding avoids a duplicate subscription. The call below refreshes the text in
    // case the language changed while the component was disabled.
    I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopicLocalizedText;
    I2.Loc.LocalizationManager.OnLocalizeEvent += UpdateTopicLocalizedText;
    UpdateTopicLocalizedText();
  }

  private void OnDisable() {
    I2.Loc.LocalizationManager.OnLocalizeEvent -= UpdateTopicLocalizedText;
  }

  private void UpdateTopicLocalizedText() {
    if(topicLocalizedText != "") {
      // Looks up the current key in the current language, and runs again on every localization
      // event.
      topic.text = I2.Loc.LocalizationManager.GetTranslation(topicLocalizedText);
    }
  }

  // --
  private void PreloadHeliocentric(System.Action onLoad) {
    // Enables the heliocentric view on its inner-planets camera action with no camera motion, then
    // counts frames before calling onLoad.
    ViewHeliocentric viewHelio = ControlSSS3.A.view_heliocentric;
    viewHelio.cameraAction = ViewHeliocentric.CameraAction.InnerPlanets;
    viewHelio.cameraActionMotion = ViewHeliocentric.CameraActionMotion.None;
    viewHelio.updatePending = true;
    viewHelio.Enable();

    preloadHeliocentricAction = onLoad;
    preloadHeliocentricFrame = 0;
    // Removing before adding keeps a single counter subscription if PreloadHeliocentric runs
    // again.
    onUpdate -= PreloadHeliocentricFrame;
    onUpdate += PreloadHeliocentricFrame;
  }

  private int preloadHeliocentricFrame = 0;
  private System.Action preloadHeliocentricAction;
  private void PreloadHeliocentricFrame() {
    preloadHeliocentricFrame++;
    // Fires on the eleventh onUpdate call. The handler unsubscribes before invoking the action, so
    // the action runs once.
    if(preloadHeliocentricFrame > 10) {
      onUpdate -= PreloadHeliocentricFrame;
      if(preloadHeliocentricAction != null) preloadHeliocentricAction();
    }
  }
}
