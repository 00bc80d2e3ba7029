/*
 * Orbit camera controller keeping a current state (Rotation, RotationZ, Zoom) and a target state
 * (RotationFinal, ZoomFinal). Update turns pinch and scroll into zoom targets and pointer drags
 * into rotation targets. It then eases the current values toward the targets, carries on drag
 * momentum through the RotationPS velocity, and writes the transform. The public setters write the
 * targets (and the current values when immediate) and apply the transform at once without raising
 * events. UpdateTransforms rotates by yaw (x), pitch (y, kept within ±90) and roll, then moves
 * back along forward by the zoom distance plus Center. When an enabled CameraDeviceOrientation is
 * on the same object, drag rotation and roll decay are switched off so the device drives
 * orientation.
 */
using UnityEngine;

/// <summary>
/// Camera orbit motion.
/// 
/// Handles finger drags and mouse drag camera rotation with interia. Also handles single and double touches and mouse scrolls for zooming.
/// 
/// Inputs
/// - Finger drags (pan)
/// - Mouse drags
/// - Mouse scrolls
/// - Double touches
/// 
/// 
/// Checkout CameraOrbitMotion.SetRotation for angles calculations in each axis.
/// 
/// </summary>
public class CameraOrbitMotion : MonoBehaviour
{
	public delegate void OnZoomOvershootDelegate();
	public event OnZoomOvershootDelegate OnZoomOvershoot;

    //Rotation
    public Vector2 RotationSpeed = new Vector2(0.2f, 0.2f);
    /// <summary>
    /// Per-axis sign applied to drag deltas. Use -1 to invert an axis.
    /// </summary>
    public Vector2 RotationDir = new Vector2(1.0f, 1.0f);
    /// <summary>
    /// Current yaw (x) and pitch (y) in degrees. RotationFinal holds the target these ease toward.
    /// </summary>
    public Vector2 Rotation;
    /// <summary>
    /// Roll in degrees. It is not eased toward a target; it decays toward zero in Update unless
    /// device orientation is active.
    /// </summary>
    public float RotationZ;

    public Vector2 RotationFinal;
    /// <summary>
    /// Angular velocity in degrees per second, recorded while dragging. After release it is spent
    /// as inertia.
    /// </summary>
    public Vector2 RotationPS;

    //Zoom
    public float ZoomRangeMax = 1.0f;
    public float ZoomRangeMin = 0;
    public float ZoomStep = .02f;
    public float ZoomSpeedMult = 1f;
    /// <summary>
    /// Zoom is a fraction normally within 0..1. UpdateTransforms maps it linearly to a distance
    /// between ZoomRangeMin and ZoomRangeMax.
    /// </summary>
    public float Zoom;
    /// <summary>
    /// These flags allow ZoomFinal to go below 0 or above 1. While Zoom is outside that range,
    /// OnZoomOvershoot fires every frame.
    /// </summary>
    public bool EnableZoomOvershoot0 = false;
    public bool EnableZoomOvershoot1 = false;
    public float ZoomFinal;
    public bool EventsEnabled = true;
    public bool ZoomOnWheel = true;
    public bool mouseIsDown;

    public CameraOrbitMotion()
    {
        // Field values here are still the defaults. OnEnable's Stop(false) copies current into
        // final again once the component's values are set.
        RotationFinal = Rotation;
        ZoomFinal = Zoom;
    }
    public void Init()
    {
    }

    public void UpdateZoomStepFromDistanceRange(float dist0,float dist1, float speed = 0.35f)
    {
        ZoomStep = CalculateZoomStepFromDistanceRange(dist0, dist1, speed);
    }
    /// <summary>
    /// Each scroll notch then shifts log-distance by exactly speed, whatever the range. For 2..20
    /// the step is 0.35/ln 10 ≈ 0.152, and each notch multiplies distance by e^0.35 ≈ 1.42. The two
    /// distances must be positive and different.
    /// </summary>
    public static float CalculateZoomStepFromDistanceRange(float dist0, float dist1, float speed = 0.35f)
    {
        return speed/(Mathf.Log(dist1) - Mathf.Log(dist0));
    }
    /// <summary>
    /// Geometric interpolation between the two distances. For 2..20 at 0.5 this gives 2·√10 ≈ 6.32.
    /// CalculateZoomFromDistance is its inverse.
    /// </summary>
    public static float CalculateDistanceFromZoom(float dist0, float dist1, float zoomPercent)
    {
        float l0 = Mathf.Log(dist0);
        float l1 = Mathf.Log(dist1);
        return Mathf.Exp(l0 + (l1-l0)*zoomPercent);
    }
    public static float CalculateZoomFromDistance(float dist0, float dist1, float dist)
    {
        float l0 = Mathf.Log(dist0);
        float l1 = Mathf.Log(dist1);
        return (Mathf.Log(dist)-l0) / (l1-l0);
    }
    void OnEnable()
    {
        // Drops pending targets and inertia so enabling never resumes an old animation, then
        // applies the current pose without events.
        Stop(false);
        UpdateTransforms(true, true, false);
    }
    void OnDisable()
    {
        // Snaps to the targets instead, so the transform shows the final pose while disabled.
        Stop(true);
        mouseIsDownAndRotating = false;
        mouseIsZooming = false;
    }

    /// <summary>
    /// Screen position that drag deltas are measured from. It is only moved once a delta is
    /// consumed.
    /// </summary>
    private Vector2 pointerPosition;
    /// <summary>
    /// When set, drags are converted into angles through this camera's projection, so content
    /// follows the pointer instead of using RotationSpeed.
    /// </summary>
    public UnityEngine.Camera CameraFOVBasedRotation;
    void Update()
    {
        // Local copies of the interaction flags. They are compared with the fields at the end so
        // user-trigger events fire only when a flag turns on.
        bool _mouseIsDownAndRotating = mouseIsDownAndRotating;
        bool _mouseIsZooming = mouseIsZooming;

        bool rotationChanged = false;
        bool zoomChanged = false;

        Vector3 mousePosition = Input.mousePosition;
        if(!EventsEnabled) 
        {
            _mouseIsDownAndRotating = false; 
            _mouseIsZooming = false;
        }

        // Any UI hit under the pointer blocks zoom input and the start of a drag.
        bool hoveringUI = Control.A.camera.ScreenRaycastUI(mousePosition).Count>0;

        //Zoom
        if (EventsEnabled && !hoveringUI && ZoomStep != 0)
        {
            //Zoom wheel
            float zoomChange = 0;
            if (Input.touchCount >= 2)
            {
                Touch finger0 = Input.GetTouch(0);
                Touch finger1 = Input.GetTouch(1);

                // Last frame's finger spacing is rebuilt by subtracting each touch's
                // deltaPosition. With fingers spreading 10 px on a 1000 px screen and ZoomStep
                // 0.1, the change is -10/1000·0.1·200 = -0.2, which zooms closer.
                float oldDist = (finger0.position - finger0.deltaPosition - (finger1.position - finger1.deltaPosition)).magnitude;
                float newDist = (finger0.position - finger1.position).magnitude;
                zoomChange = (oldDist - newDist) / Screen.height * ZoomStep * 200;
                _mouseIsZooming = true;
            }
            else if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                // Scroll strength is ignored: each frame with wheel input moves exactly one
                // ZoomStep, and scrolling up lowers zoom.
                zoomChange = (Input.GetAxis("Mouse ScrollWheel") > 0 ? -1.0f : 1.0f) * ZoomStep;
                _mouseIsZooming = true;
            }
            if (zoomChange != 0)
            {
                // Clamping applies only when this change would cross an edge. Values set through
                // SetZoom are not clamped.
                if (!EnableZoomOvershoot0 && ZoomFinal + zoomChange < 0)
                {
                    ZoomFinal = 0;
                }
                else if (!EnableZoomOvershoot1 && ZoomFinal + zoomChange > 1.0f)
                {
                    ZoomFinal = 1.0f;
                }
                else
                {
                    ZoomFinal += zoomChange;
                }
            }
        }

        // The step scales with remaining distance. With ZoomStep 0.1, distance 0.1 and 60 fps, one
        // frame moves 0.1·(10/60) ≈ 0.0167. Below one step, p = (d/step)^0.8 slows the approach,
        // and the move never passes the target.
        if (Mathf.Abs(ZoomFinal - Zoom) > ZoomStep * .00001f)
        {
            float realZoomStep = ZoomStep * ZoomSpeedMult;
            float sgn = (ZoomFinal - Zoom > 0 ? 1f : -1f);
            float d = Mathf.Abs(ZoomFinal - Zoom);

            float p = Mathf.Pow(Mathf.Clamp01(d/realZoomStep), 0.8f);
            float finalMove = realZoomStep * (Time.deltaTime*10f) * p;
            if (finalMove > d) finalMove = d;

            Zoom += finalMove * sgn;
            zoomChanged = true;
        }
        else if (Zoom != ZoomFinal)
        {
            Zoom = ZoomFinal;
            zoomChanged = true;
        }

        if(OnZoomOvershoot != null)
        {
            if(Zoom < 0f || Zoom > 1f)
            {
                OnZoomOvershoot();
            }
        }

        // A press is recognised only on its first frame and with at most one touch. Starting a
        // drag resets RotationFinal to Rotation, cancelling any easing still in progress.
        if (((mouseIsDown == false && Input.GetMouseButton(0)) && Input.touchCount<=1))
        {
            mouseIsDown = true;
            if(EventsEnabled && !hoveringUI)
            {
                _mouseIsDownAndRotating = true;
                pointerPosition = mousePosition;
                RotationFinal = Rotation;
            }

        }
        else if (mouseIsDown == true)
        {
            // Releasing or adding a second finger ends the drag, so a pinch does not also rotate.
            if (Input.GetMouseButton(0) == false || Input.touchCount>1)
            {
                mouseIsDown = false;
                _mouseIsDownAndRotating = false;
            }
        }

        var inputInfo = GetComponent<CameraDeviceOrientation>();
        bool isDeviceOrientation = inputInfo != null && inputInfo.isActiveAndEnabled;
        if(isDeviceOrientation)
        {
            _mouseIsDownAndRotating = false;
        }
        else if (Mathf.Abs(RotationZ)>0.1f)
        {
            // Roll returns to zero at up to 50 degrees per second. Below 5 degrees the speed
            // tapers by (d/5)^0.8, and it stops within 0.1 degree.
            float realRotationStep = 5f;
            float d = Mathf.Abs(RotationZ);
            float sgn = (RotationZ<0?-1:1);

            float p = Mathf.Pow(Mathf.Clamp01(d/realRotationStep), 0.8f);
            float finalMove = realRotationStep * (Time.deltaTime*10f) * p;
            if(finalMove > d) finalMove = d;

            RotationZ -= sgn * finalMove;
            rotationChanged = true;
        }

        if (isDeviceOrientation && mouseIsDown && EventsEnabled && !hoveringUI)
        {
            // Here pointerPosition stays at the press point, so the event repeats every frame once
            // the pointer is 1 px or more away from it.
            if(((Vector2)mousePosition-pointerPosition).magnitude >= 1)
            {
                if(OnUserTriggerRotation != null)
                {
                    OnUserTriggerRotation();
                }
            }
        }

        // Entered while dragging, while current differs from target, or while inertia remains.
        if ((_mouseIsDownAndRotating || (Rotation != RotationFinal || (_mouseIsDownAndRotating==false && RotationPS.magnitude > 0))))
        {
            if (_mouseIsDownAndRotating)
            {
                Vector2 rotMove = ((Vector2)mousePosition - pointerPosition);
                // Sub-pixel motion is not consumed, so small moves accumulate until they exceed 1
                // px.
                if (rotMove.magnitude > 1)
                {
                    if (CameraFOVBasedRotation == null)
                    {
                        // With speed 0.2, a 100 px horizontal drag adds 20 degrees of yaw.
                        // Vertical motion is subtracted, so the pitch direction is inverted.
                        RotationFinal.x += rotMove.x * RotationDir.x * RotationSpeed.x;
                        RotationFinal.y -= rotMove.y * RotationDir.y * RotationSpeed.y;
                    }
                    else
                    {
                        // Both screen points are unprojected one unit ahead, expressed in
                        // camera-local space and turned into look rotations. The difference of
                        // their Euler angles, doubled below, is the angular drag.
                        Vector3 euDiff = Quaternion.LookRotation(CameraFOVBasedRotation.transform.worldToLocalMatrix.MultiplyPoint(CameraFOVBasedRotation.ScreenToWorldPoint((Vector3)pointerPosition + Vector3.forward)).normalized, Vector3.up).eulerAngles - Quaternion.LookRotation(CameraFOVBasedRotation.transform.worldToLocalMatrix.MultiplyPoint(CameraFOVBasedRotation.ScreenToWorldPoint(mousePosition + Vector3.forward)).normalized, Vector3.up).eulerAngles;

                        RotationFinal.x -= Deg.normalize180(euDiff.y) * RotationDir.x * 2f;
                        RotationFinal.y -= Deg.normalize180(euDiff.x) * RotationDir.y * 2f;
                    }

                    // Pitch is held within ±90 so the camera never flips over the pole.
                    if (RotationFinal.y < -90) RotationFinal.y = -90;
                    if (RotationFinal.y > 90) RotationFinal.y = 90;
                    RotationFinal.x = Deg.normalize180(RotationFinal.x);

                    pointerPosition = mousePosition;
                }
			}
            else if (RotationPS.magnitude > 0)
            {
                if (RotationPS.magnitude > .01f)
                {
                    // Deceleration is 1080 deg/s² scaled by min(speed/150, 1). At 300 deg/s and 60
                    // fps, speed drops 18 per frame. At 75 deg/s it decelerates at half rate,
                    // giving a tapering tail.
                    float realRotationPSStep = 1080f * Time.deltaTime;

                    float d = RotationPS.magnitude;
                    float p = Mathf.Pow(Mathf.Clamp01((d / 30.0f) / 5f), 1f);

                    realRotationPSStep *= p;

                    float v = RotationPS.magnitude - realRotationPSStep;
                    if (v < 0) v = 0;

                    RotationPS = RotationPS.normalized * v;

                    Rotation += RotationPS * Time.deltaTime;
                    Rotation.x = Deg.normalize180(Rotation.x);
                }
                else
                {
                    RotationPS = Vector2.zero;
                }
                // The target follows the coasting rotation, so the easing step below has nothing
                // to do.
                RotationFinal = Rotation;
                rotationChanged = true;
            }
            // Yaw difference is wrapped so easing takes the short way across ±180. Speed is 720
            // deg/s × min(distance/45, 1). A 90 degree gap moves 12 degrees per frame at 60 fps,
            // and a 9 degree gap moves 2.4.
            Vector2 rr = (RotationFinal - Rotation);
            rr.x = Deg.normalize180(rr.x);
            if (rr.magnitude > .01f)
            {
                float rr_m = rr.magnitude;

                float p = Mathf.Clamp01(rr_m / 45.0f);
                float realRotationPerStep = 720 * Time.deltaTime * p;
                if(realRotationPerStep > rr_m) realRotationPerStep = rr_m;

                rr = rr.normalized * realRotationPerStep;
                Rotation += rr;
                Rotation.x = Deg.normalize180(Rotation.x);
                if (_mouseIsDownAndRotating)
                {
                    // The last eased step while dragging becomes the release velocity used for
                    // inertia.
                    RotationPS = rr / Time.deltaTime;
                }

                rotationChanged = true;
            }
            else
            {
                Rotation = RotationFinal;
            }
        }

        if (mouseIsDownAndRotating != _mouseIsDownAndRotating)
        {
            mouseIsDownAndRotating = _mouseIsDownAndRotating;
            if (mouseIsDownAndRotating)
            {
                if(OnUserTriggerRotation != null) OnUserTriggerRotation();
            }
        }

        if (mouseIsZooming != _mouseIsZooming)
        {
            mouseIsZooming = _mouseIsZooming;
            if (mouseIsZooming)
            {
                if (OnUserTriggerZoom != null) OnUserTriggerZoom();
            }
        }


        // The transform is written and events are sent only on frames where something moved.
        if (zoomChanged || rotationChanged)
        {
            UpdateTransforms(zoomChanged, rotationChanged, true);
        }
    }
    /// <summary>
    /// When complete is true, the current values jump to the targets and are applied; otherwise the
    /// targets freeze at the current values. Both modes kill inertia and re-anchor the pointer so
    /// an active drag does not jump.
    /// </summary>
    public void Stop(bool complete=false)
    {
        if(complete)
        {
            Rotation = RotationFinal;
            Zoom = ZoomFinal;
        }
        else
        {
            RotationFinal = Rotation;
            ZoomFinal = Zoom;
        }
        Vector3 mousePosition = Input.mousePosition;
        pointerPosition = mousePosition;
        RotationPS = Vector2.zero;

        if(complete)
        {
            UpdateTransforms(true, true, false);
        }
    }

    /// <summary>
    /// Roll is set directly, with no easing. The transform is applied without events, so callers
    /// needing notification call SendUpdates.
    /// </summary>
    public void SetRotation(float rx,float ry, float rz=0, bool immediate=true)
    {
        NormalizeOrbitRotation(ref rx, ref ry, ref rz);

        RotationFinal.x = rx;
        RotationFinal.y = ry;

        if(immediate)
        {
            Rotation.x = RotationFinal.x;
            Rotation.y = RotationFinal.y;
        }
        RotationZ = rz;

        pointerPosition = Input.mousePosition;
        RotationPS = Vector2.zero;
        UpdateTransforms(false, true, false);
    }
    public void SetRotation(Quaternion q, bool immediate=true)
    {
        float rx = 0;
        float ry = 0;
        float rz = 0;

        CameraOrbitMotion.QuaternionToRotation(q, ref rx, ref ry, ref rz);
        SetRotation(rx, ry, rz, immediate);
    }
    /// <summary>
    /// Folds pitch back into ±90: going over the top is the same as turning around and flipping.
    /// For example, (10, 120, 0) becomes pitch 60, yaw 190 before yaw is normalised, and roll 180.
    /// </summary>
    public static void NormalizeOrbitRotation(ref float rx, ref float ry, ref float rz)
    {
        ry = Deg.normalize180(ry);
        if (ry < -90)
        {
            ry = -180 - ry;
            rx = rx + 180;
            rz = rz + 180;
        }
        else if (ry > 90)
        {
            ry = 180 - ry;
            rx = rx + 180;
            rz = rz + 180;
        }

        if(rz != 0) rz = Deg.normalize180(rz);

        rx = Deg.normalize180(rx);
    }
    public void SetRotation(Vector2 r)
    {
        SetRotation(r.x, r.y, 0);
    }
    public void SetCenter(Vector3 _Center)
    {
        Center = _Center;
        UpdateTransforms(true, true, false);
    }
    /// <summary>
    /// No range check is done here, so values outside 0..1 reach the overshoot handling in Update.
    /// </summary>
    public void SetZoom(float _zoom, bool immediate=true)
    {
        ZoomFinal = _zoom;
        if(immediate)
        {
            Zoom = ZoomFinal;
        }
        UpdateTransforms(true, false, false);
    }
    /// <summary>
    /// Euler y becomes yaw and x becomes pitch; any roll in the quaternion is dropped.
    /// </summary>
    public void SetLookRotation(Quaternion _lookRotation, bool immediate=true)
    {
        Vector3 e = _lookRotation.eulerAngles;
        float rx = e.y;
        float ry = e.x;
        float rz = 0;
        NormalizeOrbitRotation(ref rx, ref ry, ref rz);

        RotationFinal.x = rx;
        RotationFinal.y = ry;
        RotationZ = 0;

        RotationPS = Vector2.zero;

        if (immediate)
        {
            Rotation.x = RotationFinal.x;
            Rotation.y = RotationFinal.y;
        }
        UpdateTransforms(false, true, false);
    }
    private void UpdateTransforms(bool zoom, bool rotation, bool sendUpdates)
    {
		if (rotation)
		{
      // Rotation is written before the zoom offset, so transform.forward below already reflects
      // the new orientation.
      transform.localRotation = RotationToQuaternion(Rotation.x, Rotation.y, RotationZ);
			transform.localPosition = Vector3.zero;
		}

		if(zoom)
		{
            transform.localPosition = Vector3.zero;
            // Mathf.Lerp clamps its fraction, so an overshooting Zoom never moves past
            // ZoomRangeMin or ZoomRangeMax.
            transform.position = transform.position + transform.forward*-1f*Mathf.Lerp(ZoomRangeMin, ZoomRangeMax, Zoom) + Center;
        }

        if(sendUpdates) SendUpdates(zoom, rotation);
    }
    public void SendUpdates(bool zoom, bool rotation)
    {
        // Public so code that uses the silent setters can raise the matching events itself.
        if (OnOrbitAndZoom != null && (zoom | rotation)) { OnOrbitAndZoom(); }
        if (OnZoom != null & zoom)
        {
            OnZoom();
        }
        if (OnOrbit != null & rotation)
        {
            OnOrbit();
        }
    }
    public Vector3 Center = Vector3.zero;



    public bool mouseIsDownAndRotating = false;
    public bool mouseIsZooming = false;

    public delegate void EventHandler();
    public event EventHandler OnOrbitAndZoom;
    public event EventHandler OnOrbit;
    public event EventHandler OnZoom;

    public event EventHandler OnUserTriggerZoom;
    public event EventHandler OnUserTriggerRotation;


    /// <summary>
    /// Yaw is the heading of the rotated forward vector in the XZ plane. Pitch is its elevation,
    /// negated so that looking down is positive as in RotationToQuaternion. Roll is the signed
    /// angle from the rotated right vector to the horizontal side vector about forward.
    /// </summary>
    public static void QuaternionToRotation(Quaternion q, ref float x, ref float y, ref float z)
    {
        Vector3 v = Vector3.zero;
        Vector3 forward = q * v + q * Vector3.forward;
        Vector3 right = q * v + q * Vector3.right;

        Vector3 SidePlane = Vector3.Cross(Vector3.up, forward);
        float forwardX = forward.x;
        float forwardY = forward.y;
        float forwardZ = forward.z;
        float forwardPlaneX = Mathf.Sqrt(forwardX * forwardX + forwardZ * forwardZ);

        x = Mathf.Rad2Deg * Mathf.Atan2(forwardX, forwardZ);
        y = -Mathf.Rad2Deg * Mathf.Atan2(forwardY, (forwardPlaneX));

        z = -Vector3.SignedAngle(right, SidePlane, forward);

        NormalizeOrbitRotation(ref x, ref y, ref z);
    }

    /// <summary>
    /// Yaw about world up, then pitch about the new right axis, then roll about the new forward
    /// axis. (90,0,0) faces +X and (0,90,0) faces straight down.
    /// </summary>
    public static Quaternion RotationToQuaternion(float x, float y, float z)
    {

        Quaternion qDir = Quaternion.AngleAxis(x, Vector3.up);
        qDir *= Quaternion.AngleAxis(y, Vector3.right);
        qDir *= Quaternion.AngleAxis(z, Vector3.forward);
        return qDir;
    }
}
