/*
 * Binds ControlGeneric to VREngine and VRPreset, adding no members of its own.
 */
using DrariFen.VideoMaker;
using UnityEngine;

namespace DrariFen.VR {
    public class VRControlBase : ControlGeneric<VREngine, VRPreset> {
    }

}
