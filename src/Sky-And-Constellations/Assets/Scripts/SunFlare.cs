/*
 * Scales a lens flare for the sun each frame as SunCamScale * occlusionScale * Size. The occlusion
 * test in OcclusionsCheck runs through the UpdateOnChange override. LateUpdate sets updatePending
 * when the sun's matrix changes, every 0.3 s, or when forceOcclusionFromUI toggles, and SetFlare
 * and date updates set it too. occlusionScale moves toward 0 when the sun is hidden by UI or 3D
 * objects or forced, and toward 1 otherwise; it fades quickly when hiding and slowly when showing,
 * and jumps when forced.
 */
using UnityEngine;

public class SunFlare : ObjectViewUpdater {

    public SolarBody Sun;

    /// <summary>
    /// Last seen local-to-world matrix of the sun model, compared each frame to detect movement.
    /// </summary>
    private Matrix4x4 SunMatrix;

    public bool enableOcclusionByUI = true;
    public bool enableOcclusionBy3D = true;

    public ProFlare DefaultFlare;
    public float DefaultSize;

    /// <summary>
    /// Assigned only through SetFlare; while null, LateUpdate does nothing.
    /// </summary>
    [System.NonSerialized]
    public ProFlare Flare;
    public float Size;

    /// <summary>
    /// 0..1 factor set from the sun's on-screen size in OcclusionsCheck.
    /// </summary>
    public float SunCamScale;
    public ProFlareBatch proFlareBatch;

    bool occludedByUI;
    bool occludedBy3D;
    bool occluded;

    public bool forceOcclusionFromUI = false;
    bool forceOcclusionFromUILast = false;

    /// <summary>
    /// Animated 0..1 multiplier for the flare scale; 0 means hidden.
    /// </summary>
    float occlusionScale = 0;



    public void SetDefaults() {
        enableOcclusionByUI = true;
        enableOcclusionBy3D = true;
        gameObject.layer = LayerMask.NameToLayer("SolarSystem");
        SetFlare(DefaultFlare, DefaultSize);

    }

    /// <summary>
    /// Deactivates the previous flare and activates the new one; a null flare is allowed and hides
    /// the effect.
    /// </summary>
    public void SetFlare(ProFlare _Flare, float _Size) {

        if (Flare == _Flare && Size == _Size)
            return;

        if (Flare != _Flare) {
            if (Flare)
                Flare.gameObject.SetActive(false);
            Flare = _Flare;
            if (Flare)
                Flare.gameObject.SetActive(true);
        }

        Size = _Size;

        updatePending = true;
    }

    /// <summary>
    /// Subscribes while enabled; OnDisable removes the same handler.
    /// </summary>
    void OnEnable() {
        Control.A.date.OnUpdateDate += OnUpdateDate;
    }
    void OnDisable() {
        Control.A.date.OnUpdateDate -= OnUpdateDate;
    }
    void OnUpdateDate() {
        updatePending = true;
    }

    protected override void LateUpdate() {
        if (Flare == null)
            return;

        if (SunMatrix != Sun.Model.transform.localToWorldMatrix) {
            SunMatrix = Sun.Model.transform.localToWorldMatrix;
            updatePending = true;
        } else if (Time.time > occlusionCheckTime + 0.3f)
            updatePending = true;
        else if (forceOcclusionFromUI != forceOcclusionFromUILast)
            updatePending = true;


        base.LateUpdate();


        //occlusion scale (for animation)
        float occlusionScaleTarget = 1;
        // Any occlusion source gives a target of 0.
        if (occludedBy3D)
            occlusionScaleTarget = 0;
        else if (occludedByUI)
            occlusionScaleTarget = 0;
        else if (forceOcclusionFromUI)
            occlusionScaleTarget = 0;



        if (occlusionScale != occlusionScaleTarget) {
            // Forced occlusion jumps to 0, and the frame the force is released jumps to the
            // target. Otherwise it lerps: at 60 fps, smooth 24 (fading out) closes 40% of the gap
            // per frame and smooth 8 (fading in) about 13%.
            if (forceOcclusionFromUI)
            occlusionScale = 0;
            else if (forceOcclusionFromUILast)
                occlusionScale = occlusionScaleTarget;
            else {
                //smoothing
                float smooth = 8;
                if (occludedBy3D) {
                    smooth = 24;
                }
                else if (occludedByUI) {
                    smooth = 24;
                }
                occlusionScale = Mathf.Lerp(occlusionScale, occlusionScaleTarget, Time.deltaTime * smooth);
            }
        }

        // Stored after use so the next frame can see the release edge.
        forceOcclusionFromUILast = forceOcclusionFromUI;


        float scale = SunCamScale * occlusionScale * Size;

        if (Flare.GlobalScale != scale)
            Flare.GlobalScale = scale;


    }

    protected override void UpdateOnChange() {
        OcclusionsCheck();
    }

    /// <summary>
    /// Jumps the animation to the given state; later frames still move toward whatever the next
    /// check finds.
    /// </summary>
    public void SetOcclusionImmediate(bool occluded) {
        occlusionScale = occluded ? 0 : 1;
        updatePending = true;
    }



    float occlusionCheckTime = -1;
    /// <summary>
    /// Points the flare batch at the current camera, then tests UI and 3D occlusion of the sun.
    /// </summary>
    void OcclusionsCheck() {
        proFlareBatch.GameCamera = camera;

        occludedByUI = enableOcclusionByUI ? Control.A.camera.ObjectOccludedByUI(Sun.transform).Count > 0 : false;
        occludedBy3D = enableOcclusionBy3D ? Control.A.camera.ObjectOccludedBy3D(Sun.transform) != null : false;
        occluded = occludedByUI || occludedBy3D;


        if (!occluded) {
            //max size when occupying 1/4 of the camera (otherwise it will be too big)
            float size = CameraControl.CameraSphereSizePer(camera, Vector3.Distance(Sun.transform.position, camera.transform.position), Sun.Model.transform.lossyScale.x);
            // Example: the sun filling 0.1 of the view gives 0.4, and 0.3 gives 1.2, clamped to 1.
            // While occluded, the previous value is kept.
            SunCamScale = size / 0.25f;
            if (SunCamScale > 1)
                SunCamScale = 1;
        }

        // Feeds the 0.3 s periodic recheck in LateUpdate.
        occlusionCheckTime = Time.time;
    }
}
