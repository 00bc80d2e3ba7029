/*
 * Opens and closes a UI panel by driving a bool tween and mapping its value to CanvasGroup alpha
 * and interactivity and to position and rotation offsets. Opening is manual through ManualOpen,
 * ManualClose and SwitchOpen, or automatic on enable depending on triggerType; OnEnable only sets
 * a pending flag, and the next Frame starts the open tween. Frame runs at most once per frame,
 * applies transforms only when the tween value changes, and plays the open sound on leaving 0 and
 * the close sound on leaving 1. Instant opens and closes clear the frame guard and call Frame so
 * the result shows at once.
 */
using UnityEngine;
using TMPro;
using com.kleberswf.lib.core;

namespace DrariFen.UI {
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(RectTransform))]
    public class UITweenOpener : MonoBehaviour {
        /// <summary>
        /// OnEnableOnce opens automatically on the first enable and then switches itself to Manual.
        /// </summary>
        public enum TriggerType {
            Manual = 0,
            OnEnable,
            OnEnableOnce,
        }
        public enum DeltaPositionType {
            Units = 0,
            Percent
        }

        public TriggerType triggerType = TriggerType.Manual;
        public BoolValueTween tween = new BoolValueTween(false);
        public bool enableDeltaPosition = true;
        public bool enableDeltaRotation = false;
        public bool autoUpdate = true;
        [HideInInspector]
        public Vector3 originalPosition = Vector3.zero;
        [HideInInspector]
        public DeltaPositionType deltaPositionType = DeltaPositionType.Units;
        [HideInInspector]
        public Vector3 deltaPosition = Vector3.zero;
        [HideInInspector]
        public Quaternion originalRotation = Quaternion.identity;
        [HideInInspector]
        public Quaternion deltaRotation = Quaternion.identity;
        [HideInInspector]
        public bool tweenOpacity = true;
        [HideInInspector]
        public int soundPriorityAdd = 0;
        [HideInInspector]
        public bool enableAudio = true;
        [HideInInspector]
        public bool enableAudioOpen = true;
        [HideInInspector]
        public bool enableAudioClose = true;

        /// <summary>
        /// Frame on which the object was last disabled; re-enabling in that same frame skips the
        /// reset to closed, so the tween continues from its current value.
        /// </summary>
        float disableFrame = -1;

        bool enablePending = false;
        /// <summary>
        /// Last tween value applied; values of 0 and 1 mark leaving the closed or open state, which
        /// triggers the sounds.
        /// </summary>
        float lastOpenedPercent = 0;

        void Awake() {
            UpdateTweenTransforms();
        }

        void OnEnable() {
            enablePending = true;
        }

        void OnDisable() {
            disableFrame = Time.frameCount;
            // The close sound plays on disable only when the panel was fully open.
            if (tween.v == 1) {
                PlayAudio(false);
            }
        }

        public void SwitchOpen(bool _tween) {
            if (!tween.vBool) {
                ManualOpen(_tween);
            } else {
                ManualClose(_tween);
            }
        }

        public void ManualClose(bool _tween) {
            if (_tween) {
                if (tween.vBool) {
                    tween.Play(false);
                }
            } else if (!tween.Finished() || tween.vBool) {
                tween.GotoAndStop(false);
                // Resetting the guard lets Frame run again even if it already ran this frame, so
                // the instant close is drawn at once.
                lastFrame = -1;
                Frame();
            }
        }

        public void ManualOpen(bool _tween) {
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
                if (!_tween) {
                    // Activating the object raised the pending flag in OnEnable; clearing it stops
                    // an OnEnable trigger from replaying the open animation from closed.
                    enablePending = false;
                }
            }

            if (_tween) {
                if (!tween.vBool) {
                    tween.Play(true);
                }
            } else if (!tween.Finished() || !tween.vBool) {
                tween.GotoAndStop(true);
                lastFrame = -1;
                Frame();
            }
        }

        void LateUpdate() {
            if (autoUpdate) {
                Frame();
            }
        }

        public bool Finished() {
            return tween.Finished();
        }

        public void Finish() {
            tween.Stop(true);
        }

        float lastFrame = -1;
        public void Frame() {
            if (lastFrame == Time.frameCount) {
                return;
            }
            lastFrame = Time.frameCount;
            if (enablePending) {
                enablePending = false;
                if (triggerType == TriggerType.OnEnable || triggerType == TriggerType.OnEnableOnce) {
                    // Same-frame disable and enable keeps the current value instead of snapping to
                    // closed before playing.
                    if (disableFrame != Time.frameCount) {
                        lastOpenedPercent = 0;
                        tween.GotoAndStop(false);
                    }
                    tween.Play(true);
                    if (triggerType == TriggerType.OnEnableOnce) {
                        triggerType = TriggerType.Manual;
                    }
                }
            }
            tween.Frame();
            if (lastOpenedPercent != tween.v) {
                UpdateTweenTransforms();

                // Checked against the previous value: opening from 0 plays the open sound on the
                // first changed frame, and closing from 1 plays the close sound.
                if (lastOpenedPercent == 0) {
                    PlayAudio(true);
                }
                if (lastOpenedPercent == 1) {
                    PlayAudio(false);
                }

                lastOpenedPercent = tween.v;
            }
        }

        void UpdateTweenTransforms() {
            var val = tween.v;
            var valLinear = tween.vLinear;
            var rt = GetComponent<RectTransform>();
            var cg = GetComponent<CanvasGroup>();
            if (tweenOpacity) {
                cg.alpha = valLinear;
            }
            // Interaction is allowed only when almost fully open, while raycast blocking follows
            // the tween's bool state.
            cg.interactable = val >= .99f;
            cg.blocksRaycasts = tween.vBool;
            if (enableDeltaRotation) {
                // Original rotation at v = 1 and deltaRotation at v = 0; unclamped, so tween
                // values outside 0..1 extrapolate.
                transform.localRotation = Quaternion.SlerpUnclamped(originalRotation, deltaRotation, 1f - val);
            }
            if (enableDeltaPosition) {
                switch (deltaPositionType) {
                    case DeltaPositionType.Units:
                        // Offset in units: deltaPosition (0, -100) at v = 0.25 moves the panel 75
                        // units down.
                        rt.anchoredPosition3D = originalPosition + (transform.localRotation * (deltaPosition * (1f - val)));
                        break;
                    case DeltaPositionType.Percent:
                        // Offset as fractions of the rect size: x = 0.5 on a 400-wide rect moves
                        // it 200 units at v = 0.
                        rt.anchoredPosition3D = originalPosition + ((transform.localRotation * new Vector3(deltaPosition.x * rt.rect.width, deltaPosition.y * rt.rect.height)) * (1f - val));
                        break;
                }
            }
        }

        /// <summary>
        /// enableAudio switches off both sounds; each sound also has its own switch, and
        /// soundPriorityAdd shifts the base priority.
        /// </summary>
        void PlayAudio(bool _open) {
            if (!enableAudio) {
                return;
            }
            if (_open) {
                if (enableAudioOpen) {
                    AudioManager.Instance.sfx.Play(AudioSFX.SoundType.WindowOpen, AudioSFX.SoundPriorityWindowOpen + soundPriorityAdd, this);
                }
            } else {
                if (enableAudioClose) {
                    AudioManager.Instance.sfx.Play(AudioSFX.SoundType.WindowClose, AudioSFX.SoundPriorityWindowClose + soundPriorityAdd, this);
                }
            }
        }
    }
}
