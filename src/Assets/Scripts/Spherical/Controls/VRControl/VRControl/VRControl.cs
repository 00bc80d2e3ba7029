/*
 * Empty VR control class that inherits everything from VRControlBase.
 */
using DrariFen.VR.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace DrariFen.VR {
    public class VRVideoMaker : VRControlBase {
    }
}
