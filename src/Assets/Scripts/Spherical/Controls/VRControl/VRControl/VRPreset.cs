/*
 * Serializable Preset that also stores a VRPoints.VRPointType.
 */
using UnityEngine;

using DrariFen.VideoMaker;

namespace DrariFen.VR {
    [System.Serializable]
    public class VRPreset : Preset {
        public VRPoints.VRPointType pointType;
    }
}
