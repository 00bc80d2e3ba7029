/*
 * Draws the gaze pointer as a small dot or as a ring whose scale eases between the two, plus ring
 * segments that fill as gaze progress grows. Each LateUpdate grows the ring while
 * VRUIButton.currentVRButton is set and shrinks it otherwise, and copies
 * VRUIButton.interactGazePercent into the fill. Show, Hide and HideImmediate go through the
 * UITweenOpener on the same object. Init runs lazily from every entry point, so the cached scales
 * and the tween opener exist before they are used.
 */
using UnityEngine;
using DrariFen.UI;
using UnityEngine.UI;

namespace DrariFen.VR.UI {
    public class VRPointerGraphics : MonoBehaviour {
        bool initDone = false;
        private void Init() {
            if (initDone) { return; }
            initDone = true;

            // Cache the inspector scales before anything writes localScale; they are the lerp
            // endpoints for circPercent 0 and 1, and the initDone guard keeps a later call from
            // capturing an already lerped scale.
            imageScale_onDot = imageDot.transform.localScale;
            imageScale_onCirc = imageCircHolder.transform.localScale;

            tweenOpener = GetComponent<UITweenOpener>();

            // Clear alone may change nothing, since both setters return when the value is
            // unchanged and both fields start at 0, so the two Update calls below force the
            // initial scale, visibility and fill onto the images.
            Clear();
            UpdateCircPercent();
            UpdateCircProgress();
        }

        public Image imageDot;
        public Transform imageCircHolder;
        public Image imageCirc;
        public Image[] imagesCircProgress;

        Vector3 imageScale_onDot;
        Vector3 imageScale_onCirc;

        float circPercent;
        float circProgress;

        void Clear() {
            SetCircPercent(0);
            SetCircProgress(0);
        }
        void SetCircPercent(float _circPercent) {
            if (circPercent == _circPercent) { return; }
            circPercent = _circPercent;
            UpdateCircPercent();
        }
        void SetCircProgress(float _circProgress) {
            if (circProgress == _circProgress) { return; }
            circProgress = _circProgress;
            UpdateCircProgress();
        }
        void UpdateCircPercent() {
            Vector3 scale = Vector3.Lerp(imageScale_onDot, imageScale_onCirc, circPercent);
            imageDot.transform.localScale = scale;
            imageCircHolder.transform.localScale = scale;

            // Above 0.1 the ring replaces the dot; both share one scale.
            imageDot.gameObject.SetActive(circPercent <= 0.1f);
            imageCircHolder.gameObject.SetActive(circPercent > 0.1f);
        }

        void UpdateCircProgress() {
            foreach (var imageProgress in imagesCircProgress) {
                // Progress is split evenly over the segments: with 4 images and circProgress 0.5,
                // each fill is 0.125.
                imageProgress.fillAmount = circProgress / imagesCircProgress.Length;
            }
        }


        public EaseOne.Ease easeToCirc = EaseOne.Ease.OutSine;
        public EaseOne.Ease easeFromCirc = EaseOne.Ease.InSine;
        public float durationToCirc = 0.25f;
        public float durationFromCirc = 0.25f;

        UITweenOpener tweenOpener;

        public void Show() {
            Init();
            tweenOpener.ManualOpen(true);
        }
        public void Hide() {
            Init();
            tweenOpener.ManualClose(true);
        }
        public void HideImmediate() {
            Init();
            tweenOpener.ManualClose(false);
        }

        void OnEnable() {
            Init();
            Clear();
        }
        void LateUpdate() {
            Init();


            // When tween.v and tween.vFinal are both 0, keep the pointer hidden and skip the ring
            // update.
            if (tweenOpener.tween.v == 0 && tweenOpener.tween.vFinal == 0) {
                HideImmediate();
                return;
            }

            bool vrButtonValid = (VRUIButton.currentVRButton != null);
            float duration = vrButtonValid ? durationToCirc : durationFromCirc;
            EaseOne.Ease ease = vrButtonValid ? easeToCirc : easeFromCirc;
            EaseOne.Func func = EaseOne.GetFunc(ease);
            // Invert the ease to turn the current eased circPercent back into linear time, step
            // that time, then ease it again, so the direction and the ease can switch
            // mid-animation without a jump.
            var invFunc = EaseOne.GetFuncInv(ease);
            float circLerp = invFunc(circPercent);

            // With duration 0.25 and a 0.05 s frame, time moves 0.2 toward the ring while a button
            // is under the pointer, and 0.2 away from it otherwise.
            circLerp += Time.deltaTime / duration * (vrButtonValid ? 1 : -1);
            circLerp = Mathf.Clamp01(circLerp);

            SetCircPercent(func(circLerp));

            SetCircProgress((VRUIButton.currentVRButton != null ? VRUIButton.interactGazePercent : 0));
        }
    }
}
