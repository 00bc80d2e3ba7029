/*
 * Builds each frame's layered rendering of the scene as seen from a movable viewpoint. The
 * viewpoint is a focus element plus an offset position and rotation. Camera is a math model with
 * its origin at the viewer, looking along +z; it answers frustum, visibility and screen-size
 * questions. ElementsCategorized indexes every element by kind. InitView must run once before
 * UpdateView, since it creates the camera model, the element index, the layer list and the canvas
 * scalers. Each UpdateView attaches the reachable elements, sorts them near to far, and splits
 * them into ViewGroup cameras on separate layers. It then finalizes transforms, stats, active
 * status and lights in a fixed order, firing the Action hooks between phases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using DrariFen.UI;
using DrariFen.DeepSpace;
using DrariFen.ViewAddons;

namespace DrariFen
{
    public class View : MonoBehaviour
    {
        /// <summary>
        /// Re-exposes DrariFen.Space.Unit as View.Space.Unit, so code inside View can reach the
        /// same constant through the nested name.
        /// </summary>
        public static class Space { public const int Unit = DrariFen.Space.Unit; }
        public Engine engine;
        public PointerEvents pointerEvents;
        public UnityEngine.Camera backgroundCamera;

        /// <summary>
        /// The getter returns this same instance, so callers change the view target in place rather
        /// than assigning a new one; the Inspector shows nothing but the data is still serialized.
        /// </summary>
        [SerializeField, HideInInspector]
        private Target _target = new Target();
        public Target target { get { return _target; } }
        /// <summary>
        /// Snapshot of target from the last GetAndResetChanged call; it is compared without
        /// children, so adding or removing target.childs alone does not count as a change.
        /// </summary>
        private Target targetOnFlag = new Target();

        /// <summary>
        /// Pointer snapshot fields hold the mouse position, left button, touch count and wheel
        /// activity seen at the last GetAndResetChanged call.
        /// </summary>
        private Vector2 pointerPositionOnFlag;
        private bool pointerDownOnFlag;
        private int pointerTouchesOnFlag;
        private bool pointerWheelOnFlag;

        /// <summary>
        /// Returns true when the view target or the pointer state differs from the stored snapshot,
        /// and refreshes whichever snapshot differed. A second call in the same frame with nothing
        /// new therefore returns false. Both checks always run, so a target change does not hide a
        /// pointer change or leave its snapshot stale.
        /// </summary>
        public bool GetAndResetChanged()
        {
            bool changed = false;

            if (!targetOnFlag.Equals(target))
            {
                targetOnFlag.CopyFrom(target);
                changed = true;
            }

            // The wheel is reduced to whether the axis is nonzero, so only the start and the stop
            // of scrolling flip the flag; scrolling on without pause registers once unless
            // something else changes.
            if (pointerPositionOnFlag != (Vector2)Input.mousePosition ||
                pointerDownOnFlag != Input.GetMouseButton(0) ||
                pointerTouchesOnFlag != Input.touchCount ||
                pointerWheelOnFlag != (Input.GetAxis("Mouse ScrollWheel") != 0))
            {
                pointerPositionOnFlag = (Vector2)Input.mousePosition;
                pointerDownOnFlag = Input.GetMouseButton(0);
                pointerTouchesOnFlag = Input.touchCount;
                pointerWheelOnFlag = Input.GetAxis("Mouse ScrollWheel") != 0;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Math-only camera: vertical fov in degrees, the horizontal fov derived from the screen
        /// aspect, half-angle tangents, and inward-facing frustum planes through the viewer. It
        /// keeps one plane set for the current fov and one for a fixed 60 degrees. It works in a
        /// viewer-centred frame with +z forward and never touches a Unity camera.
        /// </summary>
        public class Camera
        {
            private View view;
            /// <summary>
            /// fov is the vertical angle; fovh is the horizontal angle for the current aspect; fov2
            /// and fov2h are their halves.
            /// </summary>
            public float fov;
            public float fovh;
            /// <summary>
            /// tan and tanh are the tangents of the half vertical and half horizontal angles. They
            /// default to the 60 degree value until the constructor runs UpdateFOV.
            /// </summary>
            public float fov2;
            public float fov2h;
            /// <summary>
            /// fovh60 and tanh60 describe the horizontal angle that a 60 degree vertical fov would
            /// have at the aspect read in the constructor.
            /// </summary>
            public float fovh60;
            public float tan = tan60;
            public float tanh = tan60;
            public float tanh60 = tan60;
            public float cos = cos60;

            /// <summary>
            /// Half-angle constants for a 60 degree fov: tan(30°) ≈ 0.577 and cos(30°) ≈ 0.866.
            /// They are static, so they are ready before any instance field initializer reads them.
            /// </summary>
            public static float tan60 = Mathf.Tan(0.5f * 60f * Mathf.Deg2Rad);
            public static float cos60 = Mathf.Cos(0.5f * 60f * Mathf.Deg2Rad);

            /// <summary>
            /// Index 0 bounds the left side (x &gt; -tanh·z), 1 the right (x &lt; tanh·z), 2 the
            /// bottom (y &gt; -tan·z) and 3 the top (y &lt; tan·z). Normals point inward, so
            /// GetSide is true inside.
            /// </summary>
            [NonSerialized]
            public Plane[] frustumPlanes = new Plane[4];
            /// <summary>
            /// Same layout as frustumPlanes but built from tan60 and tanh60; it is used by the
            /// FOV60 visibility checks.
            /// </summary>
            public Plane[] frustumPlanesFOV60 = new Plane[4];
            /// <summary>
            /// Directions of the four frustum edges in loop order: left-top, right-top,
            /// right-bottom, left-bottom, each with positive z. Adjacent indices are adjacent
            /// corners.
            /// </summary>
            public Vector3[] frustumCornerVectors = new Vector3[4];
            /// <summary>
            /// Viewport-space offset of the projection centre; zero means centred. It shifts the
            /// frustum planes and is written into the projection matrices.
            /// </summary>
            public Vector2 centerPoint = Vector2.zero;
            private float screenWidth;
            private float screenHeight;

            /// <summary>
            /// At distance d the half visible height is tan·d, so one world unit spans 1/(tan·d) of
            /// it. With fov 60 and d = 10 this gives 1/(0.577·10) ≈ 0.173.
            /// </summary>
            public float GetScreenSizeOnePer(float distance)
            {
                return 1f / (tan * distance);
            }

            /// <summary>
            /// Same ratio as GetScreenSizeOnePer, scaled by the screen height in pixels.
            /// </summary>
            public float GetScreenSizeOnePX(float distance)
            {
                //notice Screen.width result may be opposite sometimes
                return Screen.height / (tan * distance);
            }
            /// <summary>
            /// Screen size must be read before UpdateFOV because fovh depends on the aspect.
            /// UpdateFOV also builds frustumPlanes. The fixed 60 degree horizontal values follow;
            /// for example at 16:9, fovh60 = 2·atan(0.577·1.778) ≈ 91.5°. The FOV60 planes are
            /// built last from those values.
            /// </summary>
            public Camera(View _view)
            {
                view = _view;

                fov = 60f;
                screenWidth = CanvasUtils_Scaler.ScreenWidth;
                screenHeight = CanvasUtils_Scaler.ScreenHeight;
                
                UpdateFOV();
                fovh60 = 2 * Mathf.Atan(tan60 * (screenWidth / screenHeight)) * Mathf.Rad2Deg;
                tanh60 = Mathf.Tan(0.5f * fovh60 * Mathf.Deg2Rad);

                UpdateFrustumPlanesFOV60();
            }

            /// <summary>
            /// Recomputes every angle-derived field from fov and the stored screen size, then
            /// rebuilds frustumPlanes. It runs on a fov change and on a resolution change.
            /// </summary>
            private void UpdateFOV()
            {
                tan = Mathf.Tan(0.5f * fov * Mathf.Deg2Rad);
                cos = Mathf.Cos(0.5f * fov * Mathf.Deg2Rad);

                // The horizontal half-tangent is the vertical half-tangent times width/height; at
                // fov 60 and 2:1 aspect that is 0.577·2 = 1.155, so fovh ≈ 98.2°.
                fovh = 2f * Mathf.Atan(Mathf.Tan(0.5f * fov * Mathf.Deg2Rad) * (screenWidth / screenHeight)) * Mathf.Rad2Deg;
                fov2 = fov / 2f;
                fov2h = fovh / 2f;
                tanh = Mathf.Tan(0.5f * fovh * Mathf.Deg2Rad);

                UpdateFrustumPlanes();
            }

            private void UpdateFrustumPlanes()
            {
                UpdateFrustumPlanes(ref frustumPlanes, ref frustumCornerVectors, centerPoint, tan, tanh);
            }

            /// <summary>
            /// Only the planes are kept; the corner directions for the 60 degree frustum go into a
            /// throwaway array.
            /// </summary>
            private void UpdateFrustumPlanesFOV60()
            {
                Vector3[] frustumCornerVectorsFOV60 = new Vector3[4];
                UpdateFrustumPlanes(ref frustumPlanesFOV60, ref frustumCornerVectorsFOV60, centerPoint, tan60, tanh60);
            }

            /// <summary>
            /// Builds four planes through the origin (distance 0) with inward normals, then derives
            /// the edge directions from cross products of neighbouring normals. It writes into the
            /// arrays passed in and does not allocate them.
            /// </summary>
            private static void UpdateFrustumPlanes
                (ref Plane[] frustumPlanes, ref Vector3[] frustumCornerVectors,
                 Vector2 centerPoint, float tan, float tanh)
            {
                // This branch gives the same planes as the general formula with a zero offset.
                if (centerPoint.x == 0f)
                {
                    frustumPlanes[0] = new Plane(new Vector3(1f, 0f, tanh).normalized, 0f);
                    frustumPlanes[1] = new Plane(new Vector3(-1f, 0f, tanh).normalized, 0f);
                }
                else
                {
                    // A horizontal offset narrows one side and widens the other. With cx = 0.5 and
                    // tanh = 1, the left bound becomes x > -0.5·z and the right bound x < 1.5·z,
                    // so the window is still 2·z wide but shifted.
                    frustumPlanes[0] = new Plane(new Vector3(1f, 0f, tanh - tanh * centerPoint.x).normalized, 0f);
                    frustumPlanes[1] = new Plane(new Vector3(-1f, 0f, tanh + tanh * centerPoint.x).normalized, 0f);
                }
                if (centerPoint.y == 0f)
                {
                    frustumPlanes[2] = new Plane(new Vector3(0f, 1f, tan).normalized, 0f);
                    frustumPlanes[3] = new Plane(new Vector3(0f, -1f, tan).normalized, 0f);
                }
                else
                {
                    frustumPlanes[2] = new Plane(new Vector3(0f, 1f, tan - tan * centerPoint.y).normalized, 0f);
                    frustumPlanes[3] = new Plane(new Vector3(0f, -1f, tan + tan * centerPoint.y).normalized, 0f);
                }

                // Crossing two neighbouring plane normals gives the line where those planes meet.
                // The sign on each line makes z positive; for example the left-top edge works out
                // to (-tanh, tan, 1) before scaling.
                frustumCornerVectors[0] = -Vector3.Cross(frustumPlanes[0].normal, frustumPlanes[3].normal);
                frustumCornerVectors[1] = Vector3.Cross(frustumPlanes[1].normal, frustumPlanes[3].normal);
                frustumCornerVectors[2] = -Vector3.Cross(frustumPlanes[1].normal, frustumPlanes[2].normal);
                frustumCornerVectors[3] = Vector3.Cross(frustumPlanes[0].normal, frustumPlanes[2].normal);
            }

            /// <summary>
            /// Only changed inputs trigger recomputation: a new fov runs UpdateFOV, and a new
            /// centre is stored before the planes are rebuilt so they use it.
            /// </summary>
            public void SetFOVAndCenterPoint(float _fov, Vector2 _centerPoint)
            {
                bool changedFOV = fov != _fov;
                bool changedCenterPoint = centerPoint != _centerPoint;

                if (changedFOV)
                {
                    fov = _fov;
                    UpdateFOV();
                }

                if (changedCenterPoint)
                {
                    centerPoint = _centerPoint;
                }

                if (changedFOV || changedCenterPoint)
                {
                    UpdateFrustumPlanes();
                }

                if (changedCenterPoint)
                {
                    UpdateFrustumPlanesFOV60();
                }

                UpdateFrustumPlanesFOV60();//always update fov60 planes (for case on min center point changed but not the center point)
            }

            /// <summary>
            /// Called from every UpdateView; it rebuilds the fov data only when the size reported
            /// by CanvasUtils_Scaler differs from the stored one.
            /// </summary>
            public void CheckUpdateResolution()
            {
                float curWidth = CanvasUtils_Scaler.ScreenWidth;
                float curHeight = CanvasUtils_Scaler.ScreenHeight;
                if (screenWidth != curWidth || screenHeight != curHeight)
                {
                    screenWidth = curWidth;
                    screenHeight = curHeight;
                    UpdateFOV();
                }
            }

            /// <summary>
            /// Takes a point in viewer space. The z guard rejects anything at or behind a sliver in
            /// front of the viewer before the four plane tests run.
            /// </summary>
            public bool CheckOnScreen(Vector3 point)
            {
                if(point.z <= 0.001f)//Pseudo Stars have z = 0
                {
                    return false;
                }

                return
                    frustumPlanes[0].GetSide(point) &&
                    frustumPlanes[1].GetSide(point) &&
                    frustumPlanes[2].GetSide(point) &&
                    frustumPlanes[3].GetSide(point);
            }

            /// <summary>
            /// With no z guard, the origin still counts as off screen, because GetSide needs a
            /// strictly positive signed distance and every plane passes through the origin.
            /// </summary>
            public bool CheckOnScreenIgnoreZ(Vector3 point)
            {
                return
                    frustumPlanes[0].GetSide(point) &&
                    frustumPlanes[1].GetSide(point) &&
                    frustumPlanes[2].GetSide(point) &&
                    frustumPlanes[3].GetSide(point);
            }           

            /// <summary>
            /// Same test against the fixed 60 degree planes with the current centre offset.
            /// </summary>
            public bool CheckOnScreenFOV60IgnoreZ(Vector3 point)
            {
                return
                    frustumPlanesFOV60[0].GetSide(point) &&
                    frustumPlanesFOV60[1].GetSide(point) &&
                    frustumPlanesFOV60[2].GetSide(point) &&
                    frustumPlanesFOV60[3].GetSide(point);
            }

            /// <summary>
            /// Sphere test: for each plane the centre is pushed inward by the radius, so the sphere
            /// passes a plane if any part of it is on the inner side. For example, centre (0,0,10)
            /// with radius 1 passes every plane.
            /// </summary>
            public bool CheckOnScreen(Vector3 center, float radius)
            {
                if(center.magnitude < radius)//viewpoint inside sphere
                {
                    return true;
                }

                // A sphere that lies wholly at z ≤ 0 fails here even if its plane tests would
                // pass.
                return
                    center.z + radius > 0 &&//viewpoint behind sphere
                    frustumPlanes[0].GetSide(center + frustumPlanes[0].normal * radius) &&
                    frustumPlanes[1].GetSide(center + frustumPlanes[1].normal * radius) &&
                    frustumPlanes[2].GetSide(center + frustumPlanes[2].normal * radius) &&
                    frustumPlanes[3].GetSide(center + frustumPlanes[3].normal * radius);
            }

            /// <summary>
            /// Sphere test identical to CheckOnScreen(center, radius) but against the 60 degree
            /// planes.
            /// </summary>
            public bool CheckOnScreenFOV60(Vector3 center, float radius)
            {
                if (center.magnitude < radius)//viewpoint inside sphere
                {
                    return true;
                }

                return
                    center.z + radius > 0 &&//viewpoint behind sphere
                    frustumPlanesFOV60[0].GetSide(center + frustumPlanesFOV60[0].normal * radius) &&
                    frustumPlanesFOV60[1].GetSide(center + frustumPlanesFOV60[1].normal * radius) &&
                    frustumPlanesFOV60[2].GetSide(center + frustumPlanesFOV60[2].normal * radius) &&
                    frustumPlanesFOV60[3].GetSide(center + frustumPlanesFOV60[3].normal * radius);
            }

            /// <summary>
            /// Estimates the visible fraction of a sphere. For each plane, the point of the sphere
            /// farthest outside it (centre minus normal times radius) is measured; if it is
            /// outside, the depth past the plane over the diameter is subtracted. A sphere centred
            /// on the left plane loses 1/2 and returns 0.5. The result is not clamped and can go
            /// below zero when the sphere overhangs several planes.
            /// </summary>
            public float PercentInsideScreen(Vector3 center, float radius)
            {
                if (!CheckOnScreen(center, radius))
                {
                    return 0;
                }

                float diameter = radius * 2;
                float p0 = frustumPlanes[0].GetSide(center - frustumPlanes[0].normal * radius) ? 0 :
                                    -frustumPlanes[0].GetDistanceToPoint(center - frustumPlanes[0].normal * radius) / diameter;

                float p1 = frustumPlanes[1].GetSide(center - frustumPlanes[1].normal * radius) ? 0 :
                                    -frustumPlanes[1].GetDistanceToPoint(center - frustumPlanes[1].normal * radius) / diameter;

                float p2 = frustumPlanes[2].GetSide(center - frustumPlanes[2].normal * radius) ? 0 :
                                    -frustumPlanes[2].GetDistanceToPoint(center - frustumPlanes[2].normal * radius) / diameter;

                float p3 = frustumPlanes[3].GetSide(center - frustumPlanes[3].normal * radius) ? 0 :
                                    -frustumPlanes[3].GetDistanceToPoint(center - frustumPlanes[3].normal * radius) / diameter;

                return 1f - p0 - p1 - p2 - p3;
            }

            /// <summary>
            /// Intersects each frustum edge ray with the plane at s = -plane.distance / dot(edge,
            /// normal); only hits with positive z count. The near result is the closest such hit,
            /// or a closer point on a segment joining two consecutive hits. The far result is the
            /// farthest hit. Returns false when no edge ray hits in front of the viewer.
            /// </summary>
            public bool FindNearFarFrustumPoints
                (Plane plane, out Vector3 nearPoint, out Vector3 farPoint, out float nearDist, out float farDist)
            {
                nearPoint = Vector3.zero;
                farPoint = Vector3.zero;
                nearDist = float.PositiveInfinity;
                farDist = 0f;
                // A plane through the viewer is seen edge-on and has no meaningful near or far
                // point.
                if (Mathf.Abs(plane.GetDistanceToPoint(Vector3.zero)) < 0.0001f)
                {
                    return false;
                }

                int numIntercept = 0;

                bool hasCornerLast = false;
                Vector3 cornerLast = Vector3.zero;
                
                for (int i = 0; i <= frustumCornerVectors.Length; i++)
                {
                    Vector3 cornerNear = Vector3.zero;
                    bool hasCornerNear = false;
                    if (i < frustumCornerVectors.Length)
                    {                        
                        float dot = Vector3.Dot(frustumCornerVectors[i], plane.normal);
                        if (dot != 0)
                        {
                            cornerNear = (-frustumCornerVectors[i] / dot) * plane.distance;
                            if (cornerNear.z > 0)//must have positive z distance
                            {
                                hasCornerNear = true;
                            }
                        }                        

                        if (hasCornerNear)
                        {
                            ++numIntercept;
                        }

                        // A missed corner counts as infinitely far, so farDist becomes infinite
                        // and farPoint is left at zero; nearDist is never set from a miss.
                        float cornerMag = hasCornerNear ? cornerNear.magnitude : float.PositiveInfinity;
                        if (farDist < cornerMag)
                        {
                            farDist = cornerMag;
                            farPoint = cornerNear;
                        }
                        if (nearDist > cornerMag)
                        {
                            nearDist = cornerMag;
                            nearPoint = cornerNear;
                        }
                    }

                    // Projects the origin onto the segment from the previous hit to this one. If
                    // the foot lies strictly inside, it can beat both ends. For example, hits at
                    // (-1,0,5) and (1,0,5) give the foot (0,0,5) at distance 5, versus √26 ≈ 5.10
                    // for either end.
                    if (i > 0 && hasCornerLast && hasCornerNear)
                    {
                        Vector3 dirFromLastToNear = (cornerNear - cornerLast).normalized;
                        float distFromLastToNear = Vector3.Dot(dirFromLastToNear, -cornerLast);
                        if (distFromLastToNear > 0 && distFromLastToNear < Vector3.Distance(cornerLast, cornerNear))
                        {
                            Vector3 cornerOnLine = cornerLast + dirFromLastToNear * distFromLastToNear;

                            if (nearDist > cornerOnLine.magnitude)
                            {
                                nearDist = cornerOnLine.magnitude;
                                nearPoint = cornerOnLine;
                            }
                        }
                    }
                    hasCornerLast = hasCornerNear;
                    cornerLast = cornerNear;
                }

                // Between one and three hits means part of the view runs along the plane toward
                // the horizon, so the far distance is unbounded.
                if (numIntercept > 0 && numIntercept < 4)
                {
                    farDist = float.PositiveInfinity;
                }

                // Keeps far ≥ near, for example when a single edge-segment point set near beyond
                // the only corner counted as far.
                if (farDist < nearDist)
                {
                    farDist = nearDist;
                }

                return numIntercept > 0;
            }

            /// <summary>
            /// Narrows the frustum near/far result to a disc of planeRadius around planeCenter on
            /// the plane. The near point is pulled onto the disc rim when outside, and rejected if
            /// it ends up behind the viewer or off screen. An unbounded or outside far point is
            /// replaced by a rim point on the +z side of the disc.
            /// </summary>
            public bool FindNearFar
                (Plane plane, Vector3 planeCenter, float planeRadius,
                 out Vector3 nearPoint, out Vector3 farPoint, out float nearDist, out float farDist)
            {
                if (!FindNearFarFrustumPoints(plane, out nearPoint, out farPoint, out nearDist, out farDist))
                {
                    return false;
                }

                Vector3 nearOffset = nearPoint - planeCenter;
                Vector3 farOffset = farPoint - planeCenter;

                //clamp near point with radius
                if (nearOffset.magnitude > planeRadius)
                {
                    nearPoint = planeCenter + planeRadius * nearOffset.normalized;
                    if(nearPoint.z <= 0)
                    {
                        return false;
                    }
                    if (!CheckOnScreen(nearPoint))
                    {
                        return false;
                    }
                }

                if (float.IsInfinity(farDist) || farOffset.magnitude > planeRadius)
                {
                    // Direction for the far rim point runs from the plane's point closest to the
                    // viewer toward the disc centre; when that closest point is the centre itself,
                    // nearPoint stands in so the direction is defined.
                    Vector3 closest = plane.ClosestPointOnPlane(Vector3.zero);
                    if(closest == planeCenter)
                    {
                        closest = nearPoint;
                    }
                    Vector3 offset = (planeCenter - closest).normalized;
                    // An offset with no z part would put the far point at the centre's depth, so
                    // the direction from nearPoint is used instead.
                    if(offset.z == 0)
                    {
                        offset = (planeCenter - nearPoint).normalized;
                    }
                    // Flipping to positive z makes the chosen rim point lie further from the
                    // viewer than the centre.
                    if(offset.z < 0)
                    {
                        offset *= -1f;
                    }
                    farPoint = planeCenter + offset * planeRadius;
                    farDist = farPoint.magnitude;

                    if (farPoint.z < 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            /// <summary>
            /// Returns the tangent of the sphere's angular radius, r / √(d² − r²), over tan(fov/2),
            /// which is the share of half the screen height it covers. With r = 1, d = 2 and fov
            /// 60: 0.577 / 0.577 = 1. At d = r this divides by zero, and for d &lt; r the square
            /// root is NaN.
            /// </summary>
            public float SphereScreenSizePer(float distance, float radius)
            {
                return SphereScreenSizePerTan(distance, radius, tan);
            }

            /// <summary>
            /// Scales the half-height fraction by the fov in degrees; the r = 1, d = 2, fov 60 case
            /// gives 60.
            /// </summary>
            public float SphereScreenSizeAngle(float distance, float radius)
            {
                return SphereScreenSizePerTan(distance, radius, tan) * fov;
            }

            /// <summary>
            /// Static form for any fov; exactly 60 reuses the cached tangent instead of calling
            /// Tan.
            /// </summary>
            public static float SphereScreenSizePer(float distance, float radius, float fov)
            {
                return SphereScreenSizePerTan(distance, radius, fov == 60f ? Camera.tan60 : Mathf.Tan(0.5f * fov * Mathf.Deg2Rad));
            }

            private static float SphereScreenSizePerTan (float distance, float radius, float tan)
            {
                //fixview true height percent
                return radius / Mathf.Sqrt(distance * distance - radius * radius) / tan;
            }

            /// <summary>
            /// Inverse of SphereScreenSizePer. screenSizePer·tan is the tangent of the angular
            /// radius, r over that is the tangent length, and √(r² + length²) is the centre
            /// distance. With r = 1, per = 1 and fov 60: length = 1.732, so distance = 2, matching
            /// the forward example.
            /// </summary>
            public float SphereDistance(float radius, float screenSizePer)
            {
                return SphereDistanceTan(radius, screenSizePer, tan);
            }

            /// <summary>
            /// Defaults ask for a tenth of half the screen height at 60 degrees; r = 1 then gives a
            /// length of 17.32 and a distance ≈ 17.35.
            /// </summary>
            public static float SphereDistance(float radius, float screenSizePer = 0.1f, float fov = 60f)
            {
                return SphereDistanceTan(radius, screenSizePer, fov == 60f ? Camera.tan60 : Mathf.Tan(0.5f * fov * Mathf.Deg2Rad));
            }

            private static float SphereDistanceTan(float radius, float screenSizePer, float tan)
            {
                float ls = screenSizePer * tan;
                float d = radius / ls;
                return Mathf.Sqrt(radius * radius + d * d);
            }

            /// <summary>
            /// Writes into the caller's MDist in the radius's own space, so the returned size needs
            /// no unit conversion.
            /// </summary>
            public static void SphereDistance(MDist radius, float screenSizePer, ref MDist distance, float fov)
            {
                distance.space = radius.space;
                distance.size = SphereDistance(radius.size, screenSizePer, fov);
            }

            /// <summary>
            /// For a sphere the viewer is outside, finds the point on its visible outline (the
            /// circle of tangency) in the direction of rayPoint. The tangent length is h = √(d² −
            /// r²). The outline lies in a plane at distance h²/d along the centre direction and has
            /// radius √(h² − (h²/d)²). For centre (0,0,5) and r = 3: h = 4, plane at 3.2, outline
            /// radius 2.4. A ray toward (1,0,5) then yields the edge (2.4,0,3.2), exactly 3 from
            /// the centre.
            /// </summary>
            public static bool SphereEdge(Vector3 spherePosition, float radius, Vector3 rayPoint, out Vector3 edgePoint)
            {
                //sourceIsOutside
                float dist = spherePosition.magnitude;
                Vector3 center = spherePosition.normalized;  
     
                float height = Mathf.Sqrt(dist * dist - radius * radius);
                float distPoint = height * height / dist;               
                Vector3 planeCenter = -center;
                // The plane normal points back toward the viewer; with distance distPoint the
                // plane holds the points whose component along the centre direction equals
                // distPoint.
                Plane plane = new Plane(planeCenter, distPoint);

                Ray ray = new Ray(Vector3.zero, rayPoint);
                if (plane.Raycast(ray, out float rayDist))
                {
                    Vector3 rayPointOnPlane = ray.GetPoint(rayDist);

                    Vector3 distPlaneCenter = center * distPoint;
                    float distEdge = Mathf.Sqrt(height * height - distPoint * distPoint);

                    edgePoint = distPlaneCenter + (rayPointOnPlane - distPlaneCenter).normalized * distEdge;
                    return true;
                }

                // The ray misses when it points away from the outline plane or runs parallel to
                // it.
                edgePoint = Vector3.zero;
                return false;
            }

            /// <summary>
            /// A unit-high quad facing the viewer at distance d covers 1/(2·tan·d) of the full
            /// screen height; at fov 60 and d = 1 that is ≈ 0.866.
            /// </summary>
            public float QuadScreenSizePer(float distance)
            {
                //1, screen size relevent to distance;
                return QuadScreenSizePerTan(distance, tan);
            }

            public static float QuadScreenSizePer(float distance, float fov)
            {
                //1, screen size relevent to distance;
                return QuadScreenSizePerTan(distance, fov == 60f ? Camera.tan60 : Mathf.Tan(0.5f * fov * Mathf.Deg2Rad));
            }

            private static float QuadScreenSizePerTan(float distance, float tan)
            {
                //fixview true height percent
                return 1f / (2f * tan * distance);
            }

            /// <summary>
            /// Inverse of QuadScreenSizePer: d = 1/(2·per·tan), so per 0.866 at fov 60 gives d = 1.
            /// </summary>
            public float QuadDistance(float screenSizePer)
            {
                return QuadDistanceTan(screenSizePer, tan);
            }

            public static float QuadDistance(float screenSizePer, float fov)
            {
                return QuadDistanceTan(screenSizePer, fov == 60f ? Camera.tan60 : Mathf.Tan(0.5f * fov * Mathf.Deg2Rad));
            }

            private static float QuadDistanceTan(float screenSizePer, float tan)
            {
                float ls = screenSizePer * tan;
                return 1f / (2f * ls);
            }
        }

        /// <summary>
        /// Created in InitView and null before it; every camera-model call from UpdateView and the
        /// SetCamera methods depends on that.
        /// </summary>
        private Camera _camera;
        public Camera camera { get { return _camera; } }

        /// <summary>
        /// Root of the hierarchy that holds the current focus; UpdateView recomputes it whenever
        /// the focus changes.
        /// </summary>
        private Element root;//root of focus element

        /// <summary>
        /// Built once in InitView from every element, including inactive ones; it is not rebuilt by
        /// UpdateView.
        /// </summary>
        [NonSerialized]
        public ElementsCategorized elementsAll;

        /// <summary>
        /// Elements attached in the last UpdateView, ordered nearest first with path lines placed
        /// among them. GetElements(false) hands out this same list.
        /// </summary>
        [NonSerialized]
        public List<Element> elements = new List<Element>();
        /// <summary>
        /// Scratch lists reused every frame to separate path lines from the other elements before
        /// sorting.
        /// </summary>
        List<Element> elementsWithoutPathLines = new List<Element>();
        List<Element> elementsPathLines = new List<Element>();

        /// <summary>
        /// Unity layer indices for LayerSpace0 to LayerSpace11, resolved in InitView; a group's
        /// position in this list picks its layer.
        /// </summary>
        List<int> layers = new List<int>();
        /// <summary>
        /// Filled by AttachToView each frame and cleared at the start of UpdateView.
        /// </summary>
        [NonSerialized]
        public List<Element> lightSources = new List<Element>();//elements contribute to global lum

        /// <summary>
        /// groups holds this frame's ViewGroups in creation order (nearest elements first).
        /// groupsSortedByDistance holds the same groups ordered by farDist. groupsPending holds
        /// deactivated groups kept for reuse by AddGroup.
        /// </summary>
        public List<ViewGroup> groups = new List<ViewGroup>();
        public List<ViewGroup> groupsSortedByDistance = new List<ViewGroup>();
        public Stack<ViewGroup> groupsPending = new Stack<ViewGroup>();

        /// <summary>
        /// The computed scales are rebuilt in every UpdateView from screen height and DPI, then
        /// multiplied by the user-facing scaleDPI factors below.
        /// </summary>
        [NonSerialized]
        public float textDPIScreenScale = 1f;

        [NonSerialized]
        public float textUIScale = 1f;

        [NonSerialized]
        public float lineDPIScreenScale = 1f;

        [NonSerialized]
        public float particleDPIScale = 1f;

        /// <summary>
        /// User multipliers: scaleDPIAll feeds hit size, text, lines and every collected canvas
        /// scaler; the other three each feed a single computed scale.
        /// </summary>
        public float scaleDPIAll = 1f;
        public float scaleDPIText = 1f;
        public float scaleDPILine = 1f;
        public float scaleDPIParticle = 1f;

        /// <summary>
        /// Canvas scalers found under the engine's special objects in InitView; each UpdateView
        /// pushes scaleDPIAll into them.
        /// </summary>
        List<CanvasUtils_Scaler> canvasScalers = new List<CanvasUtils_Scaler>();

        CompareViewDistance compareViewDistance = new CompareViewDistance();
        /// <summary>
        /// Sort order for elements, where a negative result puts e1 first. Higher zIndex wins
        /// first. Path lines follow their bodies. Planes compare by their nearest disc point, or by
        /// side when they overlap another element. Large spheroid bodies decide via IsPointNearer.
        /// Otherwise viewNear decides, nearer first. It returns 0 only for the same instance.
        /// </summary>
        class CompareViewDistance : IComparer<Element>
        {
            public int Compare(Element e1, Element e2)
            {
                if(e1 == e2)
                {
                    return 0;
                }

                if(e1.zIndex != e2.zIndex)
                {
                    return e1.zIndex > e2.zIndex ? -1 : 1;
                }

                int space;
                
                PathLine pathLine1 = null;
                PathLine pathLine2 = null;
                if (e1 is PathLine)
                {
                    pathLine1 = e1 as PathLine;
                }
                if (e2 is PathLine)
                {
                    pathLine2 = e2 as PathLine;
                }
                // When both are path lines, their bodies are compared. A path line against its own
                // body goes right after it. A path line against any other element takes its body's
                // place, with the sign flipped when the path line is e2.
                if (pathLine1 != null || pathLine2 != null)//one of them is pathline
                {
                    if (pathLine1 != null && pathLine2 != null)//both is pathline
                    {
                        return Compare(pathLine1.pathBody, pathLine2.pathBody);
                    }
                    else
                    {
                        PathLine _pathLine = pathLine1 != null ? pathLine1 : pathLine2;
                        Element _element = _pathLine == e1 ? e2 : e1;

                        if (_pathLine.pathBody == _element)//pathline related to the element
                        {
                            return _pathLine == e1 ? 1 : -1;//pathline end (near), after the element
                        }
                        else
                        {
                            return Compare(_pathLine.pathBody, _element) * (_pathLine == e1 ? 1 : -1);
                        }
                    }
                }

                // When both are planes, each side takes the point on its disc closest to the
                // viewer: the plane's closest point to the origin, pulled back onto the radius
                // around the disc centre if it lies outside. Both points are converted to the
                // higher of the two plane spaces and compared by squared length.
                bool isPlane1 = e1.shape == Element.Shape.Plane;
                bool isPlane2 = e2.shape == Element.Shape.Plane;
                if(isPlane1 || isPlane2)
                {
                    if(isPlane1 && isPlane2)
                    {
                        space = e1.viewPlaneSpace > e2.viewPlaneSpace ? e1.viewPlaneSpace : e2.viewPlaneSpace;
                        Vector3 center1 = - e1.viewPosition.GetVector(e1.viewPlaneSpace);
                        Vector3 center2 = - e2.viewPosition.GetVector(e2.viewPlaneSpace);
                        float radius1 = e1.radius.GetSize(e1.viewPlaneSpace);
                        float radius2 = e2.radius.GetSize(e2.viewPlaneSpace);
                        Vector3 closest1 = e1.viewPlane.ClosestPointOnPlane(Vector3.zero);
                        Vector3 closest2 = e2.viewPlane.ClosestPointOnPlane(Vector3.zero);
                        Vector3 closest1Offset = closest1 - center1;
                        Vector3 closest2Offset = closest2 - center2;

                        if (closest1Offset.sqrMagnitude > radius1 * radius1)
                        {
                            closest1 = center1 + closest1Offset.normalized * radius1;
                        }
                        if (closest2Offset.sqrMagnitude > radius2 * radius2)
                        {
                            closest2 = center2 + closest2Offset.normalized * radius2;
                        }

                        closest1 = MSpace.ConvertVector(closest1, e1.viewPlaneSpace, space);
                        closest2 = MSpace.ConvertVector(closest2, e2.viewPlaneSpace, space);

                        return closest1.sqrMagnitude < closest2.sqrMagnitude ? -1 : 1;
                    }
                    else if (e1.viewPosition != e2.viewPosition)
                    {
                        Element plane = isPlane1 ? e1 : e2;
                        Element other = isPlane1 ? e2 : e1;

                        space = Mathf.Max(plane.viewPosition.space, plane.radius.space, other.viewPosition.space, other.radius.space);

                        Vector3 planeCenter = plane.viewPosition.GetVector(space);
                        Vector3 otherCenter = other.viewPosition.GetVector(space);
                        float dist = (planeCenter - otherCenter).magnitude;
                        float planeRadius = plane.radius.GetSize(space);
                        float otherRadius = other.radius.GetSize(space);
                        
                        if (dist >= otherRadius - planeRadius && dist <= otherRadius + planeRadius)
                        {
                            // When the plane's reach is over 10000 times the other element's, the
                            // plane is put after it without the side test.
                            if(planeCenter.magnitude + planeRadius > (otherCenter.magnitude + otherRadius) * 10000f)
                            {
                                return plane == e1 ? 1 : -1;
                            }
                            // If the other element's negated view position is on the same side of
                            // the plane as the viewer, the plane goes after it; otherwise before.
                            // The final factor flips the sign when the plane is e2.
                            return (plane.viewPlane.GetSide(- otherCenter) == plane.viewPlane.GetSide(Vector3.zero) ? 1 : -1) * (plane == e1 ? 1 : -1);//a negative to b or b negative to a
                        }
                    }                    
                }


                // Applies only when at least one body is a planet, dwarf, star or moon. With two
                // such bodies, the one with the larger radius acts as the spheroid. When
                // IsPointNearer returns true for the other element's position, that element is
                // ordered before the spheroid.
                if (e1.body != null && e2.body != null)
                {
                    bool handle1 = e1.body.type == Body.BodyType.Planet || e1.body.type == Body.BodyType.Dwarf ||
                                    e1.body.type == Body.BodyType.Star || e1.body.type == Body.BodyType.Moon;
                    bool handle2 = e2.body.type == Body.BodyType.Planet || e2.body.type == Body.BodyType.Dwarf ||
                                    e2.body.type == Body.BodyType.Star || e2.body.type == Body.BodyType.Moon;

                    if (handle1 || handle2)
                    {
                        Element elementSpheroid;
                        if(handle1 && handle2)
                        {
                            elementSpheroid = e1.radius > e2.radius ? e1 : e2;
                        }
                        else
                        {
                            elementSpheroid = handle1 ? e1 : e2;
                        }
                        Element elementPoint = elementSpheroid == e1 ? e2 : e1;

                        return (elementSpheroid.body.IsPointNearer(elementSpheroid.viewPosition, elementSpheroid.viewRotation, elementPoint.viewPosition) 
                                    ? 1 : -1) * (elementSpheroid == e1 ? 1 : -1);
                    }
                }

                // Fallback: compares viewNear sizes converted to the higher of the two spaces,
                // nearer first; equal sizes still return 1.
                space = e1.viewNear.space > e2.viewNear.space ? e1.viewNear.space : e2.viewNear.space;
                return e1.viewNear.GetSize(space) < e2.viewNear.GetSize(space) ? -1 : 1;
            }
        }

        /// <summary>
        /// Index of scene elements by kind. It is filled from GetElements(true) when constructed.
        /// AddElement and RemoveElement keep the lists and dictionaries in step for later additions
        /// and removals.
        /// </summary>
        public class ElementsCategorized
        {
            public Stars.StarsGroup starsGroup;
            public Galaxy milkyWay;
            public List<Element> elements = new List<Element>();
            public List<Body> bodies = new List<Body>();
            public List<Body> planets = new List<Body>();
            public List<Body> moons = new List<Body>();
            public List<Body> dwarfs = new List<Body>();
            public List<Body> comets = new List<Body>();
            public List<Body> spacecrafts = new List<Body>();
            public List<DSO> dso = new List<DSO>();
            public List<MessierObject> messier = new List<MessierObject>();
            /// <summary>
            /// Keyed by element id. Dictionary.Add throws on a repeated key, so a second body or
            /// DSO with an existing id makes AddElement throw after it has already appended to
            /// elements and the typed list.
            /// </summary>
            public Dictionary<string, Body> bodyIDDict = new Dictionary<string, Body>();
            /// <summary>
            /// Maps a parent body to its moons; a parent whose last moon is removed keeps an empty
            /// list.
            /// </summary>
            public Dictionary<Body, List<Body>> moonsDict = new Dictionary<Body, List<Body>>();
            public Dictionary<string, DSO> dsoIDDict = new Dictionary<string, DSO>();
            public List<DrariFen.Terrain> terrains = new List<DrariFen.Terrain>();
            /// <summary>
            /// Points at key 0 of starsGroup. It is set after every element has been scanned,
            /// because starsGroup is only known once the StarsGroup element has been seen.
            /// </summary>
            public Element.Target targetSun = new Element.Target();

            public ElementsCategorized(View view)
            {
                CreateFromView(view);
            }

            public void CreateFromView(View view)
            {
                foreach(Element element in view.GetElements(true))
                {
                    AddElement(element);
                }
                targetSun.SetElement(starsGroup, 0);
            }

            /// <summary>
            /// Recognizes key 0 of starsGroup whether the target names the element directly or
            /// names the group with a key; every other target type is false.
            /// </summary>
            public bool IsTargetSun(Element.Target target)
            {
                switch (target.GetTypeValue())
                {
                    case Element.Target.Type.Element:
                        Element element = target.GetElement();
                        return element.keyElementGroup == starsGroup && element.keyElementKey == 0;
                    case Element.Target.Type.Group:
                        return target.GetElementGroup() == starsGroup && target.GetElementGroupKey() == 0;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// Each element lands in one category, checked in order: body, then DSO, then Terrain,
            /// then StarsGroup. Stars stay in bodies only. A moon whose parent is not an Element
            /// target with a body is logged and left out of moons and moonsDict, though it stays in
            /// bodies and bodyIDDict. The first StarsGroup and the first non-Messier Galaxy with id
            /// "milkyWay" are kept.
            /// </summary>
            public void AddElement(Element element)
            {
                elements.Add(element);

                if(element.body != null)
                {
                    bodies.Add(element.body);
                    bodyIDDict.Add(element.id, element.body);

                    switch (element.body.type)
                    {
                        case Body.BodyType.Star:
                            break;
                        case Body.BodyType.Planet:
                            planets.Add(element.body);
                            break;
                        case Body.BodyType.Moon:
                            if (element.body.parentTarget.GetTypeValue() != Element.Target.Type.Element)
                            {
                                Debug.LogError("moon must have parent target of type element");
                                break;
                            }
                            Element parentElement = element.body.parentTarget.GetElement();
                            if (parentElement.body == null)
                            {
                                Debug.LogError("moon must have parent element type body");
                                break;
                            }
                            moons.Add(element.body);
                            if (!moonsDict.ContainsKey(parentElement.body))
                            {
                                moonsDict.Add(parentElement.body, new List<Body>());
                            }
                            moonsDict[parentElement.body].Add(element.body);
                            break;
                        case Body.BodyType.Dwarf:
                            dwarfs.Add(element.body);
                            break;
                        case Body.BodyType.Comet:
                            comets.Add(element.body);
                            break;
                        case Body.BodyType.Spacecraft:
                            spacecrafts.Add(element.body);
                            break;
                    }
                }
                else if (element.dso != null)
                {
                    dso.Add(element.dso);
                    dsoIDDict.Add(element.id, element.dso);

                    if(element.dso.messier != null)
                    {
                        messier.Add(element.dso.messier);
                    }
                    else if(milkyWay == null && element is Galaxy && element.id == "milkyWay")
                    {
                        milkyWay = element as Galaxy;
                    }
                }
                else if(element is Terrain)
                {
                    terrains.Add(element as Terrain);
                }
                else if (starsGroup == null && element is Stars.StarsGroup)
                {
                    starsGroup = element as Stars.StarsGroup;
                }
            }

            /// <summary>
            /// Mirrors AddElement for the typed lists and dictionaries, checking presence before
            /// each removal; elements itself is left unchanged. A non-Messier DSO with id
            /// "milkyWay" clears milkyWay whatever type it is.
            /// </summary>
            public void RemoveElement(Element element)
            {
                if (element.body != null)
                {
                    if (bodies.Contains(element.body))
                    {
                        bodies.Remove(element.body);
                    }
                    if (bodyIDDict.ContainsKey(element.id))
                    {
                        bodyIDDict.Remove(element.id);
                    }

                    switch (element.body.type)
                    {
                        case Body.BodyType.Star:
                            break;
                        case Body.BodyType.Planet:
                            if (planets.Contains(element.body))
                            {
                                planets.Remove(element.body);
                            }
                            break;
                        case Body.BodyType.Moon:
                            if (element.body.parentTarget.GetTypeValue() != Element.Target.Type.Element)
                            {
                                Debug.LogError("moon must have parent target of type element");
                                break;
                            }
                            Element parentElement = element.body.parentTarget.GetElement();
                            if (parentElement.body == null)
                            {
                                Debug.LogError("moon must have parent element type body");
                                break;
                            }
                            if (moons.Contains(element.body))
                            {
                                moons.Remove(element.body);
                            }
                            if (moonsDict.ContainsKey(parentElement.body))
                            {
                                moonsDict[parentElement.body].Remove(element.body);
                            }
                            break;
                        case Body.BodyType.Dwarf:
                            if (dwarfs.Contains(element.body))
                            {
                                dwarfs.Remove(element.body);
                            }
                            break;
                        case Body.BodyType.Comet:
                            if (comets.Contains(element.body))
                            {
                                comets.Remove(element.body);
                            }
                            break;
                        case Body.BodyType.Spacecraft:
                            if (spacecrafts.Contains(element.body))
                            {
                                spacecrafts.Remove(element.body);
                            }
                            break;
                    }
                }
                else if (element.dso != null)
                {
                    if (dso.Contains(element.dso))
                    {
                        dso.Remove(element.dso);
                    }
                    if (dsoIDDict.ContainsKey(element.id))
                    {
                        dsoIDDict.Remove(element.id);
                    }

                    if (element.dso.messier != null && messier.Contains(element.dso.messier))
                    {
                        messier.Remove(element.dso.messier);
                    }
                    else if(element.id == "milkyWay")
                    {
                        milkyWay = null;
                    }
                }
                else if (element is Terrain)
                {
                    Terrain terrain = element as Terrain;
                    if(terrains.Contains(terrain))
                    {
                        terrains.Remove(terrain);
                    }
                }
                else if (starsGroup != null && starsGroup.elementGroup == element)
                {
                    starsGroup = null;
                }
            }
        }

        /// <summary>
        /// Serializable viewpoint description: the focus element target, the view position and
        /// rotation relative to that focus, a flag for following the focus's own rotation, and
        /// extra child elements attached alongside the focus.
        /// </summary>
        [Serializable]
        public class Target
        {
            [SerializeField]
            private Element.Target _focus = new Element.Target();
            [SerializeField]
            private MSpace _position = new MSpace();

            public Element.Target focus { get { return _focus; } }
            public MSpace position { get { return _position; } }
            public Quaternion rotation = Quaternion.identity;

            public bool includeFocusRotation;

            public List<Element> childs = new List<Element>();

            /// <summary>
            /// Copies values into this target's own focus and position objects rather than sharing
            /// the source's. Children are replaced only when asked, and the same element references
            /// are copied into the cleared list.
            /// </summary>
            public void CopyFrom(Target from, bool includeChilds = false)
            {
                _focus.CopyFrom(from._focus);
                _position.CopyFrom(from._position);
                rotation = from.rotation;
                includeFocusRotation = from.includeFocusRotation;
                if (includeChilds)
                {
                    childs.Clear();
                    for (int i = 0; i < from.childs.Count; i++)
                    {
                        childs.Add(from.childs[i]);
                    }
                }
            }

            /// <summary>
            /// The child check is one-way and by id: each child here must have a same-id child in
            /// `to`, order is ignored, and extra children in `to` go unnoticed. Rotation uses
            /// Unity's approximate quaternion equality.
            /// </summary>
            public bool Equals(Target to, bool includeChilds = false)
            {
                bool equalChilds = true;
                if (includeChilds)
                {
                    foreach (Element child0 in childs)
                    {
                        bool foundSame = false;
                        foreach (Element child1 in to.childs)
                        {
                            if (child0.id == child1.id)
                            {
                                foundSame = true;
                                break;
                            }
                        }
                        if (!foundSame)
                        {
                            equalChilds = false;
                            break;
                        }
                    }
                }
                return equalChilds && focus == to.focus && position == to.position && rotation == to.rotation && includeFocusRotation == to.includeFocusRotation;
            }

            /// <summary>
            /// Resets to an empty focus, cleared position, identity rotation, not following focus
            /// rotation, and no children.
            /// </summary>
            public void Clear()
            {
                _focus.ClearElement();
                _position.Clear();
                rotation = Quaternion.identity;
                includeFocusRotation = false;
                childs.Clear();
            }

            /// <summary>
            /// Faces from the view position toward the focus origin with world up.
            /// </summary>
            public void SetRotationTowardsCenter()
            {
                rotation = Quaternion.LookRotation(-position.vector.normalized, Vector3.up);
            }

            /// <summary>
            /// Converts both points to the space of whichever MSpace compares larger, so the
            /// difference vector uses one unit.
            /// </summary>
            public void SetRotationTowardsCenter(MSpace center, Vector3 up)
            {
                int space = center > position ? center.space : position.space;
                rotation = Quaternion.LookRotation(
                    (center.GetVector(space) - position.GetVector(space)).normalized, up);
            }

            /// <summary>
            /// Gets the target's position and rotation relative to the focus at jd, with NaN passed
            /// through when no date is given. When the view follows the focus rotation, that
            /// rotation is undone first. Both are then rotated by the inverse view rotation, and
            /// view.position is folded in through AddVectorRotated with the same inverse rotation.
            /// Results go into the caller's MSpace and Quaternion.
            /// </summary>
            public static void FindElementViewPositonAndRotation(View.Target view, Element.Target target,
                                                                ref MSpace viewPosition, ref Quaternion viewRotation, double jd = double.NaN)
            {
                view.focus.FindRelativePositionAndRotation(target, ref viewPosition, ref viewRotation, jd);

                if (view.includeFocusRotation)
                {
                    Quaternion viewFocusRotation = view.focus.GetRotation(jd);
                    viewPosition.vector = Quaternion.Inverse(viewFocusRotation) * viewPosition.vector;
                    viewRotation = Quaternion.Inverse(viewFocusRotation) * viewRotation;
                }

                viewPosition.vector = Quaternion.Inverse(view.rotation) * viewPosition.vector;
                viewPosition.AddVectorRotated(view.position, Quaternion.Inverse(view.rotation));
                viewRotation = Quaternion.Inverse(view.rotation) * viewRotation;
            }

            /// <summary>
            /// Static scratch shared by every Target. The out-parameter overload copies from it
            /// right after filling it, so its contents mean something only until the next call.
            /// </summary>
            static MSpace tempPosition = new MSpace();

            /// <summary>
            /// Returns the same result as the MSpace overload but split into a plain vector and its
            /// space index.
            /// </summary>
            public static void FindElementViewPositonAndRotation(View.Target view, Element.Target element,
                                                                out Vector3 viewPositionVector, out int viewPositionSpace, out Quaternion viewRotation, double jd = double.NaN)
            {
                viewRotation = Quaternion.identity;
                FindElementViewPositonAndRotation(view, element, ref tempPosition, ref viewRotation, jd);

                viewPositionVector = tempPosition.vector;
                viewPositionSpace = tempPosition.space;
            }

            /// <summary>
            /// Static scratch for ReFocus and for the overloads that ask for only one of position
            /// or rotation; the unrequested half is written here and ignored.
            /// </summary>
            static MSpace viewPosition = new MSpace();
            static Quaternion viewRotation = Quaternion.identity;

            /// <summary>
            /// Switches the focus without moving the visible viewpoint. It first measures the new
            /// focus in the current view frame, then makes it the focus, resets rotation and
            /// position, and solves the rotation as inverse(viewRotation · inverse(focusRotation)).
            /// Following the focus rotation prepends its inverse. The old relative position is
            /// re-added with that rotation. It returns early when the focus is already the same,
            /// counting a created group child.
            /// </summary>
            public static void ReFocus(View.Target view, Element.Target focus, double jd = double.NaN)
            {
                if(view.focus.EqualsCountingWithCreatedGroupChild(focus))
                {
                    return;
                }

                FindElementViewPositonAndRotation(view, focus, ref viewPosition, ref viewRotation, jd);
                view.focus.CopyFrom(focus);
                view.rotation = Quaternion.identity;
                view.position.Clear();

                Quaternion rotation = focus.GetRotation(jd);

                view.rotation = Quaternion.Inverse(viewRotation * Quaternion.Inverse(rotation));
                if (view.includeFocusRotation)
                {
                    //apply focus rotation
                    view.rotation = Quaternion.Inverse(rotation) * view.rotation;
                }
                // Rebuilds the quaternion from its own Euler angles, giving a unit quaternion with
                // the same orientation.
                view.rotation.eulerAngles = view.rotation.eulerAngles;
                view.position.AddVectorRotated(viewPosition, view.rotation);
            }

            /// <summary>
            /// Instance form; jd is left at NaN.
            /// </summary>
            public void ReFocus(Element.Target focus)
            {
                ReFocus(this, focus);
            }

            public void FindElementViewPositonAndRotation(Element.Target element,
                                                            ref MSpace viewPosition, ref Quaternion viewRotation, double jd = double.NaN)
            {
                FindElementViewPositonAndRotation(this, element, ref viewPosition, ref viewRotation, jd);
            }

            public void FindElementViewPositonAndRotation(Element.Target element,
                                                            ref MSpace viewPosition, double jd = double.NaN)
            {
                FindElementViewPositonAndRotation(this, element, ref viewPosition, ref viewRotation, jd);
            }

            public void FindElementViewPositonAndRotation(Element.Target element,
                                                            ref Quaternion viewRotation, double jd = double.NaN)
            {
                FindElementViewPositonAndRotation(this, element, ref viewPosition, ref viewRotation, jd);
            }


            /// <summary>
            /// Constellation targets resolve to the apparent centre of the constellation's stars
            /// instead of an element position; anything else uses the normal element path.
            /// </summary>
            public void FindElementViewPositonAndRotation(Element.TargetIncludingConstellation element,
                                                            ref MSpace viewPosition, double jd = double.NaN)
            {
                if (element.IsConstellation())
                {
                    FindViewPositionOfConstellation(element.GetConstellationStarsGroup(), element.GetConstellationID(), ref viewPosition, jd);
                    return;
                }

                FindElementViewPositonAndRotation(this, element, ref viewPosition, ref viewRotation, jd);
            }

            /// <summary>
            /// Finds the stars group's position and rotation in view space, then lets the
            /// constellation turn that into its apparent centre. Both results land in the caller's
            /// viewPosition.
            /// </summary>
            public void FindViewPositionOfConstellation(Stars.StarsGroup starsGroup, int constellationID,
                                                                        ref MSpace viewPosition, double jd = double.NaN)
            {
                //get constellation view center
                if (starsGroup == null || constellationID == -1)
                {
                    Debug.LogError("cannot find constellation");
                }

                Quaternion tempViewRotation = Quaternion.identity;

                this.FindElementViewPositonAndRotation(starsGroup.selfTarget, ref viewPosition, ref tempViewRotation, jd);

                starsGroup.constellations.data.constellations[constellationID].ConvertViewPositionStarsToConstellationApparentCenter(ref viewPosition, tempViewRotation);
            }

            /// <summary>
            /// Distance from the focus's surface. It starts as the plain distance to the focus,
            /// position.size in position.space. When the focus is an element with a body, the
            /// body's CalculateViewDistanceFromRadius supplies the value and space instead.
            /// </summary>
            public void GetDistFromFocusSufrace(out float size, out int space)
            {
                size = position.size;
                space = position.space;
                if (focus.GetTypeValue() == Element.Target.Type.Element)
                {
                    Element element = focus.GetElement();
                    if (element.body != null)
                    {
                        element.body.CalculateViewDistanceFromRadius(this, out size, out space);
                    }
                }
            }

            /// <summary>
            /// Same rule as the out overload, but the answer is converted into the requested space.
            /// </summary>
            public float GetDistFromFocusSufrace(int space)
            {
                if (focus.GetTypeValue() == Element.Target.Type.Element)
                {
                    Element element = focus.GetElement();
                    if (element.body != null)
                    {
                        element.body.CalculateViewDistanceFromRadius(this, out float _size, out int _space);
                        return Metrics.ConvertSize(_size, _space, space);
                    }
                }

                return position.GetSize(space);
            }

            /// <summary>
            /// Uses GetElementOrCreatedGroupKeyElement, so a group focus with a key element also
            /// counts. Returns false, leaving the plain focus distance in dist, when no body is
            /// found.
            /// </summary>
            public bool GetDistFromFocusSufrace(ref MDist dist)
            {
                dist.size = position.size;
                dist.space = position.space;
                Element element = focus.GetElementOrCreatedGroupKeyElement();
                if (element == null || element.body == null)
                {
                    return false;
                }
                
                element.body.CalculateViewDistanceFromRadius(this, out float _size, out int _space);
                dist.size = _size;
                dist.space = _space;
                return true;
            }

            /// <summary>
            /// Inverse of GetDistFromFocusSufrace: stores the surface distance, then adds the
            /// body's view radius converted into the same space. If that radius comes back as 1 in
            /// the same space, setting 2 leaves position.size at 3.
            /// </summary>
            public void SetDistFromFocusSufrace(float size, int space)
            {
                position.size = size;
                position.space = space;
                if (focus.GetTypeValue() == Element.Target.Type.Element)
                {
                    Element element = focus.GetElement();
                    if (element.body != null)
                    {
                        element.body.CalculateViewRadiusFromViewTarget(this, out float _size, out int _space);
                        position.size += Metrics.ConvertSize(_size, _space, position.space);
                    }
                }
            }

            /// <summary>
            /// Surface distance in the log scale used by Metrics; SetLogDistFromFocusSufrace
            /// converts back and applies it.
            /// </summary>
            public float GetLogDistFromFocusSufrace()
            {
                GetDistFromFocusSufrace(out float size, out int space);                
                return Metrics.GetLogSize(size, space);
            }
            
            public void SetLogDistFromFocusSufrace(float logDist)
            {                
                Metrics.SetLogSize(logDist, out float size, out int space);
                SetDistFromFocusSufrace(size, space);
            }

            /// <summary>
            /// Looser than Equals: a null target gives false, children are ignored, and rotations
            /// match within 0.1 degrees.
            /// </summary>
            public bool CompareSame(Target compare)
            {
                if(compare == null)
                {
                    return false;
                }
                return 
                    focus == compare.focus && 
                    position == compare.position && 
                    Quaternion.Angle(rotation, compare.rotation) <= 0.1f && 
                    includeFocusRotation == compare.includeFocusRotation;
            }

            public override string ToString()
            {
                return "ViewTarget_Focus[" + focus.ToString() + "]_Position[" + _position.ToString() + "]_Rotation[" + rotation.eulerAngles + "]";
            }

            /// <summary>
            /// Format is focus, position, Euler x|y|z and a 1/0 follow flag, joined by "||".
            /// </summary>
            public string SerializeString()
            {
                string rotSerial = rotation.eulerAngles.x + "|" + rotation.eulerAngles.y + "|" + rotation.eulerAngles.z;
                return focus.SerializeString() + "||" + position.SerializeString() + "||" + rotSerial + "||" + (includeFocusRotation ? "1" : "0");
            }

            /// <summary>
            /// Needs exactly four "||" parts; otherwise it logs and leaves the target unchanged.
            /// Focus and position are applied before the rotation is parsed, so a bad rotation logs
            /// but leaves those two updated. A rotation part with fewer than three "|" pieces
            /// throws on indexing.
            /// </summary>
            public void DeserializeString(string from, View view)
            {
                if (string.IsNullOrEmpty(from))
                {
                    Debug.LogError("ViewTarget Deserialization Error");
                    return;
                }
                string[] names = from.Split(new string[] { "||" }, System.StringSplitOptions.None);
                if (names.Length != 4)
                {
                    Debug.LogError("ViewTarget Deserialization Error : original string[" + from + "] parsed count[" + names.Length + "]");
                    return;
                }
                focus.DeserializeString(names[0], view);
                position.DeserializeString(names[1]);
                string[] rotRaw = names[2].Split('|');
                if (float.TryParse(rotRaw[0], out float x) &&
                    float.TryParse(rotRaw[1], out float y) &&
                    float.TryParse(rotRaw[2], out float z))
                {
                    rotation = Quaternion.Euler(x, y, z);
                }
                else
                {
                    Debug.LogError("ViewTarget DeserializeValue Error");
                }
                // Any value other than "1" means the focus rotation is not followed.
                includeFocusRotation = names[3] == "1" ? true : false;
            }
        }

        /// <summary>
        /// Copy of the focus as of the last root refresh; comparing against it spares recomputing
        /// root every frame.
        /// </summary>
        Element.Target focusLast = new Element.Target();
        
        /// <summary>
        /// Needs pointerEvents and a non-empty focus, otherwise it logs and returns before building
        /// anything. Root, the camera model and the element index come first, so later calls can
        /// use them. Body and terrain distance limits are refreshed after the camera takes the
        /// background camera's fov. Then layers and canvas scalers are collected and addons
        /// initialized.
        /// </summary>
        public void InitView(Engine _engine)
        {
            engine = _engine;

            if (pointerEvents == null)
            {
                Debug.LogError("PointerEvents Missing!");
                return;
            }

            if (target.focus == null || target.focus.IsEmpty())
            {
                Debug.LogError("View Target Focus Element Missing!");
                return;
            }

            root = GetRootElement();
            
            _camera = new Camera(this);

            elementsAll = new ElementsCategorized(this);
            camera.SetFOVAndCenterPoint(backgroundCamera.fieldOfView, Vector2.zero);
            foreach (Body body in elementsAll.bodies)
            {
                body.UpdateViewDistanceMax();
            }
            foreach (Terrain terrain in elementsAll.terrains)
            {
                terrain.UpdateViewDistanceMax();
            }

            layers.Clear();
            // Twelve layers match AddGroup's camera depths of 11 down to 0; a missing name is
            // logged and stored as -1.
            for (int i = 0; i < 12; i++)
            {
                string layer = "LayerSpace" + i;
                int layerIndex = LayerMask.NameToLayer(layer);
                if (layerIndex == -1)
                {
                    Debug.LogError("Layer Name [" + layer + "] Missing! There Must be 12 Layers Named LayerSpaceX");
                }
                layers.Add(layerIndex);
            }

            if (engine.engineSpecials != null && engine.engineSpecials.Length > 0)
            {
                foreach (GameObject special in engine.engineSpecials)
                {
                    CanvasUtils_Scaler[] resizers = special.GetComponentsInChildren<CanvasUtils_Scaler>(true);
                    if (resizers != null && resizers.Length > 0)
                    {
                        foreach (CanvasUtils_Scaler resizer in resizers)
                        {
                            canvasScalers.Add(resizer);
                        }
                    }
                }
            }

            addons.Init();
        }

        /// <summary>
        /// First frame: runs the same update as every later frame.
        /// </summary>
        public void StartView()
        {
            UpdateView();
        }

        /// <summary>
        /// Per-frame pipeline. It syncs the projection, DPI scales and pointer events, then
        /// re-attaches visible elements from the focus and target children and sorts them near to
        /// far. It packs them into layered groups, finalizes element transforms and stats, sets
        /// active status, and passes lights between groups. Each onUpdateView hook fires between
        /// the matching phases.
        /// </summary>
        public void UpdateView()
        {
            // In VR the headset fixes the background camera's fov and the model copies it. On
            // screen the model's fov drives the camera, and a non-zero centre offset is written
            // into its matrix.
            if (XRSettings.enabled)//Cardboard VR Mode
            {
                backgroundCamera.ResetProjectionMatrix();
                camera.SetFOVAndCenterPoint(backgroundCamera.fieldOfView, Vector2.zero);
            }
            else//Screen Mode
            {
                backgroundCamera.ResetProjectionMatrix();
                backgroundCamera.fieldOfView = camera.fov;
                if (camera.centerPoint != Vector2.zero)
                {
                    ApplyCameraCenterPointProjectionMatrix(backgroundCamera, camera.centerPoint);
                }
            }            

            hitScreenPercent = CalculateHitScreenPercent() * scaleDPIAll;
            textDPIScreenScale = CalculateTextDPIScreenScale(textUIScale) * scaleDPIAll * scaleDPIText;
            lineDPIScreenScale = CalculateLineDPIScreenScale() * scaleDPIAll * scaleDPILine;
            particleDPIScale = CalculateParticleDPIScale() * scaleDPIParticle;

            foreach(CanvasUtils_Scaler scaler in canvasScalers)
            {
                scaler.manualScaleFromView = scaleDPIAll;
            }

            if (target.focus == null || target.focus.IsEmpty())
            {
                Debug.LogError("View Target Focus Element Missing!");
            }

            camera.CheckUpdateResolution();
            pointerEvents.UpdateEvents(this);
            
            onUpdateView_Start?.Invoke();

            if (target.focus.IsEmpty())
            {
                Debug.LogError("View Target Focus Is Empty!");
            }

            // Root is recomputed only when the focus differs from the copy taken at the last
            // refresh.
            if (focusLast != target.focus)
            {
                focusLast.CopyFrom(target.focus);
                root = GetRootElement();
            }

            // Returns last frame's groups to the pool before any new ones are taken.
            ClearGroups();

            elements.Clear();
            lightSources.Clear();

            onUpdateView_BeforeElementsAttach?.Invoke();

            // Before attaching, every element on the focus's parent chain and the pointer's focus
            // element get enableElement set to true.
            root.BeforeAttachToViewIncludingChilds(this);
            foreach (Element child in target.childs)
            {
                child.BeforeAttachToViewIncludingChilds(this);
            }

            Element.Target element;
            for (element = target.focus; element != null && !element.IsEmpty(); element = element.GetParent())
            {
                if (element.GetTypeValue() == Element.Target.Type.Element)
                {
                    element.GetElement().enableElement = true;
                }
            }
            element = pointerEvents.elementFocus;
            if (element != null && !element.IsEmpty())
            {
                Element elementFocus = element.GetElementOrCreatedGroupKeyElement();
                if (elementFocus != null)
                {
                    elementFocus.enableElement = true;
                }
            }

            // Attachment starts at the focus element, or at the focus group with its key; other
            // focus types attach nothing here.
            switch (target.focus.GetTypeValue())
            {
                case Element.Target.Type.Element:
                    target.focus.GetElement().AttachToView(ref elements, ref lightSources, this);
                    break;
                case Element.Target.Type.Group:
                    target.focus.GetElementGroup().AttachToView(ref elements, ref lightSources, this, target.focus.GetElementGroupKey());
                    break;
            }

            foreach (Element child in target.childs)
            {
                child.AttachAsViewChild(ref elements, ref lightSources, this);
            }

            if (elements.Count == 0)
            {
                Debug.LogError("No View Elements Visible!");
            }

            onUpdateView_AfterElementsAttach?.Invoke();

            // Path lines are taken out so the sort only compares non-path elements. Each body's
            // path line with a view is placed right after its body. Any other path line is
            // inserted with BinarySearch under the same comparer; a result of -3, for example,
            // means insert at index 2.
            elementsWithoutPathLines.Clear();
            elementsPathLines.Clear();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] is PathLine)
                {
                    elementsPathLines.Add(elements[i]);
                }
                else
                {
                    elementsWithoutPathLines.Add(elements[i]);
                }
            }
            elementsWithoutPathLines.Sort(compareViewDistance);
            elements.Clear();
            for (int i = 0; i < elementsWithoutPathLines.Count; i++)
            {
                elements.Add(elementsWithoutPathLines[i]);

                if (elementsWithoutPathLines[i].body != null && elementsWithoutPathLines[i].body.pathLine != null
                    && elementsWithoutPathLines[i].body.pathLine.view != null)
                {
                    elements.Add(elementsWithoutPathLines[i].body.pathLine);
                }
            }
            for (int i = 0; i < elementsPathLines.Count; i++)
            {
                if (!elements.Contains(elementsPathLines[i]))
                {
                    int index = elements.BinarySearch(elementsPathLines[i], compareViewDistance);
                    if (index < 0)
                    {
                        elements.Insert(~index, elementsPathLines[i]);
                    }
                }
            }

            // Consecutive elements share a group while zIndex is unchanged and the group accepts
            // them; otherwise the next layer opens a new group. Past 12 layers it logs and stops,
            // leaving the remaining elements ungrouped.
            int layerIndex = -1;
            ViewGroup curGroup = null;
            int latestZIndex = 0;
            for (int i = 0; i < elements.Count; i++)
            {
                if (i == 0 || elements[i].zIndex != latestZIndex || !curGroup.AddElement(elements[i]))
                {
                    latestZIndex = elements[i].zIndex;

                    ++layerIndex;
                    if (layerIndex == layers.Count)
                    {
                        Debug.LogError("Too Many Layers!");
                        break;
                    }

                    curGroup = AddGroup(layerIndex);
                    curGroup.AddElement(elements[i]);
                }
            }

            // For each group camera the offset is applied after FinalizeNearFar, so it is written
            // into the projection matrix last.
            foreach (ViewGroup group in groups)
            {
                group.camera.ResetProjectionMatrix();
                if (!XRSettings.enabled)
                {
                    group.camera.fieldOfView = camera.fov;
                }

                group.FinalizeNearFar();
                if (!XRSettings.enabled)
                {
                    if (camera.centerPoint != Vector2.zero)
                    {
                        ApplyCameraCenterPointProjectionMatrix(group.camera, camera.centerPoint);
                    }
                }
            }

            // Groups reordered by farDist, nearest first; the light passes below rely on this
            // order.
            groupsSortedByDistance.Clear();
            for (int i = 0; i < groups.Count; i++)
            {
                groupsSortedByDistance.Add(groups[i]);
            }
            groupsSortedByDistance.Sort(CompareGroupsByDistance);

            onUpdateView_GroupsReady?.Invoke();

            // Non-child elements finalize their views before pointer hits are resolved and their
            // stats after. Target children run both steps only once every other element is
            // finished.
            foreach (Element el in elements)
            {
                if (!target.childs.Contains(el))
                {
                    el.FinalizeView();
                }
            }

            pointerEvents.FinalizeElementHits();

            foreach (Element el in elements)
            {
                if (!target.childs.Contains(el))
                {
                    el.FinalizeStats();
                }
            }

            foreach (Element el in elements)
            {
                if (target.childs.Contains(el))
                {
                    el.FinalizeView();
                }
            }

            foreach (Element el in elements)
            {
                if (target.childs.Contains(el))
                {
                    el.FinalizeStats();
                }
            }

            onUpdateView_AfterElementTransformsAndStats?.Invoke();

            root.FinalizeActiveStatusIncludingChilds();
            foreach (Element child in target.childs)
            {
                child.FinalizeActiveStatusIncludingChilds();
            }

            // Lights: each group initializes, then a far-to-near pass hands each group its farther
            // neighbour (none for the farthest). A near-to-far pass hands each its nearer
            // neighbour, and every group then finalizes.
            for (int i = 0; i < groupsSortedByDistance.Count; i++)
            {
                groupsSortedByDistance[i].InitLights();
            }
            for (int i = groupsSortedByDistance.Count - 1; i >= 0; i--)
            {
                groupsSortedByDistance[i].ProcessLightsFromFarToNear(i == groupsSortedByDistance.Count - 1 ? null : groupsSortedByDistance[i + 1]);
            }
            for (int i = 1; i < groupsSortedByDistance.Count; i++)
            {
                groupsSortedByDistance[i].ProcessLightsFromNearToFar(groupsSortedByDistance[i - 1]);
            }
            for (int i = 0; i < groupsSortedByDistance.Count; i++)
            {
                groupsSortedByDistance[i].FinalizeLights();
            }

            root.FinalizeLightsIncludingChilds();
            foreach (Element child in target.childs)
            {
                child.FinalizeLightsIncludingChilds();
            }

            onUpdateView_AfterLightsReady?.Invoke();
            onUpdateView_Finish?.Invoke();
        }

        /// <summary>
        /// Ascending by farDist; equal distances keep no particular order.
        /// </summary>
        private int CompareGroupsByDistance(ViewGroup group0, ViewGroup group1)
        {
            if (group0.farDist < group1.farDist)
            {
                return -1;
            }
            if (group0.farDist > group1.farDist)
            {
                return 1;
            }
            return 0;
        }

        public Element GetRootElement()
        {
            return target.focus.GetRootElement();
        }

        /// <summary>
        /// Without includeInactive it returns the live elements list itself, which the next
        /// UpdateView rewrites. With it, root and all its deep children are appended to the given
        /// list, which is not cleared first, or to a new one.
        /// </summary>
        public List<Element> GetElements(bool includeInactive = false, List<Element> list = null)
        {
            if (!includeInactive)
            {
                return elements;
            }

            Element root = GetRootElement();
            if (root == null)
            {
                root = GetRootElement();
            }
            if (list == null)
            {
                list = new List<Element>();
            }
            if (root != null)
            {
                list.Add(root);
                root.GetDeepChilds(ref list);
            }
            return list;
        }

        /// <summary>
        /// Layer key 0 gets camera depth 11, and since the first group holds the nearest elements,
        /// nearer groups render on top. A pooled group is reactivated and re-layered; otherwise a
        /// new GameObject is created under this view.
        /// </summary>
        private ViewGroup AddGroup(int layerKey)
        {
            int layer = layers[layerKey];
            int cameraDepth = 11 - layerKey;

            ViewGroup group = null;
            if (groupsPending.Count > 0)
            {
                group = groupsPending.Pop();
                group.gameObject.SetActive(true);
                group.SetLayerAndCameraDepth(layer, cameraDepth);
            }
            else
            {
                group = new GameObject().AddComponent<ViewGroup>();
                group.transform.SetParent(transform, false);
                group.Init(this, layer, cameraDepth);
            }
            group.name = "ViewGroup" + layerKey;

            groups.Add(group);
            return group;
        }

        /// <summary>
        /// Groups are pushed in reverse, so group 0 is pushed last and popped first; next frame
        /// each layer key tends to get its previous object back.
        /// </summary>
        public void ClearGroups()
        {
            for (int i = groups.Count - 1; i >= 0; i--)
            {
                ViewGroup group = groups[i];
                group.gameObject.SetActive(false);
                group.name = "ViewGroupPending";
                group.Clear();
                groupsPending.Push(group);
            }
            groups.Clear();
        }

        /// <summary>
        /// Bodies whose IsJDAllowed rejects the current date are ignored, and so are None targets.
        /// The orbit interaction is tried before the look interaction; if neither is active, only
        /// an error is logged.
        /// </summary>
        public void LookAt(Element.TargetIncludingConstellation elementTarget, bool keepLook, bool tween)
        {
            //skip invalid elements
            if(!elementTarget.IsConstellation())
            {
                if(elementTarget.GetTypeValue() == Element.Target.Type.Element)
                {
                    Element element = elementTarget.GetElement();
                    if(element.body != null)
                    {
                        if(!element.body.IsJDAllowed(engine.date.jd))
                        {
                            return;
                        }
                    }
                }
            }

            if (elementTarget.GetTypeValue() == Element.Target.Type.None)
            {
                return;
            }

            //interact orbit or interact look
            if (addons.interactOrbit.gameObject.activeSelf)
            {
                //true to goto split link view target and follow
                addons.interactOrbit.LookAt(elementTarget, keepLook, tween, true);
            }
            else if (addons.interactLook.gameObject.activeSelf)
            {
                addons.interactLook.LookAt(elementTarget, keepLook, tween);
            }
            else
            {
                Debug.LogError("cannot look at element target since no valid viewInteract addon is active");
            }
        }
        
        /// <summary>
        /// Selection is delegated to pointerEvents; the constellation-aware form accepts
        /// constellation targets as well.
        /// </summary>
        public void Select(Element.TargetIncludingConstellation elementTarget)
        {
            pointerEvents.SetSelElementIncludingConstellation(elementTarget);
        }
        
        public void Select(Element.Target elementTarget)
        {
            pointerEvents.SetSelElement(elementTarget);
        }

        public void SelectAndLookAt(Element.TargetIncludingConstellation elementTarget, bool keepLook = false, bool tween = true)
        {
            pointerEvents.SetSelElementIncludingConstellation(elementTarget);
            LookAt(elementTarget, keepLook, tween);
        }
        public void SelectAndLookAt(Element.Target elementTarget, bool keepLook = false, bool tween = true)
        {
            SelectAndLookAt(new Element.TargetIncludingConstellation(elementTarget), keepLook, tween);
        }
        
        /// <summary>
        /// Ignored in VR and when unchanged; otherwise the camera model and every group and
        /// background camera are updated together.
        /// </summary>
        public void SetCameraFOV(float fov)
        {
            if (XRSettings.enabled)
            {
                return;
            }

            if (camera.fov == fov)
            {
                return;
            }

            camera.SetFOVAndCenterPoint(fov, camera.centerPoint);
            ApplyAllCamerasProjectionMatrix();
        }

        /// <summary>
        /// Offset in viewport terms, zero meaning centred; ignored in VR and when unchanged.
        /// </summary>
        public void SetCameraCenterPoint(float viewportX = 0f, float viewportY = 0f)
        {
            if (XRSettings.enabled)
            {
                return;
            }

            if (camera.centerPoint.x == viewportX && camera.centerPoint.y == viewportY)
            {
                return;
            }

            camera.SetFOVAndCenterPoint(camera.fov, new Vector2(viewportX, viewportY));
            ApplyAllCamerasProjectionMatrix();
        }

        /// <summary>
        /// Brings the projection back to centre through the same path as SetCameraCenterPoint.
        /// </summary>
        public void ResetCameraCenterPoint()
        {
            if (XRSettings.enabled)
            {
                return;
            }

            if (camera.centerPoint.x == 0f && camera.centerPoint.y == 0f)
            {
                return;
            }
            camera.SetFOVAndCenterPoint(camera.fov, Vector2.zero);
            ApplyAllCamerasProjectionMatrix();
        }

        private void ApplyAllCamerasProjectionMatrix()
        {
            foreach (ViewGroup group in groups)
            {
                ApplyCameraProjectionMatrix(group.camera, camera.fov, camera.centerPoint);
            }
            ApplyCameraProjectionMatrix(backgroundCamera, camera.fov, camera.centerPoint);
        }

        /// <summary>
        /// Reset loses custom matrix data, so near and far are saved and restored around it, and
        /// the offset is applied last.
        /// </summary>
        private static void ApplyCameraProjectionMatrix(UnityEngine.Camera camera, float fov, Vector2 centerPoint)
        {
            float near = camera.nearClipPlane;
            float far = camera.farClipPlane;
            camera.ResetProjectionMatrix();
            camera.fieldOfView = fov;
            camera.nearClipPlane = near;
            camera.farClipPlane = far;
            ApplyCameraCenterPointProjectionMatrix(camera, centerPoint);
        }

        /// <summary>
        /// Writing the two skew terms shears the frustum, so the projection centre moves off the
        /// screen middle by an amount proportional to centerPoint.
        /// </summary>
        private static void ApplyCameraCenterPointProjectionMatrix(UnityEngine.Camera camera, Vector2 centerPoint)
        {
            Matrix4x4 matrix = camera.projectionMatrix;
            matrix[0, 2] = centerPoint.x;
            matrix[1, 2] = centerPoint.y;
            camera.projectionMatrix = matrix;
        }

        /// <summary>
        /// DPI is floored at 96. A 10 px target at 96 DPI is scaled by DPI and divided by the
        /// screen height. It is then averaged with itself weighted by the screen height in 500/96
        /// inch units. At 96 DPI and 1000 px: 0.01, weight 2.0, giving lerp(0.02, 0.01, 0.5) =
        /// 0.015.
        /// </summary>
        private static float CalculateHitScreenPercent()
        {
            float dpi = Mathf.Max(96f, Screen.dpi);
            float scaleX = Screen.height;
            float screenFrac = 10f * (dpi / 96f) / scaleX;
            float dW = Screen.height / dpi / (500f / 96f);
            screenFrac = Mathf.Lerp(screenFrac * dW, screenFrac, 0.5f);
            return screenFrac;
        }

        /// <summary>
        /// Base is 9/height scaled by DPI, blended a quarter of the way toward the physical-height
        /// weighting. At 96 DPI and 1000 px: 0.009 moves toward 0.018, giving 0.01125. It is then
        /// multiplied by textUIScale, and by 0.7 in VR.
        /// </summary>
        private static float CalculateTextDPIScreenScale(float textUIScale = 1f)
        {
            float dpi = Mathf.Max(96f, Screen.dpi);
            float scaleXDPI = 9f / Screen.height * (dpi / 96f);
            float dW = Screen.height / dpi / (500f / 96f);
            float scale = Mathf.Lerp(scaleXDPI, scaleXDPI * dW, 0.25f);
            scale *= textUIScale;
            if (XRSettings.enabled)//Cardboard VR Mode
            {
                scale *= 0.7f;
            }
            return scale;
        }

        /// <summary>
        /// Moves 30 percent from 1 toward DPI/96; at 192 DPI that is 1.3, and VR multiplies by 0.3.
        /// </summary>
        private static float CalculateLineDPIScreenScale()
        {
            float dpi = Mathf.Max(96f, Screen.dpi);
            float scaleXDPI = Mathf.Lerp(1f, dpi / 96f, 0.3f);
            if (XRSettings.enabled)//Cardboard VR Mode
            {
                scaleXDPI *= 0.3f;
            }
            return scaleXDPI;
        }

        /// <summary>
        /// 100/12 divided by the screen height in inches, then moved 30 percent from 1 toward that
        /// value. At 1000 px and 96 DPI, 8.33/10.42 ≈ 0.8 gives 0.94; VR multiplies by 0.65.
        /// </summary>
        private static float CalculateParticleDPIScale()
        {
            float dpi = Mathf.Max(96f, Screen.dpi);
            float scaleX = Screen.height / dpi;
            float screenFrac = 100f /12f /scaleX;
            screenFrac = Mathf.Lerp(1f, screenFrac, 0.3f);
            if (XRSettings.enabled)//Cardboard VR Mode
            {
                screenFrac *= 0.65f;
            }
            return screenFrac;
        }

        /// <summary>
        /// Checks only the elements attached in the last UpdateView; any external bundle not ready
        /// gives false, and an empty list gives true.
        /// </summary>
        public bool CheckElementBundlesReady()
        {
            foreach(Element element in elements)
            {
                if(element.externalBundles != null)
                {
                    foreach(SolarBundleExternal external in element.externalBundles)
                    {
                        if(!external.IsReady())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Initialized at the end of InitView; LookAt switches between its orbit and look
        /// interactions.
        /// </summary>
        public ViewAddonsList addons;
        /// <summary>
        /// Hooks fire in UpdateView in this order: start, before attach, after attach, groups
        /// ready, after transforms and stats, after lights, finish. An unset hook is skipped.
        /// </summary>
        public Action onUpdateView_Start;
        public Action onUpdateView_BeforeElementsAttach;
        public Action onUpdateView_AfterElementsAttach;
        public Action onUpdateView_GroupsReady;
        public Action onUpdateView_AfterElementTransformsAndStats;
        public Action onUpdateView_AfterLightsReady;
        public Action onUpdateView_Finish;
        /// <summary>
        /// Pointer hit size as a fraction of screen height, set by each UpdateView.
        /// </summary>
        [NonSerialized]
        public float hitScreenPercent;
    }
}
