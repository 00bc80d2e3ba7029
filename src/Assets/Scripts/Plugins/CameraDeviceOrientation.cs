/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace DrariFen
{
public class CameraDeviceOrientation : MonoBehaviour
{
}
}
