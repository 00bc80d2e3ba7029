using UnityEngine;

/// <summary>
/// The older edition's camera control: here only its screen size helpers, which ScreenObject and the engine's test elements call.
/// They are the sizes of View.Camera (fov in degrees, sizes in percent of the screen height).
/// </summary>
public class CameraControl : MonoBehaviour
{
    public static float CameraSphereSizePer(float fov, float distance, float radius)
    {
        return DrariFen.View.Camera.SphereScreenSizePer(distance, radius, fov);
    }

    public static float CameraQuadSizePer(float fov, float distance)
    {
        return DrariFen.View.Camera.QuadScreenSizePer(distance, fov);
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
