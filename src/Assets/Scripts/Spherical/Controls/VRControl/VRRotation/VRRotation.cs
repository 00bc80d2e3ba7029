/*
 * Applies the XR head rotation to a view rotation passed by reference, once per Frame call.
 * Depending on rotationMode, it leaves the view alone, replaces it with the head rotation
 * (optionally yawed by a compass-offset average and by a stored default yaw), or adds only the
 * change in head rotation since the previous frame. While XR is disabled the view is untouched,
 * and the next XR frame starts from a zero change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

namespace DrariFen.VR {
    [RequireComponent(typeof(CameraDeviceOrientation))]
    public class VRRotation : MonoBehaviour {
        private bool resetRotation = true;
        public enum RotationMode {
            None,
            Override,
            OverrideWithCompass,
            Append,
        }
        public RotationMode rotationMode;
        Quaternion vrRotation;

        /// <summary>
        /// Running mean of the last CountMax (1000) angles, with the oldest sample dropped first.
        /// </summary>
        class AverageAngle {
            const int CountMax = 1000;
            public float angle;
            public bool IsCountMax() {
                return angles.Count >= CountMax;
            }
            List<float> angles = new List<float>();
            public void Frame(float _value) {
                if (angles.Count >= CountMax) {
                    angles.RemoveAt(0);
                }
                angles.Add(_value);

                UpdateAngle();
            }
            /// <summary>
            /// Shifts every stored sample by the same amount; an empty list is left alone because
            /// UpdateAngle reads angles[0].
            /// </summary>
            public void AppendAngle(float angle) {
                if (angles.Count == 0) { return; }
                for (int i = 0; i < angles.Count; i++) {
                    angles[i] += angle;
                }
                UpdateAngle();
            }
            void UpdateAngle() {
                // Incremental mean: each sample moves the estimate by its normalize180 difference
                // divided by the count so far, so the samples 10, 20 and 30 give 10, then 15, then
                // 20.
                angle = angles[0];
                for (int i = 1; i < angles.Count; i++) {
                    angle += Deg.normalize180(angles[i] - angle) / (i + 1);
                }
                angle = Deg.normalize180(angle);

            }

        }

        AverageAngle vrToCompassAngleAverage;
        float appendViewRotationYToVRRotation = 0;

        public System.Action onRecenter;

        bool initDone = false;
        private void Init() {
            if (initDone) { return; }
            initDone = true;

            vrToCompassAngleAverage = new AverageAngle();
        }
        public void Frame(ref Quaternion viewRotation) {
            Init();

            if (!XRSettings.enabled) {
                resetRotation = true;
                return;
            }
            if (rotationMode == RotationMode.OverrideWithCompass) {
                // In Oculus mode the rotationMode field itself is changed to Override, so the
                // compass mode does not come back on later frames.
                if (VREngine.IsVRModeOculus()) {
                    rotationMode = RotationMode.Override;
                }
            }

            Quaternion rotationPrev = vrRotation;
            vrRotation = InputTracking.GetLocalRotation(XRNode.Head);

            // After a reset, the previous rotation equals the current one, so Append adds no
            // rotation on the first frame.
            if (resetRotation) {
                resetRotation = false;
                rotationPrev = vrRotation;
            }

            switch (rotationMode) {
                case RotationMode.None:
                    break;
                case RotationMode.Override:
                case RotationMode.OverrideWithCompass:

                    viewRotation = vrRotation;

                    if (rotationMode == RotationMode.OverrideWithCompass) {
                        if (XRSettings.loadedDeviceName != "Oculus") {
                            viewRotation = Quaternion.AngleAxis(vrToCompassAngleAverage.angle, Vector3.up) * vrRotation;
                        }
                    }

                    if (appendViewRotationYToVRRotation != 0) {
                        viewRotation = Quaternion.AngleAxis(appendViewRotationYToVRRotation, Vector3.up) * viewRotation;
                    }
                    break;
                case RotationMode.Append:
                    // Append applies only the head's change since the last frame, so a view that
                    // was rotated by other input keeps that rotation.
                    Quaternion rotation = vrRotation * Quaternion.Inverse(rotationPrev);
                    viewRotation = rotation * viewRotation;
                    break;
            }
        }

        public void SetCurrentViewRotationYAsDefault(Quaternion viewRotation) {
            // Only the yaw is kept; the Override modes then turn the view by it about world up.
            appendViewRotationYToVRRotation = viewRotation.eulerAngles.y;
        }
        public void ClearDefaultViewRotationY() {
            appendViewRotationYToVRRotation = 0;
        }


    }
}
