using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The older edition's camera control: its cameras (one a space: UI, skybox, stars, solar system, planet system, body,
/// observer; the scene wires them), the raycasts from the screen into the UI and the 3D scene, and its screen size
/// helpers, which ScreenObject and the engine's test elements call too. Sizes are those of View.Camera
/// (fov in degrees, sizes in percent of the screen height, or in pixels of it).
/// </summary>
public class CameraControl : MonoBehaviour
{
    public Camera Camera_UI;
    public Camera Camera_Skybox;
    public Camera Camera_Stars;
    public Camera Camera_SolarSystem;
    public Camera Camera_PlanetSystem;
    public Camera Camera_Body;
    public Camera Camera_Observer;

    // the sky that the skybox camera draws behind all
    public void SetSkybox(Material material)
    {
        RenderSettings.skybox = material;
    }

    // the 3D cameras, back to front
    public List<Camera> CamerasBase
    {
        get
        {
            List<Camera> list = new List<Camera>();
            foreach (Camera c in new Camera[] { Camera_Skybox, Camera_Stars, Camera_SolarSystem, Camera_PlanetSystem, Camera_Body, Camera_Observer })
                if (c != null) list.Add(c);
            return list;
        }
    }

    // the 3D cameras that moved, turned or changed their view since the frame before
    public List<Camera> CamerasBaseUpdate
    {
        get
        {
            if (updateFrame != Time.frameCount)
            {
                updateFrame = Time.frameCount;
                camerasBaseUpdate.Clear();
                foreach (Camera c in CamerasBase)
                {
                    Matrix4x4 state = c.projectionMatrix * c.worldToCameraMatrix;
                    if (!cameraStates.TryGetValue(c, out Matrix4x4 last) || last != state)
                        camerasBaseUpdate.Add(c);
                    cameraStates[c] = state;
                }
            }
            return camerasBaseUpdate;
        }
    }
    private int updateFrame = -1;
    private readonly List<Camera> camerasBaseUpdate = new List<Camera>();
    private readonly Dictionary<Camera, Matrix4x4> cameraStates = new Dictionary<Camera, Matrix4x4>();

    // the 3D cameras that draw the object's layer
    public List<Camera> GetObjectCameras(GameObject obj)
    {
        List<Camera> list = new List<Camera>();
        foreach (Camera c in CamerasBase)
            if ((c.cullingMask & (1 << obj.layer)) != 0) list.Add(c);
        return list;
    }

    public Camera GetObjectCamera(GameObject obj)
    {
        List<Camera> list = GetObjectCameras(obj);
        return list.Count > 0 ? list[0] : null;
    }

    // the UI objects under a screen point, front first
    public List<RaycastResult> ScreenRaycastUI(Vector2 screenPosition)
    {
        List<RaycastResult> results = new List<RaycastResult>();
        if (EventSystem.current != null)
            EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = screenPosition }, results);
        return results;
    }

    // the nearest collider that the camera sees under a screen point, or null
    public Collider ScreenRaycast3D(Vector2 screenPosition, Camera camera)
    {
        if (camera == null) return null;
        RaycastHit hit;
        if (Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit, Mathf.Infinity, camera.cullingMask))
            return hit.collider;
        return null;
    }

    // the UI objects in front of the object on the screen
    public List<RaycastResult> ObjectOccludedByUI(Transform obj)
    {
        Camera camera = GetObjectCamera(obj.gameObject);
        if (camera == null) return new List<RaycastResult>();
        Vector3 p = camera.WorldToScreenPoint(obj.position);
        if (p.z < 0) return new List<RaycastResult>();
        return ScreenRaycastUI(p);
    }

    // the nearest collider of another object between the camera and the object, or null
    public Collider ObjectOccludedBy3D(Transform obj)
    {
        Camera camera = GetObjectCamera(obj.gameObject);
        if (camera == null) return null;
        Vector3 from = camera.transform.position;
        Vector3 to = obj.position - from;
        Collider nearest = null;
        float nearestDistance = Mathf.Infinity;
        foreach (RaycastHit hit in Physics.RaycastAll(from, to.normalized, to.magnitude, camera.cullingMask))
            if (!hit.collider.transform.IsChildOf(obj) && hit.distance < nearestDistance)
            {
                nearest = hit.collider;
                nearestDistance = hit.distance;
            }
        return nearest;
    }

    // tan of half the stars camera's field of view: half the screen height at distance 1
    public static class CameraTangentAngle
    {
        public static float Get()
        {
            Camera camera = Control.A != null && Control.A.camera != null ? Control.A.camera.Camera_Stars : null;
            float fov = camera != null ? camera.fieldOfView : 60f;
            return Mathf.Tan(0.5f * fov * Mathf.Deg2Rad);
        }
    }

    public static float CameraSphereSizePer(float fov, float distance, float radius)
    {
        return DrariFen.View.Camera.SphereScreenSizePer(distance, radius, fov);
    }

    public static float CameraSphereSizePer(Camera camera, float distance, float radius)
    {
        return CameraSphereSizePer(camera.fieldOfView, distance, radius);
    }

    public static float CameraSphereSizePX(float fov, float distance, float radius)
    {
        return CameraSphereSizePer(fov, distance, radius) * Screen.height;
    }

    public static float CameraSphereSizePX(Camera camera, float distance, float radius)
    {
        return CameraSphereSizePX(camera.fieldOfView, distance, radius);
    }

    public static float CameraQuadSizePer(float fov, float distance)
    {
        return DrariFen.View.Camera.QuadScreenSizePer(distance, fov);
    }

    public static float CameraQuadSizePer(Camera camera, float distance)
    {
        return CameraQuadSizePer(camera.fieldOfView, distance);
    }

    public static float CameraQuadSizePX(float fov, float distance)
    {
        return CameraQuadSizePer(fov, distance) * Screen.height;
    }

    public static float CameraQuadSizePX(Camera camera, float distance)
    {
        return CameraQuadSizePX(camera.fieldOfView, distance);
    }

    public static float CameraSphereDistance(float fov, float radius, float screenSizePer)
    {
        return DrariFen.View.Camera.SphereDistance(radius, screenSizePer, fov);
    }

    public static float CameraQuadDistance(float fov, float screenSizePer)
    {
        return DrariFen.View.Camera.QuadDistance(screenSizePer, fov);
    }
}
