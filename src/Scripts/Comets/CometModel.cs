/*
 * Sizes and orients a comet's head sprite, tail and ellipse whenever the base updater runs
 * UpdateOnChange with its camera. It measures the comet's size on screen in pixels, scales the
 * head up to a minimum or down to an optional maximum, and turns the comet away from the Sun. It
 * then rotates and stretches the tail and the ellipse toward the camera. The same pixel measure
 * switches the particle effects on or off. The Set methods change the sizing limits and set
 * updatePending so the next update applies them.
 */
using System;
using UnityEngine;

public class CometModel : ObjectViewUpdater
{
    /// <summary>
    /// Starting value of minScreenSizePX; SetDefaultScreenSizes restores it.
    /// </summary>
    private static float DefaultMinScreenSizePX = 8; // screen sizes from where comet sprite gets visible
        
    public Transform cometCirc;
    public Transform cometEllipse;
    public Transform cometTail;

    [NonSerialized]
    public float borderOffset = -0.7f;

    [NonSerialized]
    public bool autoRotateToSun = true;
    /// <summary>
    /// Tail scale used when no maximum clamp applies. Under the minimum clamp the head grows while
    /// the tail stays at this scale.
    /// </summary>
    private float defaultTailScale = 1.6f;
        
    public float screenSizeMult = 1.0f;
    public float minScreenSizePX = DefaultMinScreenSizePX;
    /// <summary>
    /// NaN means there is no upper limit; the maximum check skips it through float.IsNaN.
    /// </summary>
    public float maxScreenSizePX = float.NaN;
    public bool effectsEnabled = true;

    public ParticleSystem[] particles;
    public ParticleSystem particlesDust;

    SolarBody body;
    CalcOrbital calc;

    Vector3 posPrev;

    /// <summary>
    /// Last measured on-screen size, written by UpdateScreenSize.
    /// </summary>
    public float screenSizePX;
    
    void Awake() {
        body = GetComponentInParent<SolarBody>();
        calc = GetComponentInParent<CalcOrbital>();
    }

    /// <summary>
    /// Pre-simulates 10 seconds so the particles appear already developed instead of starting
    /// empty.
    /// </summary>
    void OnEnable() {
        foreach (var ps in particles) {
            ps.Simulate(10.0f);
        }
        UpdateEffectsEnabled();
    }

    protected override void UpdateOnChange() {
        if(camera == null) return;

        UpdateScreenSize(camera);

        var camDist = Vector3.Distance(transform.position, camera.transform.position);

        // apply min scale
        var scaleMult = 1.0f;
        var scaleMultTail = defaultTailScale;

        // Example: a minimum of 8 px and a measured size of 4 px give scaleMult 2, so the head is
        // drawn twice as large.
        if(screenSizePX < minScreenSizePX) {
            scaleMult = (minScreenSizePX / screenSizePX);
        } else if(!float.IsNaN(maxScreenSizePX) && screenSizePX > maxScreenSizePX) {
            // Example: a maximum of 100 and a measured size of 200 give 0.5. The tail shrinks by
            // the same factor instead of using 1.6.
            scaleMult = (maxScreenSizePX / screenSizePX);
            scaleMultTail = scaleMult;
        }

        // The multiplier is applied after clamping, so it also scales sizes that were clamped.
        scaleMult *= screenSizeMult;
        scaleMultTail *= screenSizeMult;

        cometCirc.transform.localScale = Vector3.one * scaleMult;
        cometTail.transform.localScale = Vector3.one * scaleMultTail;

        if(autoRotateToSun) {
            // Looks along the Sun-to-comet vector, so the comet's forward axis points away from
            // the Sun.
            transform.rotation = Quaternion.LookRotation(transform.position - Control.A.solarSystem.Sun.transform.position, Vector3.up);
        }

        // keep tail upright (reset rotation)
        cometTail.transform.localRotation = Quaternion.identity;

        // calculate rotation angle around Z axis to directly face comet tail to camera
	    Vector3 tailPos, cameraPos, forwardPos;
	    // The tail position, the camera and a point one unit along the tail's forward span a
	    // plane. Its normal, used below as LookRotation's up vector, turns the tail's flat side
	    // toward the camera while the tail keeps pointing along the comet's forward.
	    tailPos = cometTail.transform.position;
	    cameraPos = camera.transform.position;
	    forwardPos = cometTail.transform.position + cometTail.transform.forward;

	    // compute vector normal to ABC plane
	    var ABCplaneNormal = Vector3.Cross(cameraPos - tailPos, forwardPos - cameraPos).normalized;

	    // set object to be aligned to camera plane
	    cometCirc.transform.rotation = camera.transform.rotation;

	    // set tail normal to camera plane
	    cometTail.transform.rotation = Quaternion.LookRotation(transform.forward, ABCplaneNormal);

        // update ellipse tail shape to face to camera
        var angle = Vector3.Angle(transform.forward, camera.transform.forward);
        // angle01 weights the blend below. At 1 the ellipse's x scale equals its y scale, and at 0
        // it becomes 1; for example, 0.5 with y = 3 gives x = 2.
        var angle01 = Mathf.Abs(1 - Deg.normalize180(Vector3.Angle(transform.forward, camera.transform.forward)) / 90.0f);
        var to = (cometEllipse.transform.localScale.y * angle01) + (1.0f * (1 - angle01));

        cometEllipse.transform.localScale = new Vector3(to, cometEllipse.transform.localScale.y, cometEllipse.transform.localScale.z);
        // Rotates the ellipse about its local y axis by the raw angle between the comet's and the
        // camera's forward vectors.
        cometEllipse.transform.localRotation = Quaternion.Euler(0, angle, 0);
    }
        
    public void SetScreenSizeMult(float _screenSizeMult) {
        // Returns early on an equal value, so no extra update is requested.
        if(screenSizeMult == _screenSizeMult) {
            return;
        }

        screenSizeMult = _screenSizeMult;
        updatePending = true;
    }

    public void SetMaxScreenSizePX(float _maxScreenSizePX) {
        if(maxScreenSizePX == _maxScreenSizePX) {
            return;
        }

        maxScreenSizePX = _maxScreenSizePX;
        updatePending = true;
    }

    public void SetMinScreenSizePX(float _minScreenSizePX) {
        if(minScreenSizePX == _minScreenSizePX) {
            return;
        }

        minScreenSizePX = _minScreenSizePX;
        updatePending = true;
    }

    /// <summary>
    /// Restores all three defaults without comparing and always requests an update.
    /// </summary>
    public void SetDefaultScreenSizes() {
        minScreenSizePX = CometModel.DefaultMinScreenSizePX;
        maxScreenSizePX = float.NaN;
        screenSizeMult = 1.0f;
        updatePending = true;
    }

    public void UpdateScreenSize(Camera relCamera) {
        var dist = Vector3.Distance(transform.position, relCamera.transform.position);

        // Clamped so the distance stays positive when the camera sits on the comet.
        if(dist < 0.001f) {
            dist = 0.001f;
        }

        // The local x scale acts as the size factor. The pixel size is the camera's quad size at
        // this distance times that scale times 2.
        var calcsSPOffset = transform.localScale.x;

        screenSizePX = CameraControl.CameraQuadSizePX(relCamera, dist) * calcsSPOffset * 2.0f;
            
        // IMPORTANT: Effects must be turned off if distance is too high
        // Some effects would just phade out, but not fully
        // and will colide with particle dust effect in the outer space
        EnableEffects(screenSizePX >= 18.0f);
    }

    /// <summary>
    /// Acts only when the state changes, so calling it every frame does not restart the particle
    /// systems.
    /// </summary>
    void EnableEffects(bool _enable) {
        if(effectsEnabled == _enable) return;
        effectsEnabled = _enable;
        UpdateEffectsEnabled();
    }

    void UpdateEffectsEnabled() {
        // Toggles the dust only when its active state differs. When the dust turns on, it is
        // pre-simulated 10 seconds as in OnEnable.
        if(particlesDust.gameObject.activeSelf != effectsEnabled) {
            particlesDust.gameObject.SetActive(effectsEnabled);
            if(effectsEnabled) {
                particlesDust.Simulate(10.0f);
            }
        }
        
        foreach (var ps in particles) {
            // A system whose own GameObject is inactive is paused even when effects are enabled.
            if(effectsEnabled && ps.gameObject.activeSelf) {
                ps.Play();
            } else {
                ps.Pause();
            }
        }
    }
}
