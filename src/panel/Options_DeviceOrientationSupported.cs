/*
 * Shows one of two objects, chosen once in Awake, depending on whether CameraDeviceOrientation
 * reports a default input type other than None.
 */
using UnityEngine;

public class Options_DeviceOrientationSupported : MonoBehaviour
{
    public GameObject showObjectIfSupported;
    public GameObject showObjectIfNotSupported;

    void Awake()
    {
        showObjectIfSupported.SetActive(CameraDeviceOrientation.inputDefault != CameraDeviceOrientation.InputType.None);
        showObjectIfNotSupported.SetActive(CameraDeviceOrientation.inputDefault == CameraDeviceOrientation.InputType.None);
    }
}
