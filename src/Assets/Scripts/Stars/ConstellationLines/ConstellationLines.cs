/*
 * Switches the star-view constellation display between a simple line renderer and a 3D one, based
 * on where the stars camera is, and forwards the active and opacity settings to them. When the
 * camera sits at the origin (within 0.001) only the simple lines show. When the camera moves away,
 * the 3D lines turn on at once and the simple lines are switched off two frames later by a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConstellationLines : ObjectViewUpdater
{
    public ConstellationLines3D  lines3D;
    public ConstellationLinesSimple linesSimple;
    public bool active = true;
    public float opacity = 1;

    void OnEnable() {
        lines3D.camera  = Control.A.camera.Camera_Stars;
        linesSimple.camera = Control.A.camera.Camera_Stars;
        linesSimple.CreateLines();
    }

    public void SetActive(bool _active) {
        if (active == _active) return;
        active = _active;
        lines3D.active = active;
        linesSimple.SetActive(active);
    }

    public void SetOpacity(float _opacity) {
        if (opacity == _opacity) return;
        opacity = _opacity;
        // Opacity reaches only the 3D lines; the simple lines get no opacity value here.
        lines3D.opacity = opacity;
    }

    protected override void LateUpdate() {
        base.LateUpdate();
    }

    protected override void UpdateOnChange() {
        if (camera != null) {
            if (camera.transform.position.magnitude < 0.001f) {
                linesSimple.enabled = true;
                lines3D.enabled     = false;
            }
            else {
                lines3D.enabled = true;
                // The simple lines stay visible while the 3D lines get ready. The coroutine
                // rechecks the position after two end-of-frame waits, so if the camera has
                // returned to the origin by then, the simple lines remain.
                if (linesSimple.enabled)
                    StartCoroutine(UpdateShow());
            }
        }
    }

    IEnumerator UpdateShow() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        bool simple     = camera.transform.position.magnitude < 0.001f;
        lines3D.enabled    = !simple;
        linesSimple.enabled = simple;
    }
}
