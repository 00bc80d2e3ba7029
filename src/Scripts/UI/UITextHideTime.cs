/*
 * Shows a transient panel that fades and slides out. Show activates the panel, records the time
 * and drives the tween toward shown; every LateUpdate, Frame advances the tween and, when its
 * value changes, scales each text's alpha by its stored original alpha and offsets the panel by
 * deltaPosition scaled by 1 - v. When the value and its final target are both 0, the panel is
 * deactivated. With autoHide set, Hide(true) starts once hideOnTime seconds have passed since
 * Show.
 */
using UnityEngine;
using com.kleberswf.lib.core;
using TMPro;
using UnityEngine.Events;

namespace DrariFen.UI {
    public class UITextHideTime : MonoBehaviour {
        public BoolValueTween tween = new BoolValueTween(false);
        [HideInInspector]
        public Vector3 originalPosition = Vector3.zero;
        [HideInInspector]
        public Vector3 deltaPosition = Vector3.zero;
        public TextMeshProUGUI[] hideTexts;
        [HideInInspector]
        public float[] originalTextAlphas;

        [SerializeField]
        RectTransform hideTransform = null;

        float lastPercent = float.NaN;
        [System.NonSerialized]
        public float showTime = float.NaN;
        [System.NonSerialized]
        public bool autoHide = true;
        public float hideOnTime = 1.5f;

        /// <summary>
        /// Disabling snaps the tween to hidden with no animation.
        /// </summary>
        void OnDisable() {
            tween.GotoAndStop(false);
        }

        public void Show(bool _tween) {
            hideTransform.gameObject.SetActive(true);
            showTime = Time.time;
            if (_tween) {
                tween.Play(true);
            } else {
                tween.GotoAndStop(true);
            }
        }

        public void Hide(bool _tween) {
            if (_tween) {
                tween.Play(false);
            } else {
                tween.GotoAndStop(false);
            }
            // NaN stops the auto-hide timer, so the timeout fires only once per Show.
            showTime = float.NaN;
        }

        void LateUpdate() {
            Frame();
        }

        void Frame() {
            tween.Frame();
            if (lastPercent != tween.v) {
                for (int i = 0; i < hideTexts.Length; i++) {
                    var color = hideTexts[i].color;
                    color.a = originalTextAlphas[i] * tween.v;
                    hideTexts[i].color = color;
                }
                // Fully shown at v = 1 and offset by the whole deltaPosition at v = 0, rotated by
                // this object's local rotation; v = 0.5 applies half the offset.
                hideTransform.anchoredPosition3D = originalPosition + (transform.localRotation * (deltaPosition * (1f - tween.v)));

                lastPercent = tween.v;

                // Both values must be 0, so a show that has just started from 0 is not
                // deactivated.
                if (tween.v == 0 && tween.vFinal == 0) {
                    hideTransform.gameObject.SetActive(false);
                }
            }

            // Shown at 10 s with hideOnTime 1.5, the hide tween starts on the first frame after
            // 11.5 s.
            if (autoHide && !float.IsNaN(showTime) && Time.time > showTime + hideOnTime) {
                Hide(true);
            }
        }
    }
}
