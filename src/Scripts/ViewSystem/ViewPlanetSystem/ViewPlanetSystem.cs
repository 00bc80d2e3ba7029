/*
 * A Unity view that frames one selected body together with the planet that
 * SCSolarSystem.GetPlanetFromBody returns for it, with that planet's moons around it. Enabling the
 * view sets up cameras, lighting, selection, zoombar topics and per-body position and scale
 * overrides. Every LateUpdate recalculates the near and far camera distances when the effective
 * field of view or the sizes change, applies any queued zoom or rotate preset, and places the
 * cameras at a log-interpolated distance. Event handlers communicate with LateUpdate through the
 * updatePending and updatePendingSizes flags, which they set and LateUpdate clears; nothing is set
 * up while body.v is null.
 */
using UnityEngine;

using TMPro;
using DG.Tweening;

public class ViewPlanetSystem : ViewConstruct
{
  /// <summary>
  /// View id that the parameterless constructor passes to the base class.
  /// </summary>
  public const string ID = "planetSystem";

  /// <summary>
  /// A preset requested by assigning cameraActionZoom; the next LateUpdate applies it and resets it
  /// to None.
  /// </summary>
  public enum CameraActionZoom
  {
    None,
    Near,
    Far
  }

  /// <summary>
  /// With Short, the camera first jumps to an intermediate zoom and then goes to the preset value;
  /// with None it goes straight to the preset value.
  /// </summary>
  public enum CameraActionZoomMotion
  {
    None,
    Short
  }

  public Options_View_PlanetSystem options;

  public SolarBodyValue body = new SolarBodyValue();
  /// <summary>
  /// Overwritten from body.v in OnBodyChange, so it always follows the focused body.
  /// </summary>
  public SolarBodyValue planet = new SolarBodyValue();
  [System.NonSerialized]
  public SimpleTweenValue moonSizesLarge = new SimpleTweenValue();
  /// <summary>
  /// Set on each body change and cleared by LateUpdate; while set, a Short zoom preset always goes
  /// through its intermediate step.
  /// </summary>
  public bool bodyUpdated = true;
  /// <summary>
  /// Fraction of the screen width the view uses; UpdateSizes narrows the field of view when this
  /// width is smaller than the screen height.
  /// </summary>
  public float widthPercent = 1;
  [System.NonSerialized]
  public bool updatePending = true;
  [System.NonSerialized]
  public bool updatePendingSizes = true;

  /// <summary>
  /// Screen ratios passed to CameraControl.CameraSphereDistance for the near and far ends of the
  /// zoom range.
  /// </summary>
  private float screenRatioNear = 1.4f;
  private float screenRatioFar = 0.1f;
  /// <summary>
  /// Cached effective field of view; when it changes, UpdateSizes recomputes the distances.
  /// </summary>
  private float fov;
  private float planetDistNear;
  private float planetDistFar;
  private float bodyDistNear;
  private float bodyDistFar;
  private Vector3 bodyScale;
  private float cameraDistFar;
  private float cameraDistNear;
  /// <summary>
  /// Lowest point of the scene: two planet scales below the planet, or the lowest moon orbit point
  /// if that is lower. Used for the ground height and for the Far rotate preset.
  /// </summary>
  private Vector3 sceneMinY;

  public Light light;
  public ProFlare distantSunFlare;

  public CameraOrbitMotion orbitMotion;
  public CameraOrbitMotionFinder orbitMotionFinder;

  public ControlUI_Zoombar zoombar;

  public GroundGrid groundGrid;

  public CameraActionZoom cameraActionZoom;
  public CameraActionZoomMotion cameraActionZoomMotion;
  public bool cameraActionRotate;
  public bool cameraActionRotateMotion;
  /// <summary>
  /// Near looks along the Sun-to-body direction, turned -30 degrees about up. Far looks
  /// horizontally from sceneMinY's x,z toward the body, then turns -40 degrees of yaw and 20 of
  /// pitch. None leaves the identity rotation.
  /// </summary>
  protected virtual void SetOrbitMotionRotatePreset(CameraActionZoom _cameraActionZoom, bool tween)
  {
    Quaternion rot = Quaternion.identity;
    switch (_cameraActionZoom)
    {
      case CameraActionZoom.Near:
        // Skipped when the body sits at the Sun's position, for example when the Sun itself is
        // focused, because LookRotation needs a non-zero direction.
        if (body.v.transform.position != Control.A.solarSystem.Sun.transform.position)
          rot = Quaternion.LookRotation(body.v.transform.position - Control.A.solarSystem.Sun.transform.position);
        rot *= Quaternion.AngleAxis(-30, Vector3.up);
        break;
      case CameraActionZoom.Far:
        rot = Quaternion.LookRotation(body.v.transform.position - new Vector3(sceneMinY.x, body.v.transform.position.y, sceneMinY.z));
        rot *= Quaternion.AngleAxis(-40, Vector3.up);
        rot *= Quaternion.AngleAxis(20, Vector3.right);
        break;
    }
    orbitMotion.SetLookRotation(rot, !tween);
  }
  /// <summary>
  /// Near targets zoom 0.1 and Far targets 1; other values keep the current zoom. Example with
  /// Short: at zoom 0.6, Near first sets 0.3 with true and then 0.1 with false. At zoom 0.2 with no
  /// body change, the start stays at 0.2.
  /// </summary>
  protected virtual void SetOrbitMotionZoomPreset(CameraActionZoom _cameraActionZoom, CameraActionZoomMotion _cameraActionMotion)
  {
    float zoomFinal = orbitMotion.Zoom;
    switch (_cameraActionZoom)
    {
      case CameraActionZoom.Near:
        zoomFinal = 0.1f;
        break;
      case CameraActionZoom.Far:
        zoomFinal = 1f;
        break;
    }
    float zoom = orbitMotion.Zoom;
    switch (_cameraActionMotion)
    {
      case CameraActionZoomMotion.None:
        zoom = zoomFinal;
        break;
      case CameraActionZoomMotion.Short:
        switch (_cameraActionZoom)
        {
          case CameraActionZoom.Near:
            zoom = bodyUpdated || orbitMotion.Zoom > 0.3f ? 0.3f : orbitMotion.Zoom;
            break;
          case CameraActionZoom.Far:
            zoom = bodyUpdated || orbitMotion.Zoom < 0.8f ? 0.8f : orbitMotion.Zoom;
            break;
        }
        break;
    }
    // When the start and final zoom are equal, a single call with true is made.
    if (zoomFinal != zoom)
    {
      orbitMotion.SetZoom(zoom, true);
      orbitMotion.SetZoom(zoomFinal, false);
    }
    else
      orbitMotion.SetZoom(zoomFinal, true);
  }

  /// <summary>
  /// Durations and eases for the two phases of the moon-size tween.
  /// </summary>
  private void Construct()
  {
    moonSizesLarge.duration0 = 0.3f;
    moonSizesLarge.duration1 = 0.4f;
    moonSizesLarge.ease0 = DG.Tweening.Ease.OutSine;
    moonSizesLarge.ease1 = DG.Tweening.Ease.InOutQuad;
  }
  public ViewPlanetSystem(string id) : base(id)
  {
    Construct();
  }
  public ViewPlanetSystem() : base(ID)
  {
    Construct();
  }
  /// <summary>
  /// Calls OnBodyChange once so that planet is derived from the serialized body before the first
  /// enable.
  /// </summary>
  protected virtual void Awake()
  {
    orbitMotion.OnOrbitAndZoom += OnOrbitMotion;
    orbitMotionFinder.enabled = false;
    body.change += OnBodyChange;
    OnBodyChange();
  }
  private void OnBodyChange()
  {
    planet.v = SCSolarSystem.GetPlanetFromBody(body.v);
    bodyUpdated = true;
    // Reruns the whole enable setup for the new body. The paired -= and += subscriptions in
    // OnEnable exist so that reruns do not stack those handlers.
    if (isActiveAndEnabled)
      OnEnable();
  }
  protected override void OnEnable()
  {
    base.OnEnable();

    if (body.v == null)
      return;

    Control.A.camera.Camera_Skybox.gameObject.SetActive(true);
    Control.A.camera.Camera_Stars.gameObject.SetActive(true);
    Control.A.camera.Camera_SolarSystem.gameObject.SetActive(true);
    Control.A.camera.Camera_PlanetSystem.gameObject.SetActive(true);

    Control.A.date.OnUpdateDate += OnDateChange;

    RenderSettings.ambientIntensity = 0.05f;

    // Hides the Sun flare when the Sun is the focused body; otherwise uses the distant flare
    // setting.
    if (body.v == Control.A.solarSystem.Sun)
      Control.A.solarSystem.SunFlare.gameObject.SetActive(false);
    else
      Control.A.solarSystem.SunFlare.SetFlare(distantSunFlare, 1000);

    Control.A.camera.SetSkybox(ControlSSS3.A.view_heliocentric.materialSkybox);

    Control.A.solarSystem.Sun.SetActive(true);
    Control.A.solarSystem.Sun.Calc.OverrideScale = ViewHeliocentric.OverrideBodyScaleRealistic;

    // Set drag
    Control.A.solarSystem.Selection.camera = Control.A.camera.Camera_PlanetSystem;
    Control.A.solarSystem.Selection.selectable = true;
    // Dragging is enabled only when the focused body is the planet itself.
    Control.A.solarSystem.Selection.enableDrag = body.v == planet.v;

    Control.A.solarSystem.Selection.bodyDrag.change -= OnBodyDragChange;

    Control.A.solarSystem.Selection.bodyDrag.change += OnBodyDragChange;
    Control.A.solarSystem.Selection.bodyOverPendingDrag.change -= OnBodyDragChange;
    Control.A.solarSystem.Selection.bodyOverPendingDrag.change += OnBodyDragChange;

    Control.A.solarSystem.Selection.notDraggable.Add(body.v);
    // Applies the current drag state once, without waiting for a change event.
    OnBodyDragChange();

    // Set planet active
    planet.v.SetLayer(LayerMask.NameToLayer("PlanetSystem"));
    // In this loop and the ones below, body is the loop variable and shadows the field. All
    // planets get heliocentric positions and realistic scale.
    foreach (SolarBody body in Control.A.solarSystem.Planets)
    {
      body.SetActive(true);
      body.Calc.OverridePosition = ViewHeliocentric.OverridePlanetPosition;
      body.Calc.OverrideScale = ViewHeliocentric.OverrideBodyScaleRealistic;
    }
    // The planet's moons keep their own positions, take their scale from OverrideMoonScale, render
    // on the PlanetSystem layer and force their orbits visible.
    foreach (SolarBody body in planet.v.PlanetSystem)
    {
      body.SetActive(true);
      body.Calc.OverridePosition = null;
      body.Calc.OverrideScale = OverrideMoonScale;
      body.SetLayer(LayerMask.NameToLayer("PlanetSystem"));
      body.SetForceOrbitVisibilityFromSelection(true);
    }
    // Runs after the Planets loop, so if the host planet is in that list, its unit scale replaces
    // the realistic scale set there.
    planet.v.SetActive(true);
    planet.v.Calc.OverridePosition = ViewHeliocentric.OverridePlanetPosition;
    planet.v.Calc.OverrideScale = CalcOrbital.GetScaleVectorOne;

    Control.A.solarSystem.Topics.camera = Control.A.camera.Camera_PlanetSystem;

    Control.A.solarSystem.Topics.EnableType(SolarBodyTopicList.Type.Moons, true);

    Control.A.solarSystem.UpdateDate();

    moonSizesLarge.change -= OnSizesLarge;
    moonSizesLarge.change += OnSizesLarge;
    // Zoombar
    zoombar.value.change -= OnZoombarValueChange;
    zoombar.value.change += OnZoombarValueChange;
    zoombar.sliderControl.drag.change -= OnZoombarDragChange;
    zoombar.sliderControl.drag.change += OnZoombarDragChange;
    zoombar.topics.spacing = 10;
    zoombar.topics.ClearTopics();
    // The two zoombar topics depend on whether the planet has moons.
    if (planet.v.PlanetSystem.Length > 0)
    {
      zoombar.topics.AddTopicLocalized("ui/view/planetOrbit");
      zoombar.topics.AddTopicLocalized("ui/view/planetSystem");
    }
    else
    {
      zoombar.topics.AddTopicLocalized("ui/view/lowOrbit");
      zoombar.topics.AddTopicLocalized("ui/view/highOrbit");
    }

    // Options
    options.RemoveListeners();
    options.AddListeners();
    options.UpdateValues();

    // Forces a full distance recalculation and camera update on the next LateUpdate.
    updatePendingSizes = true;
    updatePending = true;
  }
  protected override void OnDisable()
  {
    Control.A.date.OnUpdateDate -= OnDateChange;

    Control.A.solarSystem.Selection.bodyDrag.change -= OnBodyDragChange;
    Control.A.solarSystem.Selection.bodyOverPendingDrag.change -= OnBodyDragChange;

    moonSizesLarge.change -= OnSizesLarge;
    moonSizesLarge.Stop(true);

    zoombar.value.change -= OnZoombarValueChange;
    zoombar.sliderControl.drag.change -= OnZoombarDragChange;

    options.RemoveListeners();

    base.OnDisable();
  }

  /// <summary>
  /// Example: a 60-degree field of view on a 540 by 960 view becomes 60 * 0.5625 = 33.75. Distances
  /// are recalculated only when this value changes or updatePendingSizes is set.
  /// </summary>
  private void UpdateSizes()
  {
    if (body.v == null)
      return;
    float fov = Control.A.camera.Camera_PlanetSystem.fieldOfView;
    float width = widthPercent * Screen.width;
    float height = Screen.height;
    if (width < height)
      fov *= (width / height);
    if (this.fov != fov)
    {
      this.fov = fov;
      updatePendingSizes = true;
    }
    if (!updatePendingSizes)
      return;
    updatePendingSizes = false;
    updatePending = true;

    // Update Bodies Scale
    Control.A.solarSystem.UpdateBodiesScale();

    // Calc distances
    float screenRatio = screenRatioNear;
    // Comets get a smaller near ratio than the default 1.4.
    if (body.v.type == SolarBody.Type.Comet)
      screenRatio = 0.4f;

    // The planet uses size 1 because OnEnable gives it a unit scale vector.
    planetDistNear = CameraControl.CameraSphereDistance(fov, 1f, screenRatio);
    planetDistFar = CameraControl.CameraSphereDistance(fov, 1, screenRatioFar);

    if (planet.v == body.v)
    {
      bodyDistNear = planetDistNear;
      bodyDistFar = planetDistFar;
    }
    else
    {
      // A body other than the planet is framed by its own largest scale component.
      float size = body.v.Calc.GetScaleMax();
      bodyDistNear = CameraControl.CameraSphereDistance(fov, size, screenRatio);
      bodyDistFar = CameraControl.CameraSphereDistance(fov, size, screenRatioFar);
    }

    bodyScale = body.v.Calc.GetScale();

    // Ground and floor sizes
    sceneMinY = planet.v.transform.position + Vector3.down * (planet.v.Calc.GetScaleMax() * 2);
    if (planet.v.PlanetSystem.Length > 0)
    {
      // Get max size in planet radius
      float planetSystemMaxSizeRadiusFrom1 = float.MinValue;
      foreach (SolarBody body in planet.v.PlanetSystem)
      {
        // The Calc enabled state is switched on only while smAxis is read, then restored.
        var prevEnabled = body.Calc.enabled;
        body.Calc.enabled = true;
        // Largest moon semi-major axis, measured in planet radii.
        planetSystemMaxSizeRadiusFrom1 = Mathf.Max(planetSystemMaxSizeRadiusFrom1, body.Calc.smAxis / planet.v.Calc.radius);
        body.Calc.enabled = prevEnabled;
      }

      // Get camera dist from planet
      float R = planetSystemMaxSizeRadiusFrom1;
      float A = 1;
      // Distance at which a sphere of that radius fills the screen ratio A; the far distance is
      // never less than planetDistFar.
      float camDist = CameraControl.CameraSphereDistance(fov, R, A);

      // Calc cam distance
      cameraDistFar = Mathf.Max(planetDistFar, camDist);

      // Get min height
      foreach (SolarBody body in planet.v.PlanetSystem)
      {
        // Get planet orbit min Y, check if planet mas min Y
        Vector3 orbitMinY = body.Orbit.GetMinYPosition() + planet.v.transform.position;

        // Planet is minimal by Y
        if (sceneMinY.y > orbitMinY.y)
          sceneMinY = orbitMinY;
      }


    }
    else
      cameraDistFar = planetDistFar;

    // The near end always frames the focused body, while the far end frames the planet system.
    cameraDistNear = bodyDistNear;

    orbitMotion.UpdateZoomStepFromDistanceRange(cameraDistNear, cameraDistFar, 0.35f);
  }

  /// <summary>
  /// Example: with radiusRelative 0.1, CalcMoon's schematic size 0.35 and a tween value of 0.5, the
  /// scale factor is 0.225.
  /// </summary>
  private Vector3 OverrideMoonScale(CalcOrbital Calc)
  {
    return Calc.GetScaleVectorOne() * Mathf.Lerp(Calc.radiusRelative, GetSchemSize(Calc), moonSizesLarge.v);
  }

  private void OnDateChange()
  {
    updatePending = true;
  }
  private void OnOrbitMotion()
  {
    updatePending = true;
  }
  private void OnSizesLarge()
  {
    updatePendingSizes = true;
  }
  private void OnZoombarDragChange()
  {
    // Zooming is three times faster while the zoombar slider is being dragged.
    orbitMotion.ZoomSpeedMult = zoombar.sliderControl.drag.v ? 3 : 1;
  }
  private void OnZoombarValueChange()
  {
    orbitMotion.ZoomFinal = zoombar.value.v;
    updatePending = true;
  }

  /// <summary>
  /// Requires the planet and its camera. A pending zoom or rotate action stops the orbit motion and
  /// forces an update.
  /// </summary>
  protected virtual void LateUpdate()
  {
    if (planet.v == null || planet.v.camera == null)
      return;

    UpdateSizes();

    if (cameraActionZoom != CameraActionZoom.None || cameraActionRotate)
    {
      orbitMotion.Stop(false);
      updatePending = true;
    }
    if (!updatePending)
      return;
    updatePending = false;

    if (cameraActionRotate)
      SetOrbitMotionRotatePreset(cameraActionZoom, cameraActionRotateMotion);

    if (cameraActionZoom != CameraActionZoom.None)
      SetOrbitMotionZoomPreset(cameraActionZoom, cameraActionZoomMotion);

    // Actions are one-shot: they are cleared here after being applied once.
    cameraActionRotate = false;
    cameraActionZoom = CameraActionZoom.None;
    bodyUpdated = false;

    // Update light
    light.transform.position = Control.A.solarSystem.Sun.transform.position;
    if (light.transform.position != planet.v.transform.position)
      light.transform.rotation = Quaternion.LookRotation(planet.v.transform.position - light.transform.position, Vector3.up);

    // Zoombar value
    zoombar.value.change -= OnZoombarValueChange;
    zoombar.SetValueFromZoomTween(orbitMotion.Zoom, orbitMotion.ZoomFinal);
    zoombar.value.change += OnZoombarValueChange;

    // Update cams
    float dist = Mathf.Exp(Mathf.Lerp(Mathf.Log(cameraDistNear), Mathf.Log(cameraDistFar), orbitMotion.Zoom));

    float distBody = dist;
    // Close up, the body moves to the Body layer with its x scale normalised to 1, and the body
    // camera distance is multiplied by the same k so the apparent size is kept. Example:
    // bodyScale.x 0.01 and dist 0.5 give k 100 and distBody 50.
    if (dist < body.v.Model.transform.lossyScale.x + 1f)
    {
      Control.A.camera.Camera_Body.gameObject.SetActive(true);
      body.v.SetLayer(LayerMask.NameToLayer("Body"));
      float k = 1f / bodyScale.x;
      body.v.Calc.SetScale(bodyScale * k);
      distBody = dist * k;
    }
    else
    {
      Control.A.camera.Camera_Body.gameObject.SetActive(false);
      body.v.SetLayer(LayerMask.NameToLayer("PlanetSystem"));
      body.v.Calc.SetScale(bodyScale);
    }

    // Update ground
    groundGrid.gameObject.layer = body.v.gameObject.layer;
    // Scales the grid by the same factor k applied to the body, or 1 when not close up.
    groundGrid.BaseScaleMult = distBody / dist;

    groundGrid.transform.position = new Vector3(body.v.transform.position.x, sceneMinY.y, body.v.transform.position.z);
    groundGrid.center = body.v.transform.position;

    // Update floor
    float distFloor0 = Mathf.Lerp(planetDistFar, planetDistNear, 0.1f);
    float distFloorFull = Mathf.Lerp(planetDistFar, planetDistNear, 0.5f);
    float distGroundFull = Mathf.Lerp(planetDistFar, planetDistNear, 0.5f);
    float distGround0 = Mathf.Lerp(planetDistFar, planetDistNear, 0.9f);

    var opacityFloor = Mathf.Clamp01((dist - distFloorFull) / (distFloor0 - distFloorFull));
    var opacityGround = 1f - Mathf.Clamp01((dist - distGround0) / (distGroundFull - distGround0));
    // Without moons, the grid is always fully opaque.
    if (planet.v.PlanetSystem.Length == 0)
    {
      groundGrid.SetOpacity(1);
    }
    else if (dist > Mathf.Lerp(planetDistFar, planetDistNear, 0.5f))
    {
      groundGrid.SetOpacity(opacityFloor);

      Control.A.solarSystem.Topics.SetTopicOpacity(planet.v.id, opacityFloor);

      foreach (SolarBody body in planet.v.PlanetSystem)
      {
        body.Orbit.SetOpacity(opacityFloor);
        Control.A.solarSystem.Topics.SetTopicOpacity(body.id, opacityFloor);
      }
    }
    else
    {
      // In the near half, the grid moves below the body by twice the body's largest local scale,
      // and the planet and moon orbits and labels are hidden.
      float maxScale = Mathf.Max(new float[] {
        body.v.Model.transform.localScale.x,
        body.v.Model.transform.localScale.y,
        body.v.Model.transform.localScale.z,
      });
      groundGrid.transform.position = new Vector3(body.v.transform.position.x, body.v.transform.position.y - maxScale * 2f, body.v.transform.position.z);

      groundGrid.SetOpacity(opacityGround);

      Control.A.solarSystem.Topics.SetTopicOpacity(planet.v.id, 0f);

      foreach (SolarBody body in planet.v.PlanetSystem)
      {
        body.Orbit.SetOpacity(0f);
        Control.A.solarSystem.Topics.SetTopicOpacity(body.id, 0f);
      }
    }
    groundGrid.UpdateImmediate();

    // Moon labels fade in as their apparent separation from the planet goes from 0.07 to 0.09; a
    // value of 0.08 gives 0.5. These opacities override the label opacities set above.
    float distMoon0 = 0.07f;
    float distMoon1 = 0.09f;

    float quadSize = CameraControl.CameraQuadSizePer(planet.v.camera, dist);

    foreach (SolarBody body in planet.v.PlanetSystem)
    {
      float a = Mathf.Clamp01((quadSize * (planet.v.transform.position - body.transform.position).magnitude - distMoon0) / (distMoon1 - distMoon0));
      Control.A.solarSystem.Topics.SetTopicOpacity(body.id, a * opacityFloor);
    }

    // Update camera pos & rot
    foreach (Camera camera in Control.A.camera.CamerasBase)
      camera.transform.rotation = orbitMotion.transform.rotation;

    Control.A.camera.Camera_Skybox.transform.rotation = SCSolarSystem.Galactic2SolarSkyboxRotation * Control.A.camera.Camera_Skybox.transform.rotation;
    Control.A.camera.Camera_SolarSystem.transform.position = planet.v.transform.position;
    // The planet-system and body cameras back away from the body along the orbit forward
    // direction, by dist and distBody respectively.
    Control.A.camera.Camera_PlanetSystem.transform.position = body.v.transform.position + orbitMotion.transform.forward * -dist;
    Control.A.camera.Camera_Body.transform.position = body.v.transform.position + orbitMotion.transform.forward * -distBody;
  }

  private void OnBodyDragChange()
  {
    // Orbit input is disabled while a body is pending a drag, and the finder stops once a drag
    // starts.
    orbitMotion.EventsEnabled = Control.A.solarSystem.Selection.bodyOverPendingDrag.v == null;
    if (Control.A.solarSystem.Selection.bodyDrag.v != null)
      orbitMotionFinder.enabled = false;
  }

  /// <summary>
  /// Shared tail of every FindObject overload; it must run after the target is set. Stops the orbit
  /// motion, sizes the ground collider from the body and the current camera distance, then enables
  /// the finder.
  /// </summary>
  private void FindObjectBase()
  {
    orbitMotion.Stop(false);

    orbitMotionFinder.groundSphereColliderRadius = body.v.Model.transform.localScale.x;
    orbitMotionFinder.groundSphereColliderOffset = Vector3.Distance(Control.A.camera.Camera_PlanetSystem.transform.position, body.v.transform.position);

    orbitMotionFinder.enabled = true;
  }

  public void FindObject(SolarBody Target)
  {
    // Returns early if the finder is already seeking this target. Targets on the PlanetSystem
    // layer are found from the planet-system camera around the body; other targets are found from
    // the solar-system camera around the planet.
    if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == Target)
      return;
    // From planet
    if (Target.gameObject.layer == LayerMask.NameToLayer("PlanetSystem"))
    {
      var cam = Control.A.camera.Camera_PlanetSystem;
      orbitMotionFinder.fov = cam.fieldOfView;
      orbitMotionFinder.observerOffset = Vector3.Distance(cam.transform.position, body.v.transform.position);
      orbitMotionFinder.ground = body.v.transform;
    }
    else
    {
      orbitMotionFinder.fov = Control.A.camera.Camera_SolarSystem.fieldOfView;
      orbitMotionFinder.observerOffset = 0;
      orbitMotionFinder.ground = planet.v.transform;
    }
    orbitMotionFinder.groundPosition = null;
    orbitMotionFinder.SetTarget(Target.transform);

    FindObjectBase();
  }
  public void FindObject(ConstellationInfo Target)
  {
    // Sky targets use the stars camera's field of view, with the ground at the body and the ground
    // position at the origin.
    if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == null && orbitMotionFinder.FindTarget == Target.LineStarsCenterN)
      return;
    orbitMotionFinder.fov = Control.A.camera.Camera_Stars.fieldOfView;
    orbitMotionFinder.observerOffset = 0;
    orbitMotionFinder.ground = body.v.transform;
    orbitMotionFinder.groundPosition = Vector3.zero;
    orbitMotionFinder.SetTarget(Target.LineStarsCenterN);
    FindObjectBase();
  }
  public void FindObject(StarInfo Target)
  {
    if (orbitMotionFinder.enabled && orbitMotionFinder.FindObject == null && orbitMotionFinder.FindTarget == Target.Pos3D)
      return;
    orbitMotionFinder.fov = Control.A.camera.Camera_Stars.fieldOfView;
    orbitMotionFinder.observerOffset = 0;
    orbitMotionFinder.ground = body.v.transform;
    orbitMotionFinder.groundPosition = Vector3.zero;
    orbitMotionFinder.SetTarget(Target.Pos3D);
    FindObjectBase();
  }

  /// <summary>
  /// Fixed schematic radii for known moon calculators, each a group base times a factor; the first
  /// matching type wins. Example: CalcGanymede gives 0.4 * 1.0 = 0.4. Any other calculator falls
  /// back to its radiusRelative.
  /// </summary>
  public float GetSchemSize(CalcOrbital calc)
  {
    const float rSat = 0.12f;
    const float rortB = 0.4f;
    const float rortC = 0.4f;
    const float rortD = 0.4f;
    const float rortE = 0.4f;

    if (calc is CalcMoon)
      return 0.35f;

    if (calc is CalcPhobos)
      return rSat * 1.0f;
    if (calc is CalcDeimos)
      return rSat * 0.55f;

    if (calc is CalcIo)
      return rortB * 0.7f;
    if (calc is CalcEuropa)
      return rortB * 0.6f;
    if (calc is CalcGanymede)
      return rortB * 1.0f;
    if (calc is CalcCallisto)
      return rortB * 0.9f;

    if (calc is CalcMimas)
      return rortC * 0.2f;
    if (calc is CalcEnceladus)
      return rortC * 0.2f;
    if (calc is CalcTethys)
      return rortC * 0.4f;
    if (calc is CalcDione)
      return rortC * 0.25f;
    if (calc is CalcRhea)
      return rortC * 0.6f;
    if (calc is CalcTitan)
      return rortC * 1.0f;
    if (calc is CalcHyperion)
      return rortC * 0.2f;
    if (calc is CalcIapetus)
      return rortC * 0.3f;
    if (calc is CalcPuck)
      return rortD * 0.15f;
    if (calc is CalcMiranda)
      return rortD * 0.3f;
    if (calc is CalcAriel)
      return rortD * 0.7f;
    if (calc is CalcUmbriel)
      return rortD * 0.7f;
    if (calc is CalcTitania)
      return rortD * 1.0f;
    if (calc is CalcOberon)
      return rortD * 0.9f;
    if (calc is CalcProteus)
      return rortE * 0.15f;
    if (calc is CalcTriton)
      return rortE * 0.7f;

    return calc.radiusRelative;
  }
}
