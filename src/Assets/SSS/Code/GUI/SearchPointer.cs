/*
 * Shows an off-screen pointer toward a search target. UpdateSelObject feeds the target from the
 * selection: either an ObjectViewUpdater to follow, or a fixed point seen by the star camera.
 * LateUpdate watches the target position, the camera and the camera's view matrix for change. Any
 * change sets updatePending, and at most one UpdatePointer call runs per frame. That call hides
 * the graphic, or, when GetScreenCorners reports the target off screen, places it on the border of
 * this RectTransform and turns it toward the target.
 */
using UnityEngine;

public class SearchPointer : MonoBehaviour {
    public GameObject PointerGraphics;
    
    /// <summary>
    /// Followed object. While it is set, LateUpdate copies its position and camera into
    /// SearchTarget and SearchCamera whenever they differ.
    /// </summary>
    ObjectViewUpdater SearchObject;
    Vector3 SearchTarget;
    Camera SearchCamera;
    /// <summary>
    /// Last seen view matrix of SearchCamera, compared each frame so that camera moves or turns
    /// redraw the pointer.
    /// </summary>
    Matrix4x4 SearchCameraMatrix;
    bool SearchTargetOnScreen;
    bool updatePending;

    public void SetSearchTarget(ObjectViewUpdater _SearchObject) {
        // The same object again, including null twice, returns early. Otherwise a null argument
        // leaves the target cleared.
        if (SearchObject == _SearchObject) return;
        ClearSearchTarget();
        if (_SearchObject == null) return;
        SearchObject = _SearchObject;
        SearchCamera = SearchObject.camera;
        updatePending = true;
    }

    public void SetSearchTarget(Vector3 _SearchTarget, Camera _SearchCamera) {
        if (SearchTarget == _SearchTarget && SearchCamera == _SearchCamera) return;
        ClearSearchTarget();
        SearchTarget = _SearchTarget;
        SearchCamera = _SearchCamera;
        updatePending = true;
    }

    public void ClearSearchTarget() {
        SearchObject = null;
        SearchTarget = Vector3.zero;
        SearchCamera = null;
        updatePending = true;
    }

    void LateUpdate () {
        
        if (transform.hasChanged)
            updatePending = true;
        
        transform.hasChanged = false;

        if (SearchObject != null) {

            if (SearchTarget != SearchObject.transform.position || SearchCamera != SearchObject.camera || (SearchCamera != null && SearchCameraMatrix != SearchCamera.worldToCameraMatrix)) {
                SearchTarget = SearchObject.transform.position;
                SearchCamera = SearchObject.camera;
                if (SearchCamera != null) {
                    SearchCameraMatrix = SearchCamera.worldToCameraMatrix;
                    updatePending = true;
                }
            }

        } else {

            // A fixed-point target only needs to react to the camera moving.
            if (SearchCamera != null && SearchCameraMatrix != SearchCamera.worldToCameraMatrix) {
                SearchCameraMatrix = SearchCamera.worldToCameraMatrix;
                updatePending = true;
            }
        }

        if (updatePending) {
            updatePending = false;
            UpdatePointer();
        }
    }

    void Awake() {
    }

    void OnEnable () {
        Control.A.sel.changeSel -= UpdateSelObject;
        Control.A.sel.changeSel += UpdateSelObject;
        UpdateSelObject();
        updatePending = true;
    }
    
    void OnDisable () {
        Control.A.sel.changeSel -= UpdateSelObject;
    }

    void UpdateSelObject () {

        if (Control.A.sel.selBody.v != null)
            SetSearchTarget(Control.A.sel.selBody.v);
        
        else if (Control.A.sel.selConst.v != null)
            SetSearchTarget(Control.A.sel.selConst.v.LineStarsCenterN, Control.A.camera.Camera_Stars);

        else if (Control.A.sel.selStar.v != null)
            SetSearchTarget(Control.A.sel.selStar.v.Pos3D, Control.A.camera.Camera_Stars);

        else
            ClearSearchTarget();
    }


    void UpdatePointer () {

        // Hidden by default. It reappears only when a camera exists and the target is off screen.
        PointerGraphics.gameObject.SetActive(false);
        
        if (SearchCamera == null)
            return;

        SearchTargetOnScreen = !GetScreenCorners(SearchTarget, SearchCamera, out Vector2 screenCorners);
        if (SearchTargetOnScreen) {
            return;
        }
        
        PointerGraphics.gameObject.SetActive(true);
        
        RectTransform r = GetComponent<RectTransform>();

        PointerGraphics.transform.localRotation = Quaternion.Euler(0, 0, Deg.atan2(-screenCorners.x, screenCorners.y));
        // screenCorners runs from -1 to 1 on each axis, so half the rect size maps it onto the
        // border. For example, (1, 0) lands at the middle of the right edge.
        PointerGraphics.transform.localPosition = new Vector3(screenCorners.x * 0.5f * r.rect.width, screenCorners.y * 0.5f * r.rect.height);

    }

    /// <summary>
    /// Returns false for a visible target in front of the camera unless calcCornersOnScreen is set.
    /// Otherwise it fills screenCorners with a point on the square of side 2 around the screen
    /// center, in the target's direction. On a 1920x1080 screen, a point at screen (2880, 540)
    /// first gives (2, 0), and dividing by absX yields (1, 0).
    /// </summary>
    public static bool GetScreenCorners (Vector3 _searchTarget, Camera _searchCamera, out Vector2 screenCorners, bool calcCornersOnScreen = false) {

        screenCorners = Vector2.zero;

        Vector3 r = _searchCamera.WorldToScreenPoint(_searchTarget);

        if (r.z > 0 && r.x >= 0 && r.x <= Screen.width && r.y >= 0 && r.y <= Screen.height && !calcCornersOnScreen) {
            return false;
        }

        // Points behind the camera project mirrored through the screen center, so they are flipped
        // back to point the right way.
        if (r.z < 0) {
            r.x = Screen.width - r.x;
            r.y = Screen.height - r.y;
        } 

        screenCorners.x = r.x / Screen.width * 2 - 1;
        screenCorners.y = r.y / Screen.height * 2 - 1;

        float absX = Mathf.Abs(screenCorners.x); 
        float absY = Mathf.Abs(screenCorners.y);

        // Dividing by the larger absolute component pushes the point onto the nearest border while
        // keeping its direction.
        if (absX >= absY) {
            screenCorners.y /= absX;
            screenCorners.x = screenCorners.x < 0 ? -1 : 1;
        } else {
            screenCorners.x /= absY;
            screenCorners.y = screenCorners.y < 0 ? -1 : 1;
        }

        return true;
    }
}
