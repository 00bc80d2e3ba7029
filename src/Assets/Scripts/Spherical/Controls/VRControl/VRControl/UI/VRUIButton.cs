/*
 * Drives UIButton hover, press, click and gaze-to-click from the pointer position instead of from
 * EventSystem events. The static fields are shared by every instance: the first instance whose
 * LateUpdate runs in a frame resolves which VRUIButton is under the pointer, and the others reuse
 * that result. Each instance then raises emulated enter, exit, down and up calls with null event
 * data, and the overrides below pass only those null calls on to the base class.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using DrariFen.UI;

namespace DrariFen.VR.UI {
    public class VRUIButton : UIButton {


        public static InteractType interactType = InteractType.Click;
        public static VRUIButton prevVRButton = null;
        public static VRUIButton currentVRButton = null;
        public static int currentVRButtonFrame = -1;
        public static float interactGazePercent = 0;
        public const float InteractGazeTimeTrigger = 1;

        public enum InteractType { Click, Gaze };

        bool pointerDown = false;
        protected override void LateUpdate() {
            bool pointerDownPrev = pointerDown;
            // In Oculus mode the mouse is ignored and pointerDown stays false.
            pointerDown = VREngine.IsVRModeOculus() ? false : Input.GetMouseButton(0);

            // True on both the press edge and the release edge.
            bool pointerDownReleased = (pointerDown != pointerDownPrev);

            if (currentVRButtonFrame != Time.frameCount) {
                currentVRButtonFrame = Time.frameCount;
                prevVRButton = currentVRButton;
                currentVRButton = CanvasUtils.GetPointerGameObject<VRUIButton>();
            }

            bool currentIsMe = (currentVRButton == this);
            bool downValue = down.v;
            // A press counts only if it starts over this button; while the button is held the
            // state is kept, and any release ends it.
            if (pointerDown) {
                if (pointerDownReleased) {
                    downValue = currentIsMe;
                }
            }
            else {
                downValue = false;
            }


            if (over.v != currentIsMe) {
                if (currentIsMe) {
                    OnPointerEnter(null);
                }
                else {
                    OnPointerExit(null);
                }
            }

            if (down.v != downValue) {
                if (downValue) {
                    OnPointerDown(null);
                }
                else {
                    OnPointerUp(null);
                }
            }
            if (interactType == InteractType.Gaze) {
                if (currentVRButton == this) {



                    // Gaze time restarts when the pointer has just arrived; with
                    // InteractGazeTimeTrigger at 1, about 50 frames of 0.02 s on the same button
                    // fire ClickTrigger.
                    if (prevVRButton != this) {
                        interactGazePercent = 0;
                    }
                    else {
                        interactGazePercent = Mathf.Clamp01(interactGazePercent + Time.deltaTime / InteractGazeTimeTrigger);
                    }

                    if (interactGazePercent >= 1) {
                        interactGazePercent = 0;
                        ClickTrigger();
                    }
                }
                else if (prevVRButton == this && currentVRButton == null) {
                    // Leaving to empty space resets the shared percent here; moving onto another
                    // button resets it in that button's own branch.
                    interactGazePercent = 0;
                }
            }
            else {
                interactGazePercent = 0;
            }


            base.LateUpdate();
        }


        float downTime = -1;

        public override void OnPointerEnter(PointerEventData eventData) {
            if (eventData == null) {
                base.OnPointerEnter(eventData);
            }
        }
        public override void OnPointerExit(PointerEventData eventData) {
            if (eventData == null) {
                base.OnPointerExit(eventData);
            }
        }

        public override void OnPointerDown(PointerEventData eventData) {
            if (eventData == null) {
                downTime = Time.time;
                base.OnPointerDown(eventData);
            }
        }
        public override void OnPointerUp(PointerEventData eventData) {
            if (eventData == null) {
                base.OnPointerUp(eventData);
                // An up within 0.5 s of the emulated down also counts as a click.
                if (Time.time < downTime + 0.5f) {
                    OnPointerClick(null);
                }
            }
        }
        public override void OnPointerClick(PointerEventData eventData) {
            if (eventData == null) {
                base.OnPointerClick(eventData);
            }
        }
    }
}
