/*
 * Fades a full-screen black image in and out, either set directly or animated by a tween that each
 * Frame call advances. The opacity property is the single write path: it clamps to 0..1, writes
 * the image alpha, deactivates the image object at 0 and sets the lens flares to the inverse
 * value. Every public setter first calls ClearTween, so a manual value stops any running tween and
 * drops its callbacks. Tweens can end with callbacks, and they can wait on a ValidateAction before
 * fading back to transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using DrariFen.VideoMaker;

namespace DrariFen.VR.UI {
    public class VRUIBlackScreen : MonoBehaviour {
        public Image image;
        float opacity {
            get {
                return image.color.a;
            }
            set {
                // Clamping here is what lets Frame test opacity == 0 and opacity == 1 exactly,
                // because the last step overshoots and is pulled back to the bound.
                value = Mathf.Clamp01(value);

                image.color = new Color(image.color.r, image.color.g, image.color.b, value);

                bool enable = (value > 0);
                if (image.gameObject.activeSelf != enable) {
                    image.gameObject.SetActive(enable);
                }

                view.addons.lensFlares.flareOpacity = 1 - value;
            }
        }

        public VREngine engine;
        public View view { get { return engine.view; } }

        /// <summary>
        /// These are per-second rates: at 60 frames per second a frame adds about 0.048 toward
        /// black and removes about 0.028 toward transparent.
        /// </summary>
        const float durationFromTransToBlack = 0.35f;
        const float durationFromBlackToTrans = 0.6f;

        [System.NonSerialized]
        public Tween tween = Tween.None;
        System.Action onFinishBlack;
        System.Action onFinishTrans;
        ValidateAction toTransValidate;
        float tweenDelay = 0;

        private void ClearTween() {
            tween = Tween.None;
            onFinishBlack = null;
            onFinishTrans = null;
            toTransValidate = null;
            tweenDelay = 0;
        }
        public void SetBlack() {
            ClearTween();

            opacity = 1;
        }
        public void SetTrans() {
            ClearTween();

            opacity = 0;
        }
        public void SetBlackOpacity(float _opacity) {
            ClearTween();

            opacity = _opacity;
        }
        public float GetBlackOpacity() {
            return opacity;
        }

        public void AddBlackOpacity(float addOpacity) {
            // Returns without clearing a running tween when the change would be clamped away
            // anyway, such as adding to a fully black screen.
            if (addOpacity == 0 || (opacity >= 1 && addOpacity > 0)) { return; }
            ClearTween();
            opacity += addOpacity;
        }
        public void ReduceBlackOpacity(float reduceOpacity) {
            if (reduceOpacity == 0 || (opacity <= 0 && reduceOpacity > 0)) { return; }
            ClearTween();
            opacity -= reduceOpacity;
        }

        public void TweenToBlack(System.Action _onFinishBlack = null) {
            ClearTween();
            tween = Tween.ToBlack;
            this.onFinishBlack = _onFinishBlack;
        }
        public void TweenToTrans(System.Action _onFinishTrans = null, ValidateAction _toTransValidate = null) {
            ClearTween();
            tween = Tween.ToTrans;
            onFinishTrans = _onFinishTrans;
            toTransValidate = _toTransValidate;
        }
        public void TweenToBlackAndBackToTrans(System.Action _onFinishBlack = null, ValidateAction _toTransValidate = null, System.Action _onFinishTrans = null) {
            ClearTween();
            tween = Tween.ToBlackAndBackToTrans;
            onFinishBlack = _onFinishBlack;
            onFinishTrans = _onFinishTrans;
            toTransValidate = _toTransValidate;
        }

        public enum Tween {
            None,
            ToBlack,
            ToTrans,
            ToBlackAndBackToTrans,
        }

        public void Frame() {
            if (tween == Tween.None) { return; }

            // While tweenDelay is positive, the frame only counts it down and the tween does not
            // advance.
            if (tweenDelay > 0) {
                tweenDelay -= Time.deltaTime;
                if (tweenDelay < 0) {
                    tweenDelay = 0;
                }
                return;
            }

            switch (tween) {
                default: { break; }
                case Tween.ToTrans: {

                        // A validator that returns false pushes the screen back toward black at
                        // the to-black rate; once it returns true, the fade to transparent
                        // resumes.
                        if (toTransValidate != null && !toTransValidate()) {
                            opacity += Time.deltaTime / durationFromTransToBlack;
                        }
                        else {
                            opacity -= Time.deltaTime / durationFromBlackToTrans;
                        }

                        if (opacity == 0) {
                            // Copy the callback before ClearTween wipes it, and call it
                            // afterwards, so the callback may start a new tween without that tween
                            // being cleared.
                            System.Action onFinishTransPrev = onFinishTrans;
                            ClearTween();
                            if (onFinishTransPrev != null) {
                                onFinishTransPrev();
                            }
                        }
                        break;
                    }
                case Tween.ToBlack: {
                        opacity += Time.deltaTime / durationFromTransToBlack;
                        if (opacity == 1) {
                            System.Action onFinishBlackPrev = onFinishBlack;
                            ClearTween();
                            if (onFinishBlackPrev != null) {
                                onFinishBlackPrev();
                            }
                        }
                        break;
                    }
                case Tween.ToBlackAndBackToTrans: {



                        // Holds at full black until the validator, if there is one, returns true.
                        if (opacity == 1) {
                            if (toTransValidate == null ? true : toTransValidate())
                            {
                                System.Action onFinishBlackPrev = onFinishBlack;
                                onFinishBlack = null;
                                // Switch to ToTrans before the callback so that a tween started
                                // inside the callback replaces it, then run Frame again so the
                                // fade out starts in this same frame rather than the next.
                                tween = Tween.ToTrans;
                                if (onFinishBlackPrev != null) { onFinishBlackPrev(); }
                                Frame();
                                break;

                            }
                        }
                        else {
                            opacity += Time.deltaTime / durationFromTransToBlack;
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Returning true lets a to-transparent fade proceed; returning false drives the screen
        /// back toward black.
        /// </summary>
        public delegate bool ValidateAction();
    }
}
